using UnityEngine;

/// <summary>
/// The entry scale of a screen's content; removed where another scaler takes over.
/// </summary>
public class ScaleGameObjectAnim : MonoBehaviour
{
}
