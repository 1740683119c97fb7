/*
 * Declares an empty MonoBehaviour component with no fields or behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class testdropdowninputfield : MonoBehaviour
{
}
