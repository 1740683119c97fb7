using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shared game state: the chosen puzzle (piece count, mode, flip, layout file) and scene objects
/// the screens use.
/// </summary>
public class DataManagerScript : Singleton<DataManagerScript>
{
    public int puzzleSelect;
    public int puzzleMode;
    // 0..3: how the pieces are flipped.
    public int piceFlip;
    public GameMode thisGameMode;
    public string LoadFileName = string.Empty;
    public GameObject LoadingScreen;
    public Transform backGround;
    public Transform canvasTrans;
    public EventSystem UIEventSystem;
    public Sprite defaultPhoto;
    public string CountryCode = string.Empty;
    // Portrait width of the screen in units of a 1920-high canvas (1080 on 16:9).
    public float canvasWidthHeight;
    public int userSide;
    public List<Sprite> multiPlayerImages = new List<Sprite>();
    public int numberOfImagesNeedToDownload;

    void Awake()
    {
        canvasWidthHeight = 1920f * ScreenManager.GetScreenWidth(true) / ScreenManager.GetScreenHeight(true);
    }

    // The login sync has finished: the loading screen goes and touch comes back.
    public void DisableUserLoginSync(bool logIn)
    {
        LoadingScreen.SetActive(false);
        UIEventSystem.enabled = true;
    }
}
