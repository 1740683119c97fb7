using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Category names in each language, from CategoryLocalization.xml:
/// &lt;CategoryLocalization&gt;&lt;Category name="Animals" en="Animals" fr="Animaux"/&gt;...
/// </summary>
public static class DiscoveryLocalization
{
    static XDocument xDoc;

    public static void Init(XDocument doc)
    {
        xDoc = doc;
    }

    // The name itself when the file, the name or the language is missing.
    public static string GetLocalizedText(string text, string languageLocale)
    {
        XElement category = xDoc == null ? null : xDoc.Root.Elements("Category").FirstOrDefault(c => (string)c.Attribute("name") == text);
        XAttribute localized = category == null ? null : category.Attribute(languageLocale);
        return localized != null ? localized.Value : text;
    }
}
