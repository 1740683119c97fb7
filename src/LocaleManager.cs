using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Holds the string table of the chosen language (Resources "Localization/&lt;code&gt;", entries
/// &lt;string name="id"&gt;text&lt;/string&gt;). The choice is kept in PlayerPrefs "LastSelectedLanguage" as the
/// LocaleManager_Balloon.Locales number, so both managers share one language.
/// </summary>
public class LocaleManager : Singleton<LocaleManager>
{
    const string DefaultLanguage = "en";

    // Raised after xDocLocale holds the new table.
    public static event Action<Locale> OnLocaleChangedEvent;
    public Locale currentLocale;
    public XDocument xDocLocale;

    void Awake()
    {
        ChangeLocale(((LocaleManager_Balloon.Locales)PlayerPrefs.GetInt("LastSelectedLanguage", 0)).ToString().ToLower());
    }

    public void ChangeLocale(string languageCode)
    {
        PlayerPrefs.SetInt("LastSelectedLanguage", (int)Enum.Parse(typeof(LocaleManager_Balloon.Locales), languageCode, true));
        currentLocale = new Locale(languageCode);
        xDocLocale = LoadTable(languageCode);
        if (OnLocaleChangedEvent != null)
            OnLocaleChangedEvent(currentLocale);
    }

    XDocument LoadTable(string languageCode)
    {
        return XDocument.Parse(Resources.Load<TextAsset>("Localization/" + languageCode).text);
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
        XElement entry = LoadTable(DefaultLanguage).Descendants("string").FirstOrDefault(s => s.Value == text);
        return entry != null ? entry.Attribute("name").Value : string.Empty;
    }
}
