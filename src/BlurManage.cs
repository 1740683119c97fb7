/*
 * Each frame, sets this RectTransform's width from the container's horizontal position, clamped
 * between 38 and 432, with the height fixed at 304.
 */
using UnityEngine;

public class BlurManage : MonoBehaviour
{
    [SerializeField]
    private bool selection;
    [SerializeField]
    private RectTransform container;
    private RectTransform thisTrans;
    private int height;
    private int width;
    void Start()
    {
        thisTrans = this.GetComponent<RectTransform>();

        height = 304;
        width = 432;
    }

    void Update()
    {
        float x = container.anchoredPosition.x;
        float target = 0;
        // With selection on, the width is 500 plus x; otherwise it is 38 plus the distance of x
        // from zero. For x = -200 that gives 300 or 238, and x = -500 without selection gives 538,
        // which is clamped to 432.
        if (selection)
        {
            target = 500f + x;
        }
        else
        {
            target = Mathf.Abs(x) + 38f;
        }

        if (target > width)
        {
            target = width;
        }
        if (target < 38)
        {
            target = 38;
        }
        thisTrans.sizeDelta = new Vector2(target, height);
    }
}
