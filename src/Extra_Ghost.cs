/*
 * Extra that fades itself out on the next Element.ReleaseEvent, listening only while enabled.
 */
using UnityEngine;

public class Extra_Ghost : ExtraBox
{
    private void OnEnable()
    {
        Element.ReleaseEvent += OnRelease;
    }

    private void OnDisable()
    {
        Element.ReleaseEvent -= OnRelease;
    }

    void OnRelease()
    {
        DestroyElement();
    }
}
