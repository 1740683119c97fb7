/*
 * Keeps the active language for the game: a hidden, scene-persistent manager object, created once
 * by init, loads an XML string table from Resources for the chosen locale, saves the choice in
 * PlayerPrefs and announces each change through a static event. On first launch the device
 * language picks the starting locale, and afterwards Awake restores the saved choice. Labels
 * carrying a LocaleText_Balloon look up entries by name in the loaded document and scale their
 * fonts by the locale's percentage. The Set and Wrap overloads accept a TextMesh, Transform or
 * GameObject, forward to that component and do nothing when it is absent.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using UnityEngine;


public class LocaleManager_Balloon : MonoBehaviour
{
    /// <summary>
    /// Each member's position is its integer identity: PlayerPrefs stores it under
    /// LastSelectedLanguage, getSystemLanguage returns it as a bare number and ChangeToNextLocale
    /// steps through it. Inserting or reordering members therefore changes which language a saved
    /// or mapped number selects. Every name must also exist in LocaleTextScales. A Strings-
    /// resource named with the upper-cased name must also exist; for example, ZHsi loads
    /// Locales/Strings-ZHSI.
    /// </summary>
    public enum Locales
    {
        // NOTE : must also update LocaleTextScales!! 
        
        EN,     //0
        DA,     //1
        NL,     //2
        FI,     //3
        FR,     //4
        DE,     //5
        IT,     //6
        JA,     //7
        KO,     //8
        NO,     //9
        PT,     //10
        RU,     //11
        ZHsi,    //12
        ZHtr,    //13
        ES,     //14
        SV,     //15
        AR,     //16
        CS,     //17
        TH,     //18
        IN,     //19
        VI,     //20
        HU,     //21
        RO,     //22
        SK,     //23
        PL,     //24
        EL,     //25
        TR,     //26
        HE,      //27
        MS      //28

    };

    /// <summary>
    /// Values are font-size percentages, not indices. ChangeLocale finds the entry by matching the
    /// Locales name with Enum.Parse, so only the names must line up. For example, DE = 80 turns a
    /// base size of 50 into 40 in LocaleText_Balloon.
    /// </summary>
    public enum LocaleTextScales
    {
        // NOTE : must also update Locales!! 

        EN          = 100,     //0
        DA          = 90,      //1
        NL          = 90,      //2
        FI          = 80,      //3
        FR          = 90,      //4
        DE          = 80,      //5
        IT          = 80,      //6
        JA          = 80,      //7
        KO          = 90,      //8
        NO          = 100,     //9
        PT          = 90,      //10
        RU          = 80,      //11
        ZHsi         = 90,      //12
        ZHtr         = 100,     //13
        ES          = 80,      //14
        SV          = 90,      //15
        AR          = 90,      //16
        CS          = 80,      //17
        TH          = 100,     //18
        IN          = 90,      //19
        VI          = 80,      //20
        HU          = 80,      //21
        RO          = 90,      //22
        SK          = 80,      //23
        PL          = 80,      //24
        EL          = 80,      //25
        TR          = 80,      //26
        HE          = 100,     //27
        MS           = 80,      //28
    };


    /// <summary>
    /// Set by init so that later calls do not create another manager object; nothing shown resets
    /// it.
    /// </summary>
    public static bool isInitialized = false;
    /// <summary>
    /// Assigned in Awake; LocaleText_Balloon and GetLocaleString read the string table through it,
    /// so it is null until the manager has woken.
    /// </summary>
    public static LocaleManager_Balloon instance;
    /// <summary>
    /// Raised by ChangeLocale after the new table is loaded; each enabled LocaleText_Balloon
    /// subscribes to it to refresh its text.
    /// </summary>
    public static event Action<Locales> OnLocaleChangedEvent;
    /// <summary>
    /// The whole XML table for the current locale; entries are string elements found by their name
    /// attribute.
    /// </summary>
    public XDocument xDocLocale;
    public Locales currentLocale;
    /// <summary>
    /// Starts at EN (100 percent) and is replaced on each ChangeLocale.
    /// </summary>
    public LocaleTextScales currentLocaleScale = LocaleTextScales.EN;
    /// <summary>
    /// Member count of Locales, 29 here; set at the end of Awake and used by ChangeToNextLocale to
    /// wrap around.
    /// </summary>
    public int totalLanguage;

    // CHANGE LANGUAGE
    public void ChangeLocale(Locales locale)
    {
        // The choice is saved first, so the next Awake restores it.
        PlayerPrefs.SetInt("LastSelectedLanguage", (int)locale);
        currentLocale = locale;
        // Looked up by member name; for example, Locales.FR gives LocaleTextScales.FR = 90.
        currentLocaleScale = (LocaleTextScales)Enum.Parse(typeof(LocaleTextScales), locale.ToString());
        // The loaded resource's ToString must yield the XML text, as a TextAsset's does. If
        // nothing exists at the path, Load returns null and the ToString call throws before the
        // event is raised.
        this.xDocLocale = XDocument.Parse(Resources.Load("Locales/Strings-" + locale.ToString().ToUpper()).ToString());

        // Raised only after xDocLocale is replaced, so listeners that query it see the new
        // language; the null check covers the case of no subscribers.
        if (OnLocaleChangedEvent != null)
        {
            OnLocaleChangedEvent(locale);
        }
    }

    /// <summary>
    /// Maps the device language name to a Locales index by substring match, testing in the order
    /// written and stopping at the first hit. The results are bare numbers that must match the
    /// Locales order. Device languages with no branch, such as plain Chinese, Arabic, Thai and
    /// Hebrew, fall back to 0 (EN). For example, SystemLanguage.ChineseTraditional yields 13
    /// (ZHtr).
    /// </summary>
    public int getSystemLanguage()
    {
        string systemLanguageString = Application.systemLanguage.ToString();
        int systemLanguageInt = 0;

        if      (systemLanguageString.Contains("Czech")) { systemLanguageInt = 17; }
        else if (systemLanguageString.Contains("Danish")) { systemLanguageInt = 1; }
        else if (systemLanguageString.Contains("German")) { systemLanguageInt = 5; }
        else if (systemLanguageString.Contains("Greek")) { systemLanguageInt = 25; }
        else if (systemLanguageString.Contains("English")) { systemLanguageInt = 0; }
        else if (systemLanguageString.Contains("Spanish")) { systemLanguageInt = 14; }
        else if (systemLanguageString.Contains("Finnish")) { systemLanguageInt = 3; }
        else if (systemLanguageString.Contains("French")) { systemLanguageInt = 4; }
        else if (systemLanguageString.Contains("Hungarian")) { systemLanguageInt = 21; }
        else if (systemLanguageString.Contains("Indonesian")) { systemLanguageInt = 19; }
        else if (systemLanguageString.Contains("Italian")) { systemLanguageInt = 6; }
        else if (systemLanguageString.Contains("Japanese")) { systemLanguageInt = 7; }
        else if (systemLanguageString.Contains("Korean")) { systemLanguageInt = 8; }
        else if (systemLanguageString.Contains("Dutch")) { systemLanguageInt = 2; }
        else if (systemLanguageString.Contains("Norwegian")) { systemLanguageInt = 9; }
        else if (systemLanguageString.Contains("Polish")) { systemLanguageInt = 24; }
        else if (systemLanguageString.Contains("Portuguese")) { systemLanguageInt = 10; }
        else if (systemLanguageString.Contains("Romanian")) { systemLanguageInt = 22; }
        else if (systemLanguageString.Contains("Russian")) { systemLanguageInt = 11; }
        else if (systemLanguageString.Contains("Slovak")) { systemLanguageInt = 23; }
        else if (systemLanguageString.Contains("Swedish")) { systemLanguageInt = 15; }
        else if (systemLanguageString.Contains("Turkish")) { systemLanguageInt = 26; }
        else if (systemLanguageString.Contains("Vietnamese")) { systemLanguageInt = 20; }
        else if (systemLanguageString.Contains("ChineseSimplified")) { systemLanguageInt = 12; }
        else if (systemLanguageString.Contains("ChineseTraditional")) { systemLanguageInt = 13; }
        else systemLanguageInt = 0;   // DEFAULT ENGLISH IF MISSING CODE

        return systemLanguageInt;
    }

    /// <summary>
    /// Creates the manager on the first call. AddComponent on the new, active object runs Awake at
    /// once, so instance and the string table are ready when init returns. The object is hidden in
    /// the hierarchy and survives scene loads. The flag, flipped from false to true, makes every
    /// later call do nothing.
    /// </summary>
    public static void init()
    {
        if (!isInitialized)
        {
            GameObject LManager = new GameObject("LocaleManager");
            LManager.AddComponent<LocaleManager_Balloon>();
            isInitialized = !isInitialized;
            LManager.hideFlags = HideFlags.HideInHierarchy;

            DontDestroyOnLoad(LManager);
        }
    }

    void Awake()
    {
        // GetComponent returns this component itself; the last manager to wake becomes the shared
        // instance.
        instance = GetComponent<LocaleManager_Balloon>();

        // A launchCount of 0 (key missing) marks the first run: the device language is saved as
        // the starting choice, and the counter is set to 1 so that later runs keep the player's
        // own selection.
        if (PlayerPrefs.GetInt("launchCount", 0) == 0)
        {
            PlayerPrefs.SetInt("LastSelectedLanguage", getSystemLanguage());
            PlayerPrefs.SetInt("launchCount", 1);
        }

        // -1 appears only when the key is absent, and it falls back to EN (0).
        int languageToSet = PlayerPrefs.GetInt("LastSelectedLanguage", -1);
        currentLocale = languageToSet == -1 ? 0 : (Locales)languageToSet;
        ChangeLocale(currentLocale);

        // Counted after ChangeLocale, so it is ready only once Awake completes.
        totalLanguage = Enum.GetNames(typeof(Locales)).Length;
    }

    /// <summary>
    /// Cycles forward through Locales in declaration order and relies on totalLanguage from Awake.
    /// For example, with 29 locales MS (28) wraps to EN (0), and EN moves to DA (1).
    /// </summary>
    public void ChangeToNextLocale()
    {
        int languageToSet = (int)currentLocale;
        languageToSet = languageToSet < totalLanguage - 1 ? languageToSet + 1 : 0;

        ChangeLocale((Locales)languageToSet);
    }

    /// <summary>
    /// A linear search of the table for the first string element whose name matches. Returns null
    /// for an empty ID, an unknown ID or an empty entry. It reads instance's table rather than this
    /// object's, and an element with no name attribute makes the query throw.
    /// </summary>
    public string GetLocaleString(string _txtID)
    {
        if (_txtID != string.Empty)
        {
            XElement xStr = (from txt in instance.xDocLocale.Descendants("string") where txt.Attribute("name").Value == _txtID select txt).FirstOrDefault();
            if (xStr != null)
            {
                if (xStr.Value != string.Empty)
                {
                    return xStr.Value;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The TextMesh and Transform overloads here and below only reach the matching GameObject
    /// overload.
    /// </summary>
    public void WrapText(TextMesh textMesh, float _textWrapSize, bool OverWriteCurrentWrapValue = false)
    {
        WrapText(textMesh.gameObject, _textWrapSize, OverWriteCurrentWrapValue);
    }

    public void WrapText(Transform textObject, float _textWrapSize, bool OverWriteCurrentWrapValue = false)
    {
        WrapText(textObject.gameObject, _textWrapSize, OverWriteCurrentWrapValue);
    }

    /// <summary>
    /// Forwards to the object's LocaleText_Balloon and silently skips objects without one. The
    /// width replaces the label's stored width only when OverWriteCurrentWrapValue is true.
    /// </summary>
    public void WrapText(GameObject textObject, float _textWrapSize, bool OverWriteCurrentWrapValue = false)
    {
        if (textObject.GetComponent<LocaleText_Balloon>() != null)
        {
            textObject.GetComponent<LocaleText_Balloon>().WrapText(_textWrapSize, OverWriteCurrentWrapValue);
        }
    }

    public void SetLocaleTextID(TextMesh textMesh, string _txtID)
    {
        SetLocaleTextID(textMesh.gameObject, _txtID);
    }

    public void SetLocaleTextID(Transform textObject, string _txtID)
    {
        SetLocaleTextID(textObject.gameObject, _txtID);
    }

    /// <summary>
    /// Forwards with the component's default wrap width of 0, so the label's stored TextWrapWidth
    /// is reset and its text is not wrapped.
    /// </summary>
    public void SetLocaleTextID(GameObject textObject, string _txtID)
    {
        if (textObject.GetComponent<LocaleText_Balloon>() != null)
        {
            textObject.GetComponent<LocaleText_Balloon>().SetLocaleTextID(_txtID);
        }
    }

    public void SetLocaleFormattedTextID(TextMesh textMesh, string _txtID, string _replaceKey, string _replaceValue)
    {
        SetLocaleFormattedTextID(textMesh.gameObject, _txtID, _replaceKey, _replaceValue);
    }

    public void SetLocaleFormattedTextID(Transform textObject, string _txtID, string _replaceKey, string _replaceValue)
    {
        SetLocaleFormattedTextID(textObject.gameObject, _txtID, _replaceKey, _replaceValue);
    }

    /// <summary>
    /// The single key/value pair is stored on the label and applied again when the locale changes;
    /// the wrap width is reset to 0 as above.
    /// </summary>
    public void SetLocaleFormattedTextID(GameObject textObject, string _txtID, string _replaceKey, string _replaceValue)
    {
        if (textObject.GetComponent<LocaleText_Balloon>() != null)
        {
            textObject.GetComponent<LocaleText_Balloon>().SetLocaleFormattedTextID(_txtID, _replaceKey, _replaceValue);
        }
    }

    public void SetLocaleFormattedTextID(TextMesh textMesh, string _txtID, List<TextFormation_Balloon> _textformation)
    {
        SetLocaleFormattedTextID(textMesh.gameObject, _txtID, _textformation);
    }

    public void SetLocaleFormattedTextID(Transform textObject, string _txtID, List<TextFormation_Balloon> _textformation)
    {
        SetLocaleFormattedTextID(textObject.gameObject, _txtID, _textformation);
    }

    /// <summary>
    /// The list is handed over as-is and kept by the label, so it is reused on every later locale
    /// change.
    /// </summary>
    public void SetLocaleFormattedTextID(GameObject textObject, string _txtID, List<TextFormation_Balloon> _textformation)
    {
        if (textObject.GetComponent<LocaleText_Balloon>() != null)
        {
            textObject.GetComponent<LocaleText_Balloon>().SetLocaleFormattedTextID(_txtID, _textformation);
        }
    }

    public void SetLocaleString(TextMesh textMesh, string _localeString)
    {
        SetLocaleString(textMesh.gameObject, _localeString);
    }

    public void SetLocaleString(Transform textObject, string _localeString)
    {
        SetLocaleString(textObject.gameObject, _localeString);
    }

    /// <summary>
    /// Shows a literal string with no TxtID, so the label keeps this text when the locale changes.
    /// </summary>
    public void SetLocaleString(GameObject textObject, string _localeString)
    {
        if (textObject.GetComponent<LocaleText_Balloon>() != null)
        {
            textObject.GetComponent<LocaleText_Balloon>().SetLocaleString(_localeString);
        }
    }

    public void SetLocaleFormattedString(TextMesh textMesh, string _localeString, string _replaceKey, string _replaceValue)
    {
        SetLocaleFormattedString(textMesh.gameObject, _localeString, _replaceKey, _replaceValue);
    }

    public void SetLocaleFormattedString(Transform textObject, string _localeString, string _replaceKey, string _replaceValue)
    {
        SetLocaleFormattedString(textObject.gameObject, _localeString, _replaceKey, _replaceValue);
    }

    /// <summary>
    /// Substitutes the key in the literal string; without a TxtID the result is not refreshed when
    /// the locale changes.
    /// </summary>
    public void SetLocaleFormattedString(GameObject textObject, string _localeString, string _replaceKey, string _replaceValue)
    {
        if (textObject.GetComponent<LocaleText_Balloon>() != null)
        {
            textObject.GetComponent<LocaleText_Balloon>().SetLocaleFormattedString(_localeString, _replaceKey, _replaceValue);
        }
    }

    public void SetLocaleFormattedString(TextMesh textMesh, string _localeString, List<TextFormation_Balloon> _textformation)
    {
        SetLocaleFormattedString(textMesh.gameObject, _localeString, _textformation);
    }

    public void SetLocaleFormattedString(Transform textObject, string _localeString, List<TextFormation_Balloon> _textformation)
    {
        SetLocaleFormattedString(textObject.gameObject, _localeString, _textformation);
    }

    /// <summary>
    /// The list form of the above; replacements run in list order.
    /// </summary>
    public void SetLocaleFormattedString(GameObject textObject, string _localeString, List<TextFormation_Balloon> _textformation)
    {
        if (textObject.GetComponent<LocaleText_Balloon>() != null)
        {
            textObject.GetComponent<LocaleText_Balloon>().SetLocaleFormattedString(_localeString, _textformation);
        }
    }

    /// <summary>
    /// Joins the space-separated words again, putting a line break instead of the space before the
    /// word at index placeToBreakLine. For "Pop the red balloon" with 2 it returns "Pop the\nred
    /// balloon". An index of 0, or one at or past the word count, leaves the text unchanged. Runs
    /// of spaces give empty words and are kept as they were.
    /// </summary>
    public string WrapBySpace(string comparingText, int placeToBreakLine = 1)
    {
        string[] splitText = comparingText.Split(' ');
        comparingText = splitText[0];

        for (int i = 1; i < splitText.Length; i++)
        {
            if (i == placeToBreakLine)
            {
                comparingText = comparingText + '\n' + splitText[i];
            }
            else
            {
                comparingText = comparingText + ' ' + splitText[i];
            }
        }

        return comparingText;
    }
}
