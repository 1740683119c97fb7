/*
 * On each enable, shows the Android sprite on this object's Image and, when SetNative is set,
 * resizes the Image to the sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ChangeShareImage : MonoBehaviour
{
    [SerializeField] Sprite IOS;
    [SerializeField] Sprite Android;

    [SerializeField] bool SetNative = true;

    void OnEnable()
    {
        GetComponent<Image>().sprite = Android;
        if(SetNative)
        {
            GetComponent<Image>().SetNativeSize();
        }
    }
}
