[System.Serializable]
public class Locale
{
    // Language code, e.g. "en", "fr"; also the name of its string table.
    public string languageLocale;

    public Locale(string languageLocale)
    {
        this.languageLocale = languageLocale;
    }
}
