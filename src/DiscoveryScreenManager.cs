using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The discovery lists and the discovery files under persistentDataPath/Discovery/&lt;CategoryId&gt;/
/// (kept byte-reversed: Thumbnail/&lt;PhotoId&gt;.jpg, &lt;PhotoId&gt;.jpg for downloaded images,
/// Special/Background.jpg and Special/&lt;CountryCode&gt;.jpg for special categories).
/// </summary>
public class DiscoveryScreenManager : MonoBehaviour
{
    public static DiscoveryScreenManager Instance;

    public List<DiscoveryCategory> discoveryAllCategoryList = new List<DiscoveryCategory>();
    // The special categories (CategoryType "Special"), with their own background and country flag.
    public List<DiscoveryCategory> DiscoveryCountryCategoryList = new List<DiscoveryCategory>();
    public List<DiscoveryCategory> DiscoveryCategoryList = new List<DiscoveryCategory>();
    public List<DiscoveryCategory> discoverySubCategaryList = new List<DiscoveryCategory>();
    // The images of the category last opened (DataBaseManager.GetCategoryAllData).
    public List<DiscoveryCategory> discoveryALLDataImageList = new List<DiscoveryCategory>();
    // The images downloaded to this device.
    public List<DiscoveryCategory> discoveryDownloadImageList = new List<DiscoveryCategory>();
    public List<DiscoveryCategory> DiscoveryUploadImageList = new List<DiscoveryCategory>();
    public string ClickedCategoryId;

    void Awake()
    {
        Instance = this;
    }

    // The grid closed with no categories (none came at start, e.g. offline): they are asked for again.
    public void CheckIfDowmnloadContentFalse()
    {
        if (discoveryAllCategoryList.Count == 0)
        {
            DataBaseManager.Instance.GetDiscoveryAllCategoryOnAllCategoryTab();
        }
    }

    // True when the content under key changed after the time last seen for it; that time is then kept.
    public bool IsCategoryUpdated(string key, DateTime updateTime)
    {
        string seen = PlayerPrefs.GetString(key, string.Empty);
        if (!string.IsNullOrEmpty(seen) && DateTime.Parse(seen) >= updateTime)
        {
            return false;
        }
        PlayerPrefs.SetString(key, updateTime.ToString("o"));
        return true;
    }

    public bool IsLocalizationfileAvailable()
    {
        return File.Exists(Application.persistentDataPath + "/CategoryLocalization.xml");
    }

    // Lists the images downloaded to this device; a sync request is then answered.
    public void ReadDownloadImageDataAfterSync(bool isSync)
    {
        discoveryDownloadImageList.Clear();
        string discovery = Application.persistentDataPath + "/Discovery";
        if (Directory.Exists(discovery))
        {
            foreach (string category in Directory.GetDirectories(discovery))
            {
                foreach (string image in Directory.GetFiles(category, "*.jpg"))
                {
                    discoveryDownloadImageList.Add(new DiscoveryCategory { CategoryId = Path.GetFileName(category), PhotoId = Path.GetFileNameWithoutExtension(image) });
                }
            }
        }
        if (isSync)
        {
            PlayerPrefs.SetInt("IsSyncRequesd", 0);
        }
    }

    public void LoadSpecialBgFromPersistantPath(string categoryId, Image image, DateTime updateTime)
    {
        LoadFromPersistantPath(categoryId + "/Special/Background.jpg", image, updateTime);
    }

    public void LoadContryCodeFlagFromPersistantPath(string categoryId, string countryCode, Image image, DateTime updateTime)
    {
        LoadFromPersistantPath(categoryId + "/Special/" + countryCode + ".jpg", image, updateTime);
    }

    // A copy kept from before the category's update is fetched from the bucket again.
    void LoadFromPersistantPath(string path, Image image, DateTime updateTime)
    {
        LoadFromPersistantPath(path, IsCategoryUpdated("Discovery/" + path, updateTime), (sprite) =>
        {
            if (image != null)
            {
                image.sprite = sprite;
            }
        });
    }

    // A picture's thumbnail as the grid's tiles load theirs: the copy kept on the device, else from the bucket (then kept).
    public void LoadThumbnailFromPersistantPath(string categoryId, string photoId, Action<Sprite> onLoaded)
    {
        LoadFromPersistantPath(categoryId + "/Thumbnail/" + photoId + ".jpg", false, onLoaded);
    }

    void LoadFromPersistantPath(string path, bool updated, Action<Sprite> onLoaded)
    {
        string file = Application.persistentDataPath + "/Discovery/" + path;
        if (!updated && File.Exists(file))
        {
            onLoaded(CreateSprite(File.ReadAllBytes(file).Reverse().ToArray()));
        }
        else
        {
            DataBaseManager.Instance.DownloadDiscoveryFile(path, onLoaded);
        }
    }

    public static Sprite CreateSprite(byte[] bytes)
    {
        Texture2D texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        texture.LoadImage(bytes);
        texture.Apply();
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
    }
}
