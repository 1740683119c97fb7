/*
 * Keeps a uGUI Text in step with the current locale, optionally swapping one placeholder key in
 * the localized string for a fixed value. OnEnable subscribes to LocaleManager's locale-change
 * event and OnDisable unsubscribes. Start applies the current locale once. setText reapplies it on
 * demand. Every path ends in OnLocaleChanged, which picks plain or formatted lookup.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class Locale_FormattedText : MonoBehaviour
{
    private Text thisText;
    
    public string txtID = string.Empty;
    public string key = string.Empty;
    public string value = string.Empty;

    void Awake()
    {
        thisText = GetComponent<Text>();
    }

    void OnEnable()
    {
        if (thisText != null)
        {
            LocaleManager.OnLocaleChangedEvent += OnLocaleChanged;
            // With no ID assigned, the ID is looked up from the text already shown, so the text
            // authored in the scene serves as the key.
            if (txtID == string.Empty)
                txtID = Singleton<LocaleManager>.Instance.GetIDFromText(thisText.text);
        }
    }

    void Start()
    {
        if (Singleton<LocaleManager>.Instance != null)
            OnLocaleChanged(Singleton<LocaleManager>.Instance.currentLocale);
    }

    void OnDisable()
    {
        if (thisText != null)
            LocaleManager.OnLocaleChangedEvent -= OnLocaleChanged;
    }

    public void setText()
    {
        OnLocaleChanged(Singleton<LocaleManager>.Instance.GetCurrentLocale());
    }

    void OnLocaleChanged(Locale locale)
    {
        // Refetches the Text if this runs through setText before Awake has assigned it.
        if (thisText == null)
        {
            thisText = GetComponent<Text>();
        }
        if (txtID != string.Empty)
        {
            // An empty key falls back to a plain lookup; otherwise every occurrence of key in the
            // localized string is replaced by value.
            if (key != string.Empty) 
            {
                thisText.setFormattedTextWithID(txtID, new TextFormation(key, value));
            }
            else
            {
                thisText.setTextWithID(txtID);
            }

        }
    }
}

[System.Serializable()]
public class TextFormation {
    public TextFormation () {}
    public TextFormation (string _Key, string _Value)
    {
        Key = _Key;
        Value = _Value;
    }

    public string Key {get;set;}
    public string Value {get;set;}
}
