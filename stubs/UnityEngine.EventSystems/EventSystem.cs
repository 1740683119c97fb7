// Stands in for Unity's EventSystem (the current one, enabled flag, selected object).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        protected override void OnEnable()
        {
            if (current == null) current = this;
        }

        protected override void OnDisable()
        {
            if (current == this) current = null;
        }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}
