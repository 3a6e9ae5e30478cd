/*
 * Box is a match piece. On each alignment broadcast it casts rays along its local right, up and
 * forward axes to collect runs of adjacent boxes. CheckSequence trims each run, and runs of three
 * or more are removed while SequenceComplete tells Game a match happened. Removal depends on
 * state: a plain box is destroyed, while an unknown or locked box only loses that state after a
 * short delay. A free-moving box then tweens down onto whatever lies below it, and if it really
 * dropped it asks Game.CheckBoxAlign for another pass. Refresh rebuilds the overlay objects (lock
 * pin, cage, unknown marker) from the state flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Box : Element
{
    /// <summary>
    /// There is one list per axis. UpdateListSelection fills it with the raw ray run, then
    /// OnBoxAlign replaces it with CheckSequence's result. After a pass it holds only the boxes to
    /// remove.
    /// </summary>
    List<Box> ConnectedXList = new List<Box>();
    List<Box> ConnectedYList = new List<Box>();
    List<Box> ConnectedZList = new List<Box>();
    /// <summary>
    /// ExtraSlot holds the single state overlay (cage or unknown marker). ExtraSlot_Pinned holds
    /// the lock overlay shown while the box may not move freely.
    /// </summary>
    Resource ExtraSlot;
    Resource ExtraSlot_Pinned;
    /// <summary>
    /// Y position when the current fall began. It is the lerp origin in UpdateFalling, and
    /// OnFallComplete compares against it to tell whether the box actually moved.
    /// </summary>
    float fallStart;
    /// <summary>
    /// Tween ids are kept so that a repeated RemoveBox cancels the pending flag clear before it
    /// schedules a new one.
    /// </summary>
    int delayUnknown, delayLocked;
    int motionFallingID;
    Coroutine FallRoutine;
    int sequenceMotionID;
    int delayCreditID;
    int delayCheckAgainID;

    /// <summary>
    /// Debounces the re-check. Each call cancels the previous pending call, so a burst of calls
    /// less than 0.8 s apart ends in a single CheckBoxAlign.
    /// </summary>
    private void DelayCheckAgain()
    {
        LeanTween.cancel(delayCheckAgainID);
        delayCheckAgainID = LeanTween.delayedCall(0.8f, () =>
        {
            Game.CheckBoxAlign(0f);
        }).id;
    }

    /// <summary>
    /// Order matters: the lists are rebuilt from rays first, then trimmed, then destroyed. Each
    /// axis is handled on its own, so a box on two matching lines calls SequenceComplete twice, and
    /// those calls merge through its cancel.
    /// </summary>
    public override void OnBoxAlign()
    {
        base.OnBoxAlign();
        UpdateListSelection();

        // A run of two or fewer boxes comes back empty, so the count checks below see only runs
        // that CheckSequence accepted.
        ConnectedXList = CheckSequence(ConnectedXList);
        ConnectedYList = CheckSequence(ConnectedYList);
        ConnectedZList = CheckSequence(ConnectedZList);

        if (ConnectedXList.Count >= 3)
        {
            SequenceComplete();
            DestroyX();
        }

        if (ConnectedYList.Count >= 3)
        {
            SequenceComplete();
            DestroyY();
        }

        if (ConnectedZList.Count >= 3)
        {
            SequenceComplete();
            DestroyZ();
        }

        // Falling runs after match removal, so the box can settle into gaps opened in this same
        // pass. A fixed box instead only resets the move credit after 0.2 s.
        if (IsFreeMove)
        {
            FallToTarget();
        }
        else
        {
            Game.ResetCredit(0.2f);
        }
    }

    public void UpdateListSelection()
    {
        ConnectedXList.Clear();
        ConnectedYList.Clear();
        ConnectedZList.Clear();
        // Each run starts with this box and extends only in the positive direction of the axis.
        // Every enabled box runs the same scan, so a line of boxes is also examined from each of
        // its members.
        GetNeighborByRay(transform.right, ConnectedXList, Type);
        GetNeighborByRay(transform.up, ConnectedYList, Type);
        GetNeighborByRay(transform.forward, ConnectedZList, Type);
    }

    /// <summary>
    /// Recursive chain walk. It appends this box, then casts a 1-unit ray along _direction from
    /// half a unit above the pivot. If the ray hits a Box, that box continues the same list.
    /// Anything else, or nothing within one unit, ends the run.
    /// </summary>
    public void GetNeighborByRay(Vector3 _direction, List<Box> _list, ElementTypes _master)
    {
        _list.Add(this);
        RaycastHit _hit;
        if (Physics.Raycast(transform.position + new Vector3(0f, 0.5f, 0f), _direction, out _hit, 1f))
        {
            var neighbor = _hit.transform.GetComponent<Box>();
            if (neighbor)
            {
                neighbor.GetNeighborByRay(_direction, _list, _master);
            }
        }
    }

    /// <summary>
    /// Returns the part of a raw run that can be removed. Example: the run [Red, Unknown, Red]
    /// picks Red as key and keeps all three, because interior unknowns are allowed. The run [Red,
    /// Blue, Red] is cut at Blue by TakeWhile, leaves [Red] and is not removed. The run [Special,
    /// Special, Special] has no key box, and all three are kept because special boxes are accepted
    /// without one.
    /// </summary>
    List<Box> CheckSequence(List<Box> _sequence)
    {
        List<Box> _brokenItemsList = new List<Box>();

        if (_sequence.Count <= 2)
        {
            return _brokenItemsList;
        }

        // The key box is the first revealed box that is neither special nor bomb. Its Type is the
        // colour the whole run must match.
        Box keyBox = _sequence.FirstOrDefault(x => x.Type != ElementTypes.Box_Special && x.Type != ElementTypes.Box_Bomb && x.IsUnknown == false);
        if (keyBox != null)
        {
            // Cuts the run at the first box that is neither unknown, special, bomb nor of the key
            // type.
            _sequence = _sequence.TakeWhile(x => x.IsUnknown == true || x.Type == keyBox.Type || x.Type == ElementTypes.Box_Special || x.Type == ElementTypes.Box_Bomb).ToList();
        }

        for (int i = 0; i < _sequence.Count; i++)
        {
            // Interior positions accept an unknown box or a revealed bomb without a type check.
            // Only the two ends must truly match.
            if (i > 0 && i < _sequence.Count - 1)
            {
                if ((_sequence[i].Type == ElementTypes.Box_Bomb && _sequence[i].IsUnknown == false) || _sequence[i].IsUnknown == true)
                {
                    _brokenItemsList.Add(_sequence[i]);
                    continue;
                }
            }

            // With no key box, only special boxes can continue the run. The first other box ends
            // it.
            if (_sequence[i].Type != ElementTypes.Box_Special && keyBox == null)
            {
                break;
            }

            // At this point a box is kept only if it is special or a revealed box of the key type.
            // Anything else, including a bomb or an unknown box at an end, stops the scan.
            if (_sequence[i].Type == ElementTypes.Box_Special || (_sequence[i].Type == keyBox.Type && _sequence[i].IsUnknown == false))
            {
                // An unknown special box at either end is skipped, not counted.
                if ((i == 0 || i == _sequence.Count - 1) && _sequence[i].IsUnknown == true)
                {
                    continue;
                }

                _brokenItemsList.Add(_sequence[i]);
            }
            else
            {
                break;
            }
        }

        // Interior unknown or locked boxes of the accepted run get RemoveBox, which only strips
        // their state. A delayed re-check follows so the revealed or unlocked boxes are evaluated
        // again.
        for (int i = 0; i < _brokenItemsList.Count; i++)
        {
            if (i > 0 && i < _brokenItemsList.Count - 1)
            {
                if (_brokenItemsList[i].IsUnknown || _brokenItemsList[i].IsLocked)
                {
                    _brokenItemsList[i].RemoveBox();
                    DelayCheckAgain();
                }
            }
        }

        return _brokenItemsList;
    }

    /// <summary>
    /// Sets Game.CanContinue right away. The sound and Game.LevelComplete come 0.2 s later, and
    /// repeated calls on the same box restart that delay, so they merge into one.
    /// </summary>
    void SequenceComplete()
    {
        SDK.ShowAchievement("Basics");
        Game.CanContinue = true;
        LeanTween.cancel(sequenceMotionID);
        sequenceMotionID = LeanTween.delayedCall(0.2f, () =>
        {
            Game.DelayPlaySFX();
            Game.LevelComplete();
        }).id;
    }

    /// <summary>
    /// Removes every box in the trimmed X run, this box included. The null check skips entries
    /// whose objects Unity has already destroyed.
    /// </summary>
    public void DestroyX()
    {
        foreach (Box _item in ConnectedXList)
        {
            if (_item != null)
            {
                _item.RemoveBox();
            }
        }
    }

    public void DestroyY()
    {
        foreach (Box _item in ConnectedYList)
        {
            if (_item != null)
            {
                _item.RemoveBox();
            }
        }
    }

    public void DestroyZ()
    {
        foreach (Box _item in ConnectedZList)
        {
            if (_item != null)
            {
                _item.RemoveBox();
            }
        }
    }

    /// <summary>
    /// Removal is graded. A plain box is destroyed. An unknown box is only revealed and a locked
    /// box only unlocked, each 0.15 s later with its effect. A box that is both loses only the
    /// unknown flag per call, so it needs two removals before it can be destroyed. Clearing a flag
    /// goes through the property setter, which calls Refresh and swaps the overlay.
    /// </summary>
    public virtual void RemoveBox()
    {
        if (IsUnknown == false && IsLocked == false)
        {
            DestroyElement();
            return;
        }

        if (IsUnknown == true)
        {
            LeanTween.cancel(delayUnknown);
            delayUnknown = LeanTween.delayedCall(0.15f, () =>
            {
                IsUnknown = false;
            }).id;

            PlayFX(FXTypes.Unknown);
            return;
        }

        if (IsLocked == true)
        {
            LeanTween.cancel(delayLocked);
            delayLocked = LeanTween.delayedCall(0.15f, () =>
            {
                IsLocked = false;
            }).id;

            PlayFX(FXTypes.Cage);
            return;
        }
    }

    public void Highlight(bool _flag)
    {
        if (_flag)
        {
            SetEmissiveColor(new Color(0f, 0f, 1f, 0.3f));
        }
        else
        {
            SetEmissiveColor(Color.clear);
        }
    }

    /// <summary>
    /// The move-lock pin is updated first and any current state overlay is faded out. Then unknown
    /// takes precedence over locked, so a box that is both shows only the unknown marker.
    /// </summary>
    public override void Refresh()
    {
        base.Refresh();
        SetMoveLock(IsFreeMove);
        if (ExtraSlot)
        {
            ExtraSlot.DestroyElement();
        }

        if (SetUnknown(IsUnknown))
        {
            return;
        }

        if (SetLocked(IsLocked))
        {
            return;
        }
    }

    #region Extras

    /// <summary>
    /// _flag is IsFreeMove. A fixed box gets a fresh lock pin, replacing any existing one so at
    /// most one is attached. A free box loses its pin.
    /// </summary>
    void SetMoveLock(bool _flag)
    {
        if (_flag == false)
        {
            if (ExtraSlot_Pinned)
            {
                ExtraSlot_Pinned.DestroyElement();
            }

            ExtraSlot_Pinned = Instantiate(Storage.GetExtra(ExtraTypes.Lock).Prefab, transform).GetComponent<Resource>();
        }
        else
        {
            if (ExtraSlot_Pinned)
            {
                ExtraSlot_Pinned.DestroyElement();
            }
        }
    }

    /// <summary>
    /// Returns true when it created an overlay, which tells Refresh to stop there.
    /// </summary>
    bool SetLocked(bool _flag)
    {
        if (_flag)
        {
            if (ExtraSlot)
            {
                Destroy(ExtraSlot.gameObject);
            }
            ExtraSlot = Instantiate(Storage.GetExtra(ExtraTypes.Blocked).Prefab, transform).GetComponent<Resource>();
            return true;
        }

        return false;
    }

    bool SetUnknown(bool _flag)
    {
        if (_flag)
        {
            if (ExtraSlot)
            {
                Destroy(ExtraSlot.gameObject);
            }
            ExtraSlot = Instantiate(Storage.GetExtra(ExtraTypes.Unknown).Prefab, transform).GetComponent<Resource>();
            return true;
        }

        return false;
    }

    public override void OnPick()
    {
        base.OnPick();
        // The ghost is spawned in world space, not parented to the box, so it stays at the pick-up
        // pose while the box is dragged.
        Instantiate(Storage.GetExtra(ExtraTypes.Ghost).Prefab, transform.position, transform.rotation).GetComponent<Resource>();
    }

    #endregion

    #region Motions

    /// <summary>
    /// Cancels move credit while the fall runs. It then tweens a 0 to 1 factor over 0.5 s after a
    /// 0.2 s delay, with an ease-in curve. A second call restarts the tween from the current
    /// height.
    /// </summary>
    public void FallToTarget()
    {
        if (IsDead)
        {
            return;
        }

        Game.CancelCredit();
        fallStart = transform.position.y;

        LeanTween.cancel(motionFallingID);

        motionFallingID = LeanTween.value(0f, 1f, 0.5f).setDelay(0.2f).setOnUpdate(UpdateFalling).setOnComplete(OnFallComplete).setEaseInQuart().id;
    }

    /// <summary>
    /// The landing height is re-read every frame, so the fall follows supports that vanish or move
    /// mid-fall. Example: fallStart 3 with a surface at 1 and an eased value of 0.5 puts the box at
    /// y 2.
    /// </summary>
    private void UpdateFalling(float _value)
    {
        if (IsDead)
        {
            LeanTween.cancel(motionFallingID);
            return;
        }

        float endPosition = GetYPoint();
        float _height = Mathf.Lerp(fallStart, endPosition, _value);

        transform.position = new Vector3(transform.position.x, _height, transform.position.z);
    }

    private void OnFallComplete()
    {
        // Heights are compared after rounding. Example: a start of 2.4 and an end of 1.6 both
        // round to 2 and count as no drop, so only the credit is reset. A real drop plays the
        // sound and requests another alignment pass.
        if (Mathf.Approximately(Mathf.Round(transform.position.y), Mathf.Round(fallStart)))
        {
            Game.ResetCredit(0.2f);
            return;
        }
        else
        {
            AudioManager.PlaySFX(Storage.GetAudio(AudioTypes.SFX_Drop).Clip, 0.1f);
            Game.CheckBoxAlign(0.1f);
        }
    }

    #endregion

    #region Collision

    /// <summary>
    /// Casts an unlimited downward ray from half a unit above the pivot and returns the first hit's
    /// y. It returns 0 when nothing is below.
    /// </summary>
    private float GetYPoint()
    {
        RaycastHit _hit;
        Vector3 _startPoint = transform.position + new Vector3(0f, 0.5f, 0f);

        if (Physics.Raycast(_startPoint, Vector3.down, out _hit))
        {
            return _hit.point.y;
        }

        return 0f;
    }
    #endregion
}
