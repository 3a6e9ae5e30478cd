// Stand-in for the Unity engine's pointer events (UnityEngine.EventSystems) and UI image
// (UnityEngine.UI). The example hands the player's pointer to these handlers.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }
        public InputButton button;
        public int clickCount;
        public Vector2 position;
        public Camera pressEventCamera;
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public float fillAmount = 1f;
    }
}

// Named by Database.cs; nothing in them is called.
namespace UnityEngine.Networking { }
namespace UnityEngine.SceneManagement { }
