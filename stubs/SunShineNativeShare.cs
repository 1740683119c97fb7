// Stands in for the SunShine native share plugin (the device share sheet): no share sheet here; each request is kept
// in `requests` (path, type, message, title) so the host can see what would be shared.
using System.Collections.Generic;
using UnityEngine;

public static class SunShineNativeShare
{
    public const string TYPE_IMAGE = "image/*";

    public static readonly List<string[]> requests = new List<string[]>();

    public static void ShareSingleFile(string path, string type, string message, string title)
    {
        Debug.Log("Share " + type + " " + path);
        requests.Add(new[] { path, type, message, title });
    }
}
