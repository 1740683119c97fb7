/*
 * Picks the border sprite on this object's Image from the screen orientation and the piece count
 * held in DataManagerScript's puzzleSelect. Enabling hides the image and subscribes
 * HandleOnOrientationChanged to OrientationDetector's event, and disabling removes it, so the
 * handler is attached only while the object is enabled. Each orientation change then sets
 * visibility and chooses a landscape (L) or portrait (P) sprite for 280, 630 or 840 pieces. A
 * separate method mirrors the transform according to a flip code.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class setBevelBorder : MonoBehaviour
{
    public Sprite Border_35;
    public Sprite Border_70;
    public Sprite Border_140;
    public Sprite Border_176;
    public Sprite Border_P_280;
    public Sprite Border_L_280;
    public Sprite Border_P_630;
    public Sprite Border_L_630;
    public Sprite Border_P_840;
    public Sprite Border_L_840;





    void OnEnable()
    {
        // The border starts hidden on every enable and shows once an orientation is handled (in
        // landscape only for more than 176 pieces).
        GetComponent<Image>().enabled = false;
        OrientationDetector.OnOrientationChanged += HandleOnOrientationChanged;
    }

    void OnDisable()
    {
        // This must undo the subscription made in OnEnable, so a disabled border no longer
        // receives calls from the event, which is reached through the type name.
        OrientationDetector.OnOrientationChanged -= HandleOnOrientationChanged;
    }

    public void HandleOnOrientationChanged(ScreenOrientation orientation)
    {
        // Both landscape orientations take this branch; any other orientation gets the portrait
        // sprites.
        if (orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight)
        {

            // In landscape, a count of 176 or fewer gets no border at all.
            if (Singleton<DataManagerScript>.Instance.puzzleSelect <= 176)
            {
                GetComponent<Image>().enabled = false;
            }
            else
            {
                GetComponent<Image>().enabled = true;

                // A count above 176 other than 280, 630 or 840, such as 500, shows the image but
                // assigns no sprite, so it keeps whatever sprite it already had.
                if (Singleton<DataManagerScript>.Instance.puzzleSelect == 280)
                {
                    GetComponent<Image>().sprite = Border_L_280;
                }

                else if (Singleton<DataManagerScript>.Instance.puzzleSelect == 630)
                {
                    GetComponent<Image>().sprite = Border_L_630;
                }

                else if (Singleton<DataManagerScript>.Instance.puzzleSelect == 840)
                {
                    GetComponent<Image>().sprite = Border_L_840;
                }
            }
        }
        else
        {
            GetComponent<Image>().enabled = true;

            // In portrait the image is always shown; a count of 176 or fewer, such as 140, gets no
            // sprite from this method.
            if (Singleton<DataManagerScript>.Instance.puzzleSelect > 176)
            {
                if (Singleton<DataManagerScript>.Instance.puzzleSelect == 280)
                {
                    GetComponent<Image>().sprite = Border_P_280;
                }

                else if (Singleton<DataManagerScript>.Instance.puzzleSelect == 630)
                {
                    GetComponent<Image>().sprite = Border_P_630;
                }

                else if (Singleton<DataManagerScript>.Instance.puzzleSelect == 840)
                {
                    GetComponent<Image>().sprite = Border_P_840;
                }
            }
        }
    }




    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// A piceFlip of 1 mirrors X, 2 mirrors Y and 3 mirrors both; any other value restores scale
    /// (1, 1, 1), which also resets Z.
    /// </summary>
    void AllsideFlip()
    {
        if (Singleton<DataManagerScript>.Instance.piceFlip == 1)
            transform.localScale = new Vector3(-1, 1, 1);
        else if (Singleton<DataManagerScript>.Instance.piceFlip == 2)
            transform.localScale = new Vector3(1, -1, 1);
        else if (Singleton<DataManagerScript>.Instance.piceFlip == 3)
            transform.localScale = new Vector3(-1, -1, 1);
        else
            transform.localScale = new Vector3(1, 1, 1);
    }
}
