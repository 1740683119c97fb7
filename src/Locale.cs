[System.Serializable]
public class Locale
{
    // The LocaleManager_Balloon.Locales name in lower case, e.g. "en", "fr", "zhsi".
    public string languageLocale;

    public Locale(string languageLocale)
    {
        this.languageLocale = languageLocale;
    }
}
