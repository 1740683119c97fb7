/*
 * Builds and maintains the grid of category tiles for the all-puzzles view. SetAllPuzzleData
 * clones Template under PhotoContent for each category from DiscoveryScreenManager. Each clone is
 * named by its CategoryId, so locale relabeling, GetImageFromBucket and tile taps can all find it
 * with PhotoContent.Find. Each tile's AllPuzzleCheckobjVisible loads its thumbnail lazily, and a
 * downloaded image arrives through GetImageFromBucket. OnEnable and OnDisable adjust the panel's
 * top edge for connectivity and handle the locale subscription, and a tile tap opens
 * NewArrivalScreen with that category's data.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class ALLPuzzleContent : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static ALLPuzzleContent Instance;
    public Transform Template;
    public Transform PhotoContent;

    public Sprite photoImage;
    [SerializeField]
    private GameObject Loading;
    /// <summary>
    /// Top edge offset read at each enable, before any shift, so the offline shift can be undone.
    /// </summary>
    private float topOffset;
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
        // The loading indicator stays up from wake until SetAllPuzzleData hides it.
        Loading.gameObject.SetActive(true);
    }
    void OnEnable()
    {
        // Reading here gives the unshifted value only because OnDisable restores it; without that
        // restore, repeated offline enables would stack the 104-unit shifts.
        topOffset = transform.GetComponent<RectTransform>().offsetMax.y;
        LocaleManager.OnLocaleChangedEvent += LocaleManager_OnLocaleChangedEvent;
        // Offline, the spinner's inRotate is set to 0, NoInternet is shown and the panel's top
        // edge drops 104 units. Online, the spinner gets -1, NoInternet is hidden and the top edge
        // returns to topOffset.
        if (!UserProfile.Instance.isInternetAvailable())
        {
            if (Loading.activeSelf)
            {
                if (Loading.transform.Find("Image"))
                {
                    Loading.transform.Find("Image").GetComponent<rotaion_Z_axis>().inRotate = 0f;
                }
            }
            DiscoveryScreen.Instance.NoInternet.gameObject.SetActive(true);
            Debug.LogError("Yes==" + transform.GetComponent<RectTransform>().offsetMax.y);
            // Example: with topOffset -20, offsetMax.y becomes -124.
            transform.GetComponent<RectTransform>().offsetMax = new Vector2(0f, topOffset - 104f);
        }
        else
        {
            if (Loading.activeSelf)
            {
                if (Loading.transform.Find("Image"))
                {
                    Loading.transform.Find("Image").GetComponent<rotaion_Z_axis>().inRotate = -1f;
                }
            }
            DiscoveryScreen.Instance.NoInternet.gameObject.SetActive(false);
            transform.GetComponent<RectTransform>().offsetMax = new Vector2(0f, topOffset);
        }
        // Applies the current locale at once, because locale changes made while this panel was
        // disabled were not received.
        LocaleManager_OnLocaleChangedEvent(Singleton<LocaleManager>.Instance.currentLocale);
    }

    void OnDisable()
    {
        // Pairs with the subscription in OnEnable, so a disabled panel gets no locale events and
        // handlers don't pile up across enables.
        LocaleManager.OnLocaleChangedEvent -= LocaleManager_OnLocaleChangedEvent;
        DiscoveryScreenManager.Instance.CheckIfDowmnloadContentFalse();
        transform.GetComponent<RectTransform>().offsetMax = new Vector2(0f, topOffset);
    }

    /// <summary>
    /// Relabels each existing tile with its category's localized name; categories that have no tile
    /// are skipped.
    /// </summary>
    private void LocaleManager_OnLocaleChangedEvent(Locale locale)
    {
        foreach (DiscoveryCategory category in DiscoveryScreenManager.Instance.discoveryAllCategoryList)
        {
            Transform newPhoto = PhotoContent.Find(category.CategoryId);
            if (newPhoto != null)
            {
                newPhoto.Find("txt-image-name").GetComponent<Text>().text = DiscoveryLocalization.GetLocalizedText(category.CategoryName, locale.languageLocale);
            }
        }
    }

    /// <summary>
    /// Hides the loader and adds a tile for each category that has a non-empty PhotoId and no tile
    /// yet, so a repeat call only adds new categories.
    /// </summary>
    public void SetAllPuzzleData()
    {
        Loading.gameObject.SetActive(false);
        foreach (DiscoveryCategory Data in DiscoveryScreenManager.Instance.discoveryAllCategoryList)
        {
            if (!PhotoContent.Find(Data.CategoryId) && !string.IsNullOrEmpty(Data.PhotoId))
            {
                Transform newPhoto = Instantiate(Template);
                newPhoto.SetParent(PhotoContent);
                newPhoto.gameObject.SetActive(true);
                newPhoto.localScale = Vector3.one;
                // Reset after SetParent so the clone sits at the layout position instead of
                // keeping an offset carried over from parenting.
                newPhoto.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                // This name is the lookup key used by every Find in this class and by
                // OnPhotoContentButton.
                newPhoto.name = Data.CategoryId;
                newPhoto.Find("txt-image-name").GetComponent<Text>().text = Data.CategoryName;
                newPhoto.Find("txt-image-name").GetComponent<Text>().text = DiscoveryLocalization.GetLocalizedText(Data.CategoryName, Singleton<LocaleManager>.Instance.currentLocale.languageLocale);
                // Hands the ids to the lazy loader, which fetches the thumbnail once the tile
                // becomes visible.
                if (newPhoto.GetComponent<AllPuzzleCheckobjVisible>() != null)
                {
                    AllPuzzleCheckobjVisible tileLoader = newPhoto.GetComponent<AllPuzzleCheckobjVisible>();
                    tileLoader.CatagaryId = Data.CategoryId;
                    tileLoader.CatagaryName = Data.CategoryName;
                    tileLoader.Photoid = Data.PhotoId;
                }
                if (newPhoto.GetComponent<ImageDetails>() != null)
                {
                    ImageDetails imgDetails = newPhoto.GetComponent<ImageDetails>();
                    imgDetails.CategoryName = Data.CategoryName;
                    imgDetails.CategoryId = Data.CategoryId;
                    imgDetails.PhotoId = Data.PhotoId;
                    imgDetails.CategoryType = Data.CategoryType;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing if no tile carries CategoryId. Otherwise it shows the sprite and the localized
    /// name and hides the Img-bg placeholder. It then removes the lazy loader together with the
    /// MeshRenderer whose visibility callbacks start loading, so the tile requests nothing more.
    /// </summary>
    public void GetImageFromBucket(string CategoryName, string CategoryId, Sprite sp)
    {
        if (PhotoContent.Find(CategoryId))
        {
            PhotoContent.Find(CategoryId + "/img_photo").GetComponent<Image>().sprite = sp;
            PhotoContent.Find(CategoryId + "/txt-image-name").GetComponent<Text>().text = DiscoveryLocalization.GetLocalizedText(CategoryName, Singleton<LocaleManager>.Instance.currentLocale.languageLocale);
            PhotoContent.Find(CategoryId + "/txt-image-name").gameObject.SetActive(true);
            PhotoContent.Find(CategoryId + "/img_photo").gameObject.SetActive(true);
            PhotoContent.Find(CategoryId + "/Img-bg").gameObject.SetActive(false);
            if (PhotoContent.Find(CategoryId).GetComponent<AllPuzzleCheckobjVisible>() != null)
            {
                Destroy(PhotoContent.Find(CategoryId).GetComponent<AllPuzzleCheckobjVisible>());
                Destroy(PhotoContent.Find(CategoryId).GetComponent<MeshRenderer>());
            }
        }
    }
    /// <summary>
    /// Taps are ignored while input is locked, and each accepted tap locks input for 0.5 seconds.
    /// Online, the tile's category opens. Offline, Connection-Lost is spawned unless it is already
    /// the top screen, and nothing is spawned when the stack is empty.
    /// </summary>
    public void OnPhotoContentButtonPressed(Transform pressedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            Singleton<UIAudioController>.Instance.OnButtonTap(pressedButton, ButtonTypes.None, true);
            if (UserProfile.Instance.isInternetAvailable())
            {
                StartCoroutine("OnPhotoContentButton", pressedButton);
            }
            else
            {
                if (StackManager.Instance.PeekScreen() != null && !StackManager.Instance.PeekScreen().name.Equals("Connection-Lost"))
                {
                    StackManager.Instance.SpawnUIScreen("Connection-Lost", false, true);
                }
            }
        }
    }
    /// <summary>
    /// The button's name is its CategoryId. The category's type and name come from the list entry
    /// with that id; then NewArrivalScreen is spawned and that category's data is requested for it.
    /// </summary>
    void OnPhotoContentButton(Transform PressButton)
    {
        string name = PressButton.name;
        string categoryType = DiscoveryScreenManager.Instance.discoveryAllCategoryList.Find(x => x.CategoryId == PressButton.name).CategoryType;
        string categoryName = DiscoveryScreenManager.Instance.discoveryAllCategoryList.Find(x => x.CategoryId == PressButton.name).CategoryName;
        GameObject newArrivalScreen = StackManager.Instance.SpawnUIScreen("NewArrivalScreen", false, true);
        newArrivalScreen.GetComponent<NewArrivalScreen>().CategoryName = categoryName;
        if (!string.IsNullOrEmpty(name))
        {
            DiscoveryScreenManager.Instance.ClickedCategoryId = name;
            DataBaseManager.Instance.GetCategoryAllData(name, categoryName, categoryType, false, string.Empty, "NewArrivalScreen", 0, 0);
        }
    }
}
