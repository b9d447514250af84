// Stand-in for Unity's UI events (UnityEngine.EventSystems): the EventSystem that answers whether a
// pointer is over UI. Nothing is drawn here, so no pointer ever is.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        // The first EventSystem on an active object, as Unity keeps the enabled one current.
        public static EventSystem current { get { return Object.FindObjectOfType<EventSystem>(); } }

        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}
