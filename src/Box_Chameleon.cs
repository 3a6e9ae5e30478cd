/*
 * Box whose type follows Game's chameleon broadcasts while it is enabled. It fills every timer
 * image with the reported fraction, and on a type change it swaps to the material stored for the
 * new type and replays the pop-in effect, unless it is already dead.
 */
using UnityEngine;
using UnityEngine.UI;

public class Box_Chameleon : Box
{
    public Image[] FieldClockTimerList;

    public override void OnEnable()
    {
        base.OnEnable();
        Game.ChameleonChangeEvent += OnChange;
        Game.ChameleonPercentEvent += OnValueUpdate;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        Game.ChameleonChangeEvent -= OnChange;
        Game.ChameleonPercentEvent -= OnValueUpdate;
    }

    void OnValueUpdate(float _value)
    {
        foreach ( var _image in FieldClockTimerList)
        {
            _image.fillAmount = _value;
        }
    }

    void OnChange(ElementTypes _type)
    {
        Type = _type;
        RefreshBox();
    }

    void RefreshBox()
    {
        if (IsDead)
        {
            return;
        }

        RendererComponent.material = Storage.GetMaterial(Type).Material;
        FXIn();
    }
}
