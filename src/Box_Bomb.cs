/*
 * Bomb box. Outside edit mode, removing a revealed bomb disables its hits, plays the arming sound
 * and explodes 0.35 s later, fading out shortly after. A hidden bomb is only revealed by the base
 * logic.
 */
using UnityEngine;

public class Box_Bomb : Box
{
    public GameObject ExplosionPrefab;
    public AudioClip SFX_BombArm;

    public override void RemoveBox()
    {
        if (Game.EditMode)
        {
            return;
        }

        if (IsUnknown == false)
        {
            Invoke("Explode", 0.35f);
            AudioManager.PlaySFX(SFX_BombArm, 0.1f);
            Destroy(ColliderComponent);
        }
        else
        {
            base.RemoveBox();
        }
    }

    void Explode()
    {
        PlayFX(FXTypes.Explosion);
        Invoke("DestroyElement", 0.02f);
    }
}
