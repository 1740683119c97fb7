/*
 * Loads a category tile's thumbnail lazily once the tile's renderer becomes visible. The load
 * starts only while the Img-bg placeholder is showing. It waits for a pointer-up or 0.3 seconds of
 * real time, and is dropped if the tile has left view by then. A cached thumbnail under
 * persistentDataPath is decoded into img_photo; otherwise a download is requested from
 * DataBaseManager.
 */
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class AllPuzzleCheckobjVisible : MonoBehaviour
{
    /// <summary>
    /// Set by OnPointerUp and never cleared, so after the first pointer-up every later wait ends at
    /// once.
    /// </summary>
    private bool IsScrollEnd;
    private bool isVisible;
    public string CatagaryName;
    public string ImageName;
    public string Photoid;
    public string CatagaryId;
    
    public void OnPointerUp()
    {
        IsScrollEnd = true;
    }
    void OnBecameInvisible()
    {
        isVisible = false;
    }
    void OnBecameVisible()
    {
        isVisible = true;
        StartCoroutine("CallRequestForDownloadImage");
    }
    IEnumerator CallRequestForDownloadImage()
    {
        // An inactive Img-bg means the photo is already shown, so nothing is loaded.
        if (transform.Find("Img-bg") && transform.Find("Img-bg").gameObject.activeSelf)
        {
            float time = Time.realtimeSinceStartup + 0.3f;
            yield return new WaitUntil(() => IsScrollEnd || time <= Time.realtimeSinceStartup);
            if (isVisible)
            {
                // Only the category's Thumbnail folder is checked here; if the file inside it is
                // missing, the method below falls back to a download.
                if (Directory.Exists(Application.persistentDataPath + "/Discovery/" + CatagaryId + "/Thumbnail"))
                {
                    DownloadImageFromPersistantPath(CatagaryName, Photoid, ImageName, CatagaryId);
                }
                else
                {
                    DataBaseManager.Instance.DownLoadBucketData(CatagaryName, Photoid, ImageName, CatagaryId, true);
                }
            }
        }
        yield return 0;
    }
    void DownloadImageFromPersistantPath(string CatagaryName, string Photoid, string ImageName, string CatagaryId)
    {
        string dataPath = Application.persistentDataPath + "/Discovery/" + CatagaryId + "/Thumbnail/" + Photoid + ".jpg";
        if (File.Exists(dataPath))
        {
            byte[] b;
            Texture2D t2d = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            b = File.ReadAllBytes(dataPath);
            if (b != null)
            {
                // The file's bytes are reversed before decoding, so the cached thumbnail must be
                // stored in reverse byte order; LoadImage replaces the 4x4 starting size with the
                // image's own.
                t2d.LoadImage(b.Reverse().ToArray());
                t2d.Apply();
                Sprite sp = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), Vector2.one * 0.5f);
                sp.name = ImageName;
                transform.Find("img_photo").GetComponent<Image>().sprite = sp;
                transform.Find("img_photo").gameObject.SetActive(true);
                transform.Find("Img-bg").gameObject.SetActive(false);
                transform.Find("txt-image-name").gameObject.SetActive(true);
            }
            else
            {
                DataBaseManager.Instance.DownLoadBucketData(CatagaryName, Photoid, ImageName, CatagaryId, true);
            }
        }
        else
        {
            DataBaseManager.Instance.DownLoadBucketData(CatagaryName, Photoid, ImageName, CatagaryId, true);
        }
    }
}
