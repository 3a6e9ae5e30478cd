/*
 * Base for spawned visuals. Start plays a pop-in: scale grows from 0.75 to 1 over 0.24 s while
 * emission fades from white to clear. DestroyElement plays the reverse, shrinking to zero over
 * 0.32 s, and destroys the object once the shrink ends.
 */
using UnityEngine;

public class Resource : MonoBehaviour
{
    public Renderer RendererComponent;

    int fxMotionID;
    int fxScaleID;

    public virtual void Awake()
    {

    }

    public virtual void Start()
    {
        FXIn();
    }

    internal virtual void FXIn()
    {
        // Both running effect tweens are cancelled first, so a pop-in and a fade-out never drive
        // the same scale or colour together.
        LeanTween.cancel(fxMotionID);
        LeanTween.cancel(fxScaleID);
        transform.localScale = Vector3.one * 0.75f;
        fxScaleID = LeanTween.scale(gameObject, Vector3.one, 0.24f).setEaseOutQuart().id;
        fxMotionID = LeanTween.value(gameObject, SetEmissiveColor, Color.white, Color.clear, 0.32f).id;
    }

    internal virtual void FXOut()
    {
        LeanTween.cancel(fxMotionID);
        LeanTween.cancel(fxScaleID);
        fxScaleID = LeanTween.scale(gameObject, Vector3.zero, 0.32f).setEaseInQuart().setOnComplete(DestroyOnComplete).id;
        fxMotionID = LeanTween.value(gameObject, SetEmissiveColor, Color.clear, Color.white, 0.24f).id;
    }

    void DestroyOnComplete()
    {
        // Every tween on the object is cancelled before destruction, so no later update touches
        // the destroyed object.
        LeanTween.cancel(gameObject);
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Frees this renderer's copy of the material, which Unity does not free with the object.
        if (RendererComponent)
        {
            Destroy(RendererComponent.material);
        }
    }

    internal void SetEmissiveColor(Color _color)
    {
        // Objects without an assigned renderer skip colour changes, so the shared tweens work on
        // them too.
        if (RendererComponent)
        {
            RendererComponent.material.SetColor("_EmissionColor", _color);
        }
    }

    internal virtual void DestroyElement()
    {
        FXOut();
    }
}
