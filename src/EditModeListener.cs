/*
 * Shows the grid and plays the root particle effect, children included, only while Game reports
 * edit mode. Awake forces the off state before any event arrives.
 */
using UnityEngine;

public class EditModeListener : MonoBehaviour
{
    public ParticleSystem FXRootPoint;
    public GameObject Grid;

    private void OnEnable()
    {
        Game.EditModeEvent += OnEditMode;
    }

    private void OnDisable()
    {
        Game.EditModeEvent -= OnEditMode;
    }

    private void Awake()
    {
        OnEditMode(false);
    }

    void OnEditMode(bool _flag)
    {
        Grid.SetActive(_flag);
        if (_flag)
        {
            FXRootPoint.Play(true);
        }
        else
        {
            FXRootPoint.Stop(true);
        }
    }
}
