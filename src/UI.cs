using UnityEngine;

/// <summary>
/// Base of every screen: keeps what it was opened with, and destroys itself when Game.CloseUIEvent
/// names its type.
/// </summary>
public class UI : MonoBehaviour
{
    public UITypes UIType;
    protected object Data;
    protected System.Action<object> Callback;

    private void OnEnable()
    {
        Game.CloseUIEvent += OnCloseUI;
    }

    private void OnDisable()
    {
        Game.CloseUIEvent -= OnCloseUI;
    }

    public void SetAttributes(object _data, System.Action<object> _callback)
    {
        Data = _data;
        Callback = _callback;
    }

    void OnCloseUI(UITypes _type)
    {
        if (_type == UIType)
        {
            Destroy(gameObject);
        }
    }
}
