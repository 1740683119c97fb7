/*
 * Holds one Inspector-assigned Font reference and has no behaviour of its own.
 */
using UnityEngine;

public class ManageFontType: MonoBehaviour
{

    //Font Types
    public Font originalFont;

}
