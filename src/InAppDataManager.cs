/*
 * Exposes a fixed group identifier string through a read-only static property of this class.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.Purchasing;

public partial class InAppDataManager : MonoBehaviour
{
    static string _samsungGroupId = "10000100623";

    public static string SamsungGroupId
    {
        get { return _samsungGroupId; }
    }
}
