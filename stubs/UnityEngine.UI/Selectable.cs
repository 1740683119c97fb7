// Stands in for Unity UI's controls (Selectable, Button, Toggle, Dropdown, InputField): values and events, no drawing.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // A control takes the press and release itself, so they don't reach handlers further up.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable = true;
        public virtual bool IsInteractable() => interactable;
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int m_Value;

        public int value
        {
            get => m_Value;
            set
            {
                int v = Mathf.Clamp(value, 0, options.Count > 0 ? options.Count - 1 : 0);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<string> texts) { foreach (string t in texts) options.Add(new OptionData(t)); }
        public void ClearOptions() { options.Clear(); m_Value = 0; }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public int characterLimit;
        string m_Text = "";

        public bool isFocused { get; private set; }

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

        public void ActivateInputField() { if (IsActive() && IsInteractable()) isFocused = true; }
    }
}
