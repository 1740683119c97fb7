using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pictures of one category: its name and a tile per picture (named by PhotoId). A tile shows
/// its Img-bg placeholder until its thumbnail is loaded.
/// </summary>
public class NewArrivalScreen : MonoBehaviour
{
    public string CategoryName;
    public Text txtCategoryName;
    public Transform Template;
    public Transform PhotoContent;

    void Start()
    {
        txtCategoryName.text = DiscoveryLocalization.GetLocalizedText(CategoryName, Singleton<LocaleManager>.Instance.currentLocale.languageLocale);
    }

    // The category's pictures, as DataBaseManager.GetCategoryAllData fetched them.
    public void SetCategoryImages(List<DiscoveryCategory> images)
    {
        foreach (DiscoveryCategory image in images)
        {
            Transform newPhoto = Instantiate(Template);
            newPhoto.SetParent(PhotoContent);
            newPhoto.gameObject.SetActive(true);
            newPhoto.localScale = Vector3.one;
            newPhoto.name = image.PhotoId;
            DiscoveryScreenManager.Instance.LoadThumbnailFromPersistantPath(image.CategoryId, image.PhotoId, (sprite) =>
            {
                if (newPhoto != null)
                {
                    sprite.name = newPhoto.name;
                    newPhoto.Find("img_photo").GetComponent<Image>().sprite = sprite;
                    newPhoto.Find("img_photo").gameObject.SetActive(true);
                    newPhoto.Find("Img-bg").gameObject.SetActive(false);
                }
            });
        }
    }
}
