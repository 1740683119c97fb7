/*
 * Enabling this help object flags help as shown and locks orientation; a pointer press on it
 * clears the flag, stops the hint and unlocks orientation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class helpObject : MonoBehaviour, IPointerDownHandler
{
    private void OnEnable()
    {
        GamePlay.Instance.isHelpShow = true;
        Singleton<OrientationDetector>.Instance.LockOrientation(true);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        GamePlay.Instance.isHelpShow = false;
        GamePlay.Instance.StopHint();
        Singleton<OrientationDetector>.Instance.UnlockOrientation(true);
    }
}
