using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using SA;
using TMPro;

/// <summary>
/// Declares no members, so attaching it to a GameObject adds no behaviour.
/// </summary>
public class testdropdowninputfield : MonoBehaviour
{
}
