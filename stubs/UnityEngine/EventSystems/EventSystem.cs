// Stand-in for UnityEngine.EventSystems.EventSystem: only the current instance (pointer events are sent by the player).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
    }
}
