/*
 * Tests of smaller game parts: balloon locale labels, sound replacement from an audio server,
 * loading screens, session reset after a pause, camera permission, image sharing, popup animation
 * and the banner offset. Each test starts from Engine.Reset. Statics, culture and environment it
 * changes are put back in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using LannoLin.Controllers;
using UnityEngine;
using Xunit;

public class MiscTests
{
    [Fact]
    public void BalloonLabelSwitchesLanguageAndWraps()
    {
        Engine.Reset();
        // The static flag is cleared after the reset, so the locale manager starts uninitialised
        // in this test.
        LocaleManager_Balloon.isInitialized = false;
        TextMesh mesh = new GameObject("title").AddComponent<TextMesh>();
        mesh.fontSize = 20;
        mesh.gameObject.AddComponent<LocaleText_Balloon>().SetLocaleTextID("txt_cantplayAgain", 12f);
        // The wrapped text holds a line break and a trailing space.
        Assert.Equal("Can't play \nagain ", mesh.text);

        LocaleManager_Balloon.instance.ChangeLocale(LocaleManager_Balloon.Locales.FR);
        Assert.Equal("Impossible \nde rejouer ", mesh.text);
        // FR shrinks the font from 20 to 18. The same ratio takes 40 to 36 in the next test.
        Assert.Equal(18, mesh.fontSize);
        // The chosen locale is kept in PlayerPrefs, with FR stored as 4.
        Assert.Equal(4, PlayerPrefs.GetInt("LastSelectedLanguage"));
    }

    [Fact]
    public void BalloonLabelKeepsWhatItWasSetWithAcrossSwitchesAndReadsDottedScales()
    {
        Engine.Reset();
        LocaleManager_Balloon.isInitialized = false;
        TextMesh coins = new GameObject("coins").AddComponent<TextMesh>();
        // The "###" placeholder in the entry is replaced by "50".
        coins.gameObject.AddComponent<LocaleText_Balloon>().SetLocaleFormattedTextID("txt_coins", "###", "50");
        TextMesh hello = new GameObject("hello").AddComponent<TextMesh>();
        hello.gameObject.AddComponent<LocaleText_Balloon>().SetLocaleString("Hello");
        LocaleManager_Balloon.instance.ChangeLocale(LocaleManager_Balloon.Locales.FR);
        // Text set with SetLocaleString stays as given across a locale switch, while the formatted
        // ID is re-translated.
        Assert.Equal(("50 pièces", "Hello"), (coins.text, hello.text));
        coins.gameObject.SetActive(false);
        // Re-enabling the label applies the stored ID and arguments again, not the raw entry.
        coins.gameObject.SetActive(true);
        Assert.Equal("50 pièces", coins.text);

        // A device whose decimal separator is a comma reads the table's "1.1" as 1.1.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // de-DE uses a comma as its decimal separator, so a culture-bound parse of "1.1" would
            // not give 1.1.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // The table is replaced in place with one entry carrying a scale factor, and the next
            // label reads it.
            LocaleManager_Balloon.instance.xDocLocale = XDocument.Parse("<resources><string name=\"txt_big\" ScaleFactor=\"1.1\">Big</string></resources>");
            TextMesh big = new GameObject("big").AddComponent<TextMesh>();
            big.fontSize = 40;
            big.gameObject.AddComponent<LocaleText_Balloon>().SetLocaleTextID("txt_big");
            // FR scales 40 to 36, and 36 * 1.1 rounds to 40 (read as 11 it would be 396).
            Assert.Equal(40, big.fontSize);
        }
        finally
        {
            // The culture is restored even if an assert fails.
            CultureInfo.CurrentCulture = culture;
        }
    }

    // Needs the audio folder of stubs/services.sh and UNITY_HOST_MAP.
    [Fact]
    public void ReplaceSoundsFromTheAudioFolderAndReloadThemFromTheCache()
    {
        Engine.Reset();
        InputController.canInput = true;
        ReplaceSounds panel = new GameObject("ReplaceSounds").AddComponent<ReplaceSounds>();
        panel.StartReplace();
        // The button is disabled as soon as a replace starts and comes back only when the replace
        // finishes, either way.
        Assert.False(panel.replaceButton.interactable);
        Engine.RunUntilIdle();
        Assert.Equal("Replaced sounds are : \npuzzle_piece_Drag-->drag_test", panel.replaceText.text);
        Assert.True(panel.replaceButton.interactable);
        // The downloaded wav is cached under persistentDataPath/Sounds. The debug reload later
        // reads it from there.
        Assert.True(File.Exists(Application.persistentDataPath + "/Sounds/drag_test.wav"));
        // After a disable/enable of the manager a second replace asks the same folder.
        GameObject managerObject = Singleton<AudioReplaceManager>.Instance.gameObject;
        // The manager is disabled and enabled before the second replace.
        managerObject.SetActive(false); managerObject.SetActive(true);
        panel.StartReplace();
        Engine.RunUntilIdle();
        Assert.Equal("Replaced sounds are : \npuzzle_piece_Drag-->drag_test", panel.replaceText.text);

        // Next start: a release build (Debug.isDebugBuild false) does not reload the cache on enable.
        Engine.Reset();
        AudioReplaceManager manager = Singleton<AudioReplaceManager>.Instance;
        Engine.RunUntilIdle();
        Assert.Empty(manager.dict_downloadedFiles);
        // What a debug build's OnEnable starts: the saved list and wav, read from disk.
        manager.StartCoroutine("CheckForOldData");
        Engine.RunUntilIdle();
        Assert.Equal("drag_test", manager.dict_downloadedFiles["puzzle_piece_Drag"].name);
    }

    [Fact]
    public void ReplaceSoundsWithTheAudioFolderUnreachableGivesTheButtonBack()
    {
        Engine.Reset();
        InputController.canInput = true;
        string map = Environment.GetEnvironmentVariable("UNITY_HOST_MAP");
        try
        {
            // Nothing listens on port 1.
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP", "audio-server.example=127.0.0.1:1");
            ReplaceSounds panel = new GameObject("ReplaceSounds").AddComponent<ReplaceSounds>();
            panel.StartReplace();
            Engine.RunUntilIdle();
            // The failed listing is reported and the button comes back.
            Assert.StartsWith("Audio file not found ... \n", panel.replaceText.text);
            // The message ends with the folder URL that was asked for.
            Assert.EndsWith(" error http://audio-server.example/APKs/TestSounds_Unity/JigsawPuzzle/", panel.replaceText.text);
            Assert.True(panel.replaceButton.interactable);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP", map);
        }
    }

    [Fact]
    public void LoadingScreensHideWhenTheirTimeIsUp()
    {
        Engine.Reset();
        new GameObject("NotificationController").AddComponent<NotificationController>();
        GameUIController ui = new GameObject("GameUIController").AddComponent<GameUIController>();
        ui.ShowLoadingScreen();
        // An untimed show followed by a 1 s timed show: the timed hide still applies.
        ui.ShowLoadingScreen(1f);
        ui.showLoadingHintScreen(2f);
        Engine.RunSeconds(0.7f);
        // The screen is still up at 0.7 s and down at 0.8 s.
        Assert.True(ui.loadingScreen.activeSelf);
        Engine.RunSeconds(0.1f);
        Assert.False(ui.loadingScreen.activeSelf);
        // The hint screen has its own timer, so it stays up after the loading screen hides.
        Assert.True(ui.loadingHintScreen.activeSelf);
        Engine.RunSeconds(1f);
        Assert.False(ui.loadingHintScreen.activeSelf);
        // The timed call alone shows it too.
        ui.ShowLoadingScreen(1f);
        Assert.True(ui.loadingScreen.activeSelf);
        Engine.RunSeconds(0.8f);
        Assert.False(ui.loadingScreen.activeSelf);
    }

    [Fact]
    public void SessionResetsOnlyAfterALongPause()
    {
        Engine.Reset();
        GameUIController ui = new GameObject("GameUIController").AddComponent<GameUIController>();
        ui.SessionReset_spotad = false;
        // A pause and resume straight away writes no stamp.
        Engine.SendApplicationPause(true);
        Engine.SendApplicationPause(false);
        Assert.False(PlayerPrefs.HasKey("LastSessionTimeStamp_spotad"));

        Engine.RunSeconds(11f);
        Engine.SendApplicationPause(true);
        Engine.SendApplicationPause(false);
        ui.CheckForSession();
        // 11 s in, pause and resume write the stamp, but the check does not reset the session.
        Assert.False(ui.SessionReset_spotad);
        // Engine frames do not move the wall clock: the stamp is set back by a 121 s pause.
        long stamp = long.Parse(PlayerPrefs.GetString("LastSessionTimeStamp_spotad")) - 121;
        // The stamp is a count of seconds: moving it 121 back stands for a 121 s pause.
        PlayerPrefs.SetString("LastSessionTimeStamp_spotad", stamp.ToString());
        ui.CheckForSession();
        Assert.True(ui.SessionReset_spotad);
    }

    [Fact]
    public void CameraShotShowsOnceThePermissionIsGranted()
    {
        Engine.Reset();
        CameraCaptureDemo demo = new GameObject("CameraCaptureDemo").AddComponent<CameraCaptureDemo>();
        try
        {
            NativeCamera.answer = NativeCamera.Permission.Denied;
            demo.OnCaptureImageButtonPressed();
            Engine.RunSeconds(2f);
            // With permission denied, no sprite is set even after 2 s.
            Assert.Null(demo.imgBG.sprite);

            NativeCamera.answer = NativeCamera.Permission.ShouldAsk;
            demo.OnCaptureImageButtonPressed();
            // The answer becomes Granted while the request is pending, and the shot appears within
            // 1.1 s.
            NativeCamera.answer = NativeCamera.Permission.Granted;
            Engine.RunSeconds(1.1f);
            Assert.Equal(1, demo.imgBG.sprite.texture.width);
        }
        finally
        {
            // ShouldAsk is put back as the default answer for later tests.
            NativeCamera.answer = NativeCamera.Permission.ShouldAsk;
        }
    }

    [Fact]
    public void ShareTheCapturedImage()
    {
        Engine.Reset();
        // Granted is set only for the capture call and is put back right after.
        NativeCamera.answer = NativeCamera.Permission.Granted;
        new GameObject("CameraCaptureDemo").AddComponent<CameraCaptureDemo>().OnCaptureImageButtonPressed();
        NativeCamera.answer = NativeCamera.Permission.ShouldAsk;
        Engine.Run(2);
        // The name the capture is saved under (the saving code is not in src).
        PlayerPrefs.SetString("CapturedImg_Name", "NativeCamera");
        // The static request list is cleared, so Single sees only this share.
        SunShineNativeShare.requests.Clear();
        new GameObject("Share").AddComponent<NativeShareImg>().Share();
        Engine.RunSeconds(0.6f);
        string[] shared = Assert.Single(SunShineNativeShare.requests);
        Assert.Equal(SunShineNativeShare.TYPE_IMAGE, shared[1]);
        // Each request holds the file path first and the type second, and the path names a file
        // that exists.
        Assert.True(File.Exists(shared[0]));
    }

    [Fact]
    public void PopupEntersAfterItsDelayAndExits()
    {
        Engine.Reset();
        GameObject go = new GameObject("Popup");
        Animator animator = go.AddComponent<Animator>();
        go.transform.localScale = Vector3.one;
        PopUp_image_animation popup = go.AddComponent<PopUp_image_animation>();
        // The popup sets its scale to (0,0,1) as soon as it is added, overriding the one set
        // before.
        Assert.Equal(new Vector3(0, 0, 1), go.transform.localScale);
        Engine.RunSeconds(0.4f);
        Assert.False(animator.GetBool("Enter"));
        Engine.RunSeconds(0.2f);
        // Enter is set between 0.4 s and 0.6 s.
        Assert.True(animator.GetBool("Enter"));
        popup.StateExit();
        Assert.True(animator.GetBool("Exit"));

        // Opened while the game is paused (time scale 0): it still enters after its delay.
        Time.timeScale = 0f;
        GameObject paused = new GameObject("PausedPopup");
        Animator pausedAnimator = paused.AddComponent<Animator>();
        paused.AddComponent<PopUp_image_animation>();
        // At time scale 0, Enter is still false after 12 steps and set after 18, so the delay
        // still runs out.
        Engine.Run(12);
        Assert.False(pausedAnimator.GetBool("Enter"));
        Engine.Run(6);
        Assert.True(pausedAnimator.GetBool("Enter"));
    }

    [Fact]
    public void BannerMovesThePanelUpInPortraitAndBack()
    {
        Engine.Reset();
        Screen.width = 1920;
        // The test starts in landscape, and finally leaves the screen in portrait.
        Screen.height = 1080;
        try
        {
            PlayerPrefs.SetInt("ChestBoxHelp_mainmenu", 2);
            Singleton<DataManagerScript>.Instance.thisGameMode = GameMode.PieceBase;
            Singleton<DataManagerScript>.Instance.puzzleSelect = 35;
            Singleton<OrientationDetector>.Instance.enabled = true;
            // No ad loads here: the test says a banner was shown.
            Singleton<AdMobController_Banner>.Instance.isShowBannerCalled = true;
            RectTransform panel = new GameObject("Panel", typeof(RectTransform)).GetComponent<RectTransform>();
            panel.gameObject.AddComponent<AdBanner_Multiplayer>();
            // One landscape frame runs before the turn.
            Engine.Frame();
            // Turned to portrait before the panel's first check (0.5 s): it moves up once.
            Screen.width = 1080;
            Screen.height = 1920;
            Engine.RunSeconds(1f);
            // The panel moves up by 100 once, not once per check.
            Assert.Equal(100f, panel.anchoredPosition.y);

            Screen.width = 1920;
            Screen.height = 1080;
            Engine.Frame();
            // A single frame back in landscape returns the panel to 0.
            Assert.Equal(0f, panel.anchoredPosition.y);
        }
        finally
        {
            Screen.width = 1080;
            Screen.height = 1920;
        }
    }
}
