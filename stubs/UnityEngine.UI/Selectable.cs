// Stands in for Unity UI's controls (Selectable, Button, InputField): values and events, no drawing.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // A control takes the press and release itself, so they don't reach handlers further up.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable = true;
        /// <summary>
        /// Unity also requires every parent CanvasGroup to allow interaction; here only this flag
        /// counts.
        /// </summary>
        public virtual bool IsInteractable() => interactable;
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// There is no button check here; Unity clicks only for the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public int characterLimit;
        string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
