using UnityEngine;

/// <summary>
/// Marks a screen's content that is scaled on both sides on extra-tall screens; the screen that
/// enables it sets the scale.
/// </summary>
public class iPhonex_ScaleTwoSide : MonoBehaviour
{
}
