using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Follows LocaleManager_Balloon, which holds the one language choice (PlayerPrefs "LastSelectedLanguage")
/// and its table (Resources "Locales/Strings-XX", entries &lt;string name="id"&gt;text&lt;/string&gt;).
/// </summary>
public class LocaleManager : Singleton<LocaleManager>
{
    // Raised after xDocLocale holds the new table.
    public static event Action<Locale> OnLocaleChangedEvent;
    public Locale currentLocale;
    public XDocument xDocLocale;

    void Awake()
    {
        // The balloon manager is made once a run; a new start in the same process finds its object gone.
        if (LocaleManager_Balloon.instance == null)
            LocaleManager_Balloon.isInitialized = false;
        LocaleManager_Balloon.init();
        LocaleManager_Balloon.OnLocaleChangedEvent += OnBalloonLocaleChanged;
        OnBalloonLocaleChanged(LocaleManager_Balloon.instance.currentLocale);
    }

    void OnDestroy()
    {
        LocaleManager_Balloon.OnLocaleChangedEvent -= OnBalloonLocaleChanged;
    }

    // Language code as the Locales name in any case, e.g. "fr".
    public void ChangeLocale(string languageCode)
    {
        LocaleManager_Balloon.instance.ChangeLocale((LocaleManager_Balloon.Locales)Enum.Parse(typeof(LocaleManager_Balloon.Locales), languageCode, true));
    }

    void OnBalloonLocaleChanged(LocaleManager_Balloon.Locales locale)
    {
        currentLocale = new Locale(locale.ToString().ToLower());
        xDocLocale = LocaleManager_Balloon.instance.xDocLocale;
        if (OnLocaleChangedEvent != null)
            OnLocaleChangedEvent(currentLocale);
    }

    public Locale GetCurrentLocale()
    {
        return currentLocale;
    }

    // The text of the id in the current language; empty when the table has none.
    public string GetTextFromID(string id)
    {
        XElement entry = xDocLocale.Descendants("string").FirstOrDefault(s => s.Attribute("name").Value == id);
        return entry != null ? entry.Value : string.Empty;
    }

    public string GetFormattedTextFromID(string id, TextFormation formation)
    {
        string text = GetTextFromID(id);
        if (text.Contains(formation.Key))
            text = text.Replace(formation.Key, formation.Value);
        return text;
    }

    // The id whose English text is the given text (labels are authored in English); empty when none.
    public string GetIDFromText(string text)
    {
        XDocument english = XDocument.Parse(Resources.Load<TextAsset>("Locales/Strings-" + LocaleManager_Balloon.Locales.EN).text);
        XElement entry = english.Descendants("string").FirstOrDefault(s => s.Value == text);
        return entry != null ? entry.Attribute("name").Value : string.Empty;
    }
}
