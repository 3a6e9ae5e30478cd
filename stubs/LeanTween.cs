// Stand-in for the LeanTween tweening library: the calls the game makes. Tweens advance each frame
// by Time.deltaTime from the MonoBehaviour that init makes; a tween whose GameObject is destroyed
// ends quietly; ids are never reused and cancelling an unknown id does nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LTDescr
{
    public int id;
    internal GameObject target;
    internal bool hasTarget, started, done;
    internal float time;
    internal double delay, passed;
    internal Action begin, onComplete;
    internal Action<float> apply, onUpdate;
    internal Func<float, float> ease = t => t;

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setEaseInQuart() { ease = t => t * t * t * t; return this; }
    public LTDescr setEaseOutQuart() { ease = t => 1f - (1f - t) * (1f - t) * (1f - t) * (1f - t); return this; }
}

public class LeanTween : MonoBehaviour
{
    static LeanTween instance;
    static int lastId;
    readonly List<LTDescr> tweens = new List<LTDescr>();

    public static void init(int maxSimultaneousTweens)
    {
        if (!instance) instance = new GameObject("~LeanTween").AddComponent<LeanTween>();
    }

    static LTDescr Add(GameObject target, float time)
    {
        init(0);
        LTDescr d = new LTDescr { id = ++lastId, target = target, hasTarget = target != null, time = time };
        instance.tweens.Add(d);
        return d;
    }

    public static void cancel(int uniqueId)
    {
        if (instance) instance.tweens.ForEach(d => d.done |= d.id == uniqueId);
    }

    public static void cancel(GameObject gameObject)
    {
        if (instance) instance.tweens.ForEach(d => d.done |= ReferenceEquals(d.target, gameObject));
    }

    public static LTDescr delayedCall(float delayTime, Action callback) { return delayedCall(null, delayTime, callback); }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        return Add(gameObject, delayTime).setOnComplete(callback);
    }

    public static LTDescr value(float from, float to, float time)
    {
        LTDescr d = Add(null, time);
        d.apply = r => d.onUpdate?.Invoke(from + (to - from) * r);
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        LTDescr d = Add(gameObject, time);
        d.apply = r => callOnUpdate(Color.LerpUnclamped(from, to, r));
        return d;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(gameObject, time, () => gameObject.transform.position, v => gameObject.transform.position = v, to);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Vector(gameObject, time, () => gameObject.transform.localScale, v => gameObject.transform.localScale = v, to);
    }

    // From the value when the tween starts, after its delay, to the target.
    static LTDescr Vector(GameObject gameObject, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
    {
        LTDescr d = Add(gameObject, time);
        Vector3 from = Vector3.zero;
        d.begin = () => from = get();
        d.apply = r => set(Vector3.LerpUnclamped(from, to, r));
        return d;
    }

    void Update()
    {
        foreach (LTDescr d in tweens.ToList())
        {
            if (d.done || (d.hasTarget && !d.target)) { d.done = true; continue; }
            if (d.delay > 0f) { d.delay -= Time.deltaTime; continue; }
            if (!d.started) { d.started = true; d.begin?.Invoke(); }
            d.passed += Time.deltaTime;
            float ratio = d.time > 0f ? (float)Math.Min(d.passed / d.time, 1d) : 1f;
            d.apply?.Invoke(d.ease(ratio));
            if (ratio < 1f || d.done) continue;
            d.done = true;
            d.onComplete?.Invoke();
        }
        tweens.RemoveAll(d => d.done);
    }
}
