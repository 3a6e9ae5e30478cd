/*
 * Short-lived trigger volume. Its collider lasts ColliderDestroyDelay seconds and calls RemoveBox
 * on each Box it touches, and the object lives ObjectDestroyDelay seconds. An alignment check runs
 * at once, and DelayCheckAlign calls Game.LevelComplete one second later.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    Collider ColliderComponent;
    public float ColliderDestroyDelay = 0.1f, ObjectDestroyDelay = 3f;

    void Awake()
    {
        ColliderComponent = GetComponent<Collider>();
        Destroy(ColliderComponent, ColliderDestroyDelay);
        Destroy(gameObject, ObjectDestroyDelay);
        Invoke("DelayCheckAlign", 1f);
        Game.CheckBoxAlign(0f);
    }

    private void OnTriggerEnter(Collider _hit)
    {
        Box _item = _hit.GetComponent<Box>();
        if (_item)
        {
            _item.RemoveBox();
        }
    }

    void DelayCheckAlign()
    {
        Game.LevelComplete();
    }
}
