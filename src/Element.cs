/*
 * Base for interactive scene pieces, adding pointer handling to Resource's pop-in and fade-out. A
 * left drag needs non-zero Game.MoveCredit and a live element. In edit mode or when free-moving,
 * the drag carries the element over the ground under the pointer with a snapped preview marker,
 * then snaps it to the grid on release. A release on a different cell than the start calls OnDrop,
 * which outside edit mode asks Game to check the move and run an alignment pass. The state flags
 * call Refresh whenever they are set, and subclasses hook Game's alignment broadcast through
 * OnBoxAlign.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;
using System;
using System.Linq;

public class Element : Resource, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    #region IPointerClickHandler
    /// <summary>
    /// A single left click triggers nothing. Only a left double-click, or a single middle or right
    /// click, is forwarded.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.clickCount == 2 && eventData.button == PointerEventData.InputButton.Left)
        {
            DoubleClick();
        }
        if (eventData.clickCount == 1 && eventData.button == PointerEventData.InputButton.Middle)
        {
            MiddleClick();
        }
        if (eventData.clickCount == 1 && eventData.button == PointerEventData.InputButton.Right)
        {
            RightClick();
        }
    }

    public virtual void DoubleClick() { }
    public virtual void RightClick() { }

    /// <summary>
    /// In edit mode a middle click deletes the element. In play it does nothing.
    /// </summary>
    public virtual void MiddleClick()
    {
        if (Game.EditMode == true)
        {
            DestroyElement();
            return;
        }
    }
    #endregion

    #region IPointerEvents

    /// <summary>
    /// No hover highlight is shown when no move credit is left, which signals that nothing can be
    /// picked.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (IsDead)
        {
            return;
        }

        if (Game.MoveCredit == 0)
        {
            return;
        }

        IsOver = true;
        SetEmissiveColor(new Color(0.1f, 0.1f, 0.1f, 1f));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (IsDead)
        {
            return;
        }

        IsOver = false;
        SetEmissiveColor(Color.clear);
    }
    #endregion

    #region Preview

    /// <summary>
    /// The marker is spawned unparented at the element's position, replacing any previous one at
    /// once. Passing false fades the current marker out.
    /// </summary>
    void ShowPreview(bool _flag)
    {
        if (_flag == true)
        {
            if(ExtraPreview)
            {
                Destroy(ExtraPreview.gameObject);
            }

            StorageFXClass _fx = Storage.GetFX(FXTypes.PreviewPosition);
            var _object = Instantiate(_fx.Prefab, transform.position, Quaternion.identity);
            ExtraPreview = _object.GetComponent<Resource>();
        }

        if (_flag == false && ExtraPreview != null)
        {
            ExtraPreview.DestroyElement();
        }
    }

    void MovePreview(Vector3 _position)
    {
        if (ExtraPreview)
        {
            ExtraPreview.transform.position = _position;
        }
    }
    #endregion

    #region IDragHandler, IBeginDragHandler, IEndDragHandler

    /// <summary>
    /// picked is set even for a fixed element outside edit mode, so it still plays the pick sound.
    /// It is never moved, and OnEndDrag only clears the flag.
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        if (Game.MoveCredit == 0)
        {
            return;
        }

        if (IsDead)
        {
            return;
        }

        picked = true;
        AudioManager.PlaySFX(Storage.GetAudio(AudioTypes.SFX_Pick).Clip);

        if (Game.EditMode || IsFreeMove)
        {
            // The snapped start cell is kept for CheckDrop, which compares it with the landing
            // cell.
            startPosition = Game.Snap(transform.position);

            // The collider is off while the element is carried, so other raycasts pass through it.
            // Every end path turns it back on.
            ColliderComponent.enabled = false;
            Game.ChangeCursor(-1, new Vector2(-0.5f, -0.5f));

            ShowPreview(true);

            // Calculate the offset of the center of the GameObject to the point of pressing
            Plane plane = new Plane(Vector3.up, Vector3.zero);
            // Keeps the horizontal gap between the element and the point under the pointer on the
            // y = 0 plane, so the element doesn't jump to centre on the cursor. Example: an
            // element at (2, 1, 3) with the pointer hitting (2.4, 0, 2.8) gives an offset of
            // (-0.4, 0, 0.2).
            Ray ray = eventData.pressEventCamera.ScreenPointToRay(eventData.position);

            float distance;
            if (plane.Raycast(ray, out distance))
            {
                offsetPosition = transform.position - (ray.origin + ray.direction * distance);
                offsetPosition.y = 0f;
            }

            OnPick();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        if (!picked)
        {
            return;
        }

        if (Game.MoveCredit == 0)
        {
            return;
        }

        if (IsDead)
        {
            return;
        }

        if (Game.EditMode || IsFreeMove)
        {
            ColliderComponent.enabled = false;
            // The preview marks the cell the element will snap to from where it is now.
            MovePreview(Game.Snap(transform.position));

            // Set the plane that the Vector3 will be returned if the Raycast hit nothing.
            Plane plane = new Plane(Vector3.up, Vector3.zero);

            // translate touch position into 3D world position
            Ray ray = eventData.pressEventCamera.ScreenPointToRay(eventData.position);
            float distance; // the distance from the ray origin to the ray intersection of the plane
            if (plane.Raycast(ray, out distance))
            {
                Vector3 worldPosition = ray.origin + ray.direction * distance;
                Vector3 moveTo = worldPosition + offsetPosition;
                LeanTween.cancel(motionId);
                // Each drag event restarts a short tween toward the pointer plus offset. The
                // height comes from GetHeight(1.5), so the element rides on top of the tallest
                // thing beneath it.
                motionId = LeanTween.move(gameObject, new Vector3(moveTo.x, GetHeight(1.5f), moveTo.z), 0.08f).setEaseOutQuart().id;
            }
        }
    }

    /// <summary>
    /// Losing focus mid-drag is handled like an end of drag, so the element isn't left lifted with
    /// its collider off.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus == false)
        {
            ColliderComponent.enabled = true;
            if (IsDead)
            {
                return;
            }

            if (!picked)
            {
                return;
            }
            picked = false;

            if (Game.MoveCredit == 0)
            {
                return;
            }

            if (Game.EditMode || IsFreeMove)
            {
                OnRelease();
                SnapIt();
            }
        }
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        // Re-enabled before the early returns, so the collider is restored even for a dead or
        // unpicked element.
        ColliderComponent.enabled = true;
        if (IsDead)
        {
            return;
        }

        if (!picked)
        {
            return;
        }
        picked = false;

        if (Game.MoveCredit == 0)
        {
            return;
        }

        if (Game.EditMode || IsFreeMove)
        {
            OnRelease();
            SnapIt();
        }
    }

    public void SnapIt()
    {
        ShowPreview(false);
        LeanTween.cancel(motionId);
        // Snaps to the grid over 0.1 s, and CheckDrop runs only once the element has arrived.
        motionId = LeanTween.move(gameObject, Game.Snap(transform.position), 0.1f).setOnComplete(CheckDrop).setEaseOutQuart().id;
    }

    /// <summary>
    /// A release on the same cell it started from only restores the cursor. No drop sound, move
    /// check or alignment pass follows.
    /// </summary>
    private void CheckDrop()
    {
        if (Game.Snap(startPosition) != Game.Snap(transform.position))
        {
            OnDrop();
            return;
        }
        else
        {
            Game.ChangeCursor(0, new Vector2(-0.5f, -0.5f));
        }
    }

    public virtual void OnPick()
    {

    }

    public virtual void OnRelease()
    {
        // ReleaseEvent is static, so every listener hears a release from any element.
        ReleaseEvent?.Invoke();
    }

    public virtual void OnDrop()
    {
        AudioManager.PlaySFX(Storage.GetAudio(AudioTypes.SFX_Drop).Clip);

        if (Game.EditMode == false)
        {
            Game.CheckWrong();
            Game.CheckBoxAlign(0f);
        }
    }

    #endregion

    Vector3 startPosition;
    Vector3 targetPosition;
    Vector3 offsetPosition;
    bool picked = false;
    Resource ExtraPreview;

    public static Action ReleaseEvent;
    public Collider ColliderComponent;

    /// <summary>
    /// OriginalType is what level data saves. Type is what matching compares, and it can change at
    /// runtime.
    /// </summary>
    public ElementTypes OriginalType;
    public ElementTypes Type;

    public bool IsDead = false;
    bool IsOver = false;

    bool isFreeMove = true;
    /// <summary>
    /// Each setter calls Refresh even when the value doesn't change, so toggling in edit mode
    /// always rebuilds the overlays.
    /// </summary>
    public bool IsFreeMove
    {
        get { return isFreeMove; }
        set { isFreeMove = value; Refresh(); }
    }

    bool isLocked = false;
    public bool IsLocked
    {
        get { return isLocked; }
        set { isLocked = value; Refresh(); }
    }

    bool isUnknown = false;
    public bool IsUnknown
    {
        get { return isUnknown; }
        set { isUnknown = value; Refresh(); }
    }

    /// <summary>
    /// One tween id is shared by drag and snap motions, so each new move cancels the one still
    /// running.
    /// </summary>
    protected int motionId = -1;

    public virtual void OnEnable()
    {
        Game.BoxAlignEvent += OnBoxAlign;
    }

    public virtual void OnDisable()
    {
        Game.BoxAlignEvent -= OnBoxAlign;
    }

    public virtual void OnBoxAlign()
    {
    }

    public override void Awake()
    {
        base.Awake();
        ColliderComponent = GetComponent<Collider>();
    }

    #region Edit Mode

    /// <summary>
    /// Edit mode only, while the pointer is over the element. Keys 1, 2 and 3 toggle the free-move,
    /// locked and unknown flags, and Delete removes the element.
    /// </summary>
    void Update()
    {
        if (IsOver && Game.EditMode)
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                IsFreeMove = !IsFreeMove;
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                IsLocked = !IsLocked;
            }

            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                IsUnknown = !IsUnknown;
            }

            if (Input.GetKeyDown(KeyCode.Delete) == true)
            {
                DestroyElement();
            }
        }
    }
    #endregion

    /// <summary>
    /// Casts four downward rays from the corners of a 0.4-wide square lifted _startPointY above the
    /// element, ignoring hits on itself. It returns the highest hit rounded to a whole unit.
    /// Example: hits at 0.98 and 2.02 give 2. With no hit it returns 0.
    /// </summary>
    public float GetHeight(float _startPointY)
    {
        RaycastHit _hit;
        Vector3 _startPoint = transform.position + new Vector3(0f, _startPointY, 0f);

        float _distance = 0.2f;

        Vector3[] _points = new Vector3[4]{
            _startPoint + new Vector3(_distance, 0f, _distance),
            _startPoint + new Vector3(-_distance, 0f, _distance),
            _startPoint + new Vector3(-_distance, 0f, -_distance),
            _startPoint + new Vector3(_distance, 0f, -_distance)
        };

        List<float> _heights = new List<float>();
        foreach (Vector3 _point in _points)
        {
            if (Physics.Raycast(_point, Vector3.down, out _hit))
            {
                if (_hit.transform == this.transform)
                {
                    continue;
                }

                _heights.Add(_hit.point.y);
            }
        }

        if (_heights.Count <= 0)
        {
            return 0f;
        }

        return Mathf.Round(_heights.Max());
    }

    public virtual void Refresh()
    {

    }

    public virtual void PlayFX(FXTypes _type)
    {
        StorageFXClass _fx = Storage.GetFX(_type);
        // Each effect instance is destroyed after 5 s regardless of its length.
        Destroy(Instantiate(_fx.Prefab, transform.position, Quaternion.identity), 5f);
        AudioManager.PlaySFX(_fx.SFX, 0.1f);
    }

    /// <summary>
    /// IsDead makes the fade-out run once. Later calls do nothing, and every other handler treats
    /// the element as gone.
    /// </summary>
    internal override void DestroyElement()
    {
        if (IsDead == false)
        {
            base.DestroyElement();
            IsDead = true;
        }
    }
}
