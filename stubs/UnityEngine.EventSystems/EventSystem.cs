// Stands in for Unity's EventSystem (the current one, enabled flag).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        protected override void OnEnable()
        {
            if (current == null) current = this;
        }

        protected override void OnDisable()
        {
            if (current == this) current = null;
        }
    }
}
