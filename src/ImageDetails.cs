using UnityEngine;

/// <summary>
/// The category an All-puzzles tile stands for.
/// </summary>
public class ImageDetails : MonoBehaviour
{
    public string CategoryName;
    public string CategoryId;
    public string PhotoId;
    public string CategoryType;
}
