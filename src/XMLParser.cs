using System.IO;
using System.Xml.Linq;
using UnityEngine;

public static class XMLParser
{
    public enum FileLocation
    {
        ApplicationResource,
        PersistantResource
    }

    /// <summary>
    /// Reads an XML file shipped in Resources or saved under persistentDataPath; null when it is
    /// missing. withExtension tells whether path already ends in ".xml".
    /// </summary>
    public static XDocument ParseXML(string path, FileLocation location, bool withExtension = false)
    {
        string text = null;
        if (location == FileLocation.ApplicationResource)
        {
            TextAsset asset = Resources.Load<TextAsset>(withExtension ? Path.ChangeExtension(path, null) : path);
            if (asset != null)
            {
                text = asset.text;
            }
        }
        else
        {
            string filePath = Application.persistentDataPath + "/" + path + (withExtension ? string.Empty : ".xml");
            if (File.Exists(filePath))
            {
                text = File.ReadAllText(filePath);
            }
        }
        return text == null ? null : XDocument.Parse(text);
    }
}
