/*
 * Loads a category's special background onto this object's Image, and optionally a country flag
 * onto a second Image, through the discovery screen manager singleton, passing along the
 * category's update time.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DisSpecialBg : MonoBehaviour
{
    public string CategoryId;
    public string CountryCode;
    public string CategoryType;

    public Image CountryCodeObj;

    public void SetDataOfBg()
    {
        // FindIndex gives -1 when no entry matches CategoryId. That case and an empty update date
        // both use the fixed fallback time.
        int keyIndex = DiscoveryScreenManager.Instance.DiscoveryCountryCategoryList.FindIndex(x => x.CategoryId == CategoryId);
        DateTime CategoryUpdateTime;
        if (keyIndex > -1 && !string.IsNullOrEmpty(DiscoveryScreenManager.Instance.DiscoveryCountryCategoryList[keyIndex].CategoryUpdateDate))
        {
            // DateTime.Parse throws a FormatException if the stored date string is not a
            // recognisable date.
            CategoryUpdateTime = DateTime.Parse(DiscoveryScreenManager.Instance.DiscoveryCountryCategoryList[keyIndex].CategoryUpdateDate);
        }
        else
        {
            CategoryUpdateTime = DateTime.Parse("2018-12-12 05:50:39");
        }
        DiscoveryScreenManager.Instance.LoadSpecialBgFromPersistantPath(CategoryId, GetComponent<Image>(),CategoryUpdateTime);
        // The flag loads only when a country code is set and a flag Image is assigned.
        if (!string.IsNullOrEmpty(CountryCode) && CountryCodeObj != null)
        {
            DiscoveryScreenManager.Instance.LoadContryCodeFlagFromPersistantPath(CategoryId, CountryCode, CountryCodeObj.GetComponent<Image>(),  CategoryUpdateTime);
        }
    }
}
