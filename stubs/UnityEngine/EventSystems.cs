// Stand-in for the engine API (headless): the UI event system; the host says when the pointer is over UI (Engine.PointerOverUI).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; set; } = new EventSystem();

        /// <summary>
        /// Ignores the pointer position and never clears the list: whenever the host says the
        /// pointer is over UI it adds one empty result with a null gameObject, where Unity raycasts
        /// the UI.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            if (Engine.PointerOverUI)
            {
                raycastResults.Add(new RaycastResult());
            }
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
