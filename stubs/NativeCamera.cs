// Stands in for the NativeCamera plugin (the device camera and its permission): no camera here. TakePicture "takes" a
// picture by writing a small blank JPEG and calls back with its path next frame; the permission answer is only what the
// host or a test sets in `answer` (no user answers a dialog here).
using System;
using System.IO;
using UnityEngine;

public static class NativeCamera
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public static Permission answer = Permission.ShouldAsk;

    static readonly byte[] BlankJpeg = Convert.FromBase64String("/9j/2wBDAAEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQH/wAALCAABAAEBAREA/8QAFAABAAAAAAAAAAAAAAAAAAAAAP/EABQQAQAAAAAAAAAAAAAAAAAAAAD/2gAIAQEAAD8AP//Z");

    public static Permission CheckPermission() => answer;
    public static Permission RequestPermission() => answer;
    public static bool CanOpenSettings() => false;
    public static void OpenSettings() { }

    public static Permission TakePicture(Action<string> callback, int maxSize = -1)
    {
        string path = null;
        if (answer == Permission.Granted)
        {
            path = Path.Combine(Application.persistentDataPath, "NativeCamera.jpg");
            File.WriteAllBytes(path, BlankJpeg);
        }
        Engine.Post(() => callback(path));
        return answer;
    }

    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
    {
        var texture = new Texture2D(2, 2);
        return File.Exists(imagePath) && texture.LoadImage(File.ReadAllBytes(imagePath)) ? texture : null;
    }
}
