using UnityEngine;

/// <summary>
/// Loading spinner: turns inRotate full turns a second about Z (-1 = clockwise, 0 = still).
/// </summary>
public class rotaion_Z_axis : MonoBehaviour
{
    public float inRotate = -1f;

    void Update()
    {
        transform.localEulerAngles += new Vector3(0f, 0f, inRotate * 360f * Time.deltaTime);
    }
}
