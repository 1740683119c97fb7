/*
 * Covers localized labels, the UI screen stack and the gameplay toggles. The locale tests attach
 * locale components to Text and TextMesh objects and let one frame apply the English text. They
 * then switch language through LocaleManager or LocaleManager_Balloon and read the labels straight
 * after the call. The stack test watches StackManager.OnScreenStatusUpdatedEvent while spawning
 * and popping screens. Every test begins with Engine.Reset, and handlers added to static events
 * are removed in finally so they cannot reach later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SharedTests
{
    static Text Label(string name, string text)
    {
        Text label = new GameObject(name).AddComponent<Text>();
        label.text = text;
        return label;
    }

    [Fact]
    public void LocalizedLabelsFollowTheLanguageSwitch()
    {
        Engine.Reset();
        new GameObject("LocaleManager").AddComponent<LocaleManager>();
        Text title = Label("title", "");
        title.gameObject.AddComponent<LocaleText_uGUI>();
        title.setTextWithID("txt_congratulations");
        // The authored English text names the id; the key and value come from the caller.
        Text again = Label("again", "Let's play again!");
        again.gameObject.AddComponent<Locale_FormattedText>();
        Text coins = Label("coins", "");
        coins.gameObject.AddComponent<Locale_FormattedText>();
        // The value "50" is placed into the translated "txt_coins" text, which gives "50 Coins" in
        // English.
        coins.setTextWithkey("txt_coins", "50");
        Engine.Frame();
        Assert.Equal("Congratulations!", title.text);
        Assert.Equal("txt_congratulations", title.GetTextID());
        Assert.Equal("50 Coins", coins.text);

        // No frame is run after the switch: labels already on screen are expected to change during
        // ChangeLocale itself.
        Singleton<LocaleManager>.Instance.ChangeLocale("fr");
        Assert.Equal("Félicitations !", title.text);
        Assert.Equal("Rejouons !", again.text);
        Assert.Equal("50 pièces", coins.text);
        Assert.Equal("fr", Singleton<LocaleManager>.Instance.GetCurrentLocale().languageLocale);

        // The choice is kept for the next start (not the first launch, which takes the device language).
        Engine.Reset();
        // launchCount 1 marks a later launch, and the saved language is stored as the int of a
        // LocaleManager_Balloon.Locales value.
        PlayerPrefs.SetInt("launchCount", 1);
        PlayerPrefs.SetInt("LastSelectedLanguage", (int)LocaleManager_Balloon.Locales.FR);
        // The French text for txt_cantplayAgain shows that the saved FR choice was applied.
        Assert.Equal("Impossible de rejouer", Singleton<LocaleManager>.Instance.GetTextFromID("txt_cantplayAgain"));
    }

    // The menu's two labels as the start makes them: one follows LocaleManager, the balloon LocaleManager_Balloon.
    [Fact]
    public void EitherManagersSwitchReachesBothLabelsInEveryListedLanguage()
    {
        Engine.Reset();
        Text coins = Label("CoinsLabel", "");
        Locale_FormattedText formatted = coins.gameObject.AddComponent<Locale_FormattedText>();
        formatted.txtID = "txt_coins";
        // The same id and value as in the first test, set through fields instead of
        // setTextWithkey.
        formatted.key = "###";
        formatted.value = "50";
        GameObject balloon = new GameObject("PlayBalloon", typeof(TextMesh));
        // While the object is inactive, Unity holds back the new component's Awake and OnEnable
        // until SetActive(true) below, by which time TxtID is set.
        balloon.SetActive(false);
        balloon.AddComponent<LocaleText_Balloon>().TxtID = "txt_play";
        balloon.SetActive(true);
        TextMesh play = balloon.GetComponent<TextMesh>();
        Engine.Frame();
        Assert.Equal(("50 Coins", "Play"), (coins.text, play.text));

        Singleton<LocaleManager>.Instance.ChangeLocale("fr");
        Assert.Equal(("50 pièces", "Jouer"), (coins.text, play.text));
        LocaleManager_Balloon.instance.ChangeLocale(LocaleManager_Balloon.Locales.DE);
        Assert.Equal(("50 Münzen", "Spielen"), (coins.text, play.text));
        // Switching through the balloon manager to DE also moves LocaleManager to "de", so the two
        // managers stay in step.
        Assert.Equal("de", Singleton<LocaleManager>.Instance.GetCurrentLocale().languageLocale);

        // The next-language button goes round every listed language, each with its own table, back to EN.
        LocaleManager_Balloon.instance.ChangeLocale(LocaleManager_Balloon.Locales.EN);
        // The loop makes as many steps as there are locales, starting from EN. With locales EN,
        // FR, DE and so on, it visits FR, DE and the rest, and its last step wraps to EN, which
        // the expected list all.Skip(1).Append(EN) encodes.
        LocaleManager_Balloon.Locales[] all = Enum.GetValues<LocaleManager_Balloon.Locales>();
        List<LocaleManager_Balloon.Locales> visited = new List<LocaleManager_Balloon.Locales>();
        for (int i = 1; i <= all.Length; i++)
        {
            LocaleManager_Balloon.instance.ChangeToNextLocale();
            visited.Add(LocaleManager_Balloon.instance.currentLocale);
            // The last step is back at English, so the changed-text check is skipped for it; on
            // failure the message names the locale and both texts.
            if (i < all.Length)
                Assert.True(coins.text.StartsWith("50") && coins.text != "50 Coins" && play.text != "" && play.text != "Play", visited[^1] + ": " + coins.text + ", " + play.text);
        }
        Assert.Equal(all.Skip(1).Append(LocaleManager_Balloon.Locales.EN), visited);
        Assert.Equal(("50 Coins", "Play"), (coins.text, play.text));
    }

    [Fact]
    public void OpenScreenByNameAndGoBack()
    {
        Engine.Reset();
        StackManager stack = new GameObject("UIManager").AddComponent<StackManager>();
        List<string> seen = new List<string>();
        // Records each status event as + for a spawn and - for a removal, followed by the screen
        // name.
        Action<bool, string> onStatus = (spawned, name) => seen.Add((spawned ? "+" : "-") + name);
        StackManager.OnScreenStatusUpdatedEvent += onStatus;
        try
        {
            GameObject home = stack.SpawnUIScreen("LevelUpScreen", false);
            // Hidden by hand so that the back press below has to show it again.
            home.SetActive(false);
            GameObject shop = stack.SpawnUIScreen("LevelTournament_Loss", false, true);
            Assert.Same(shop, StackManager.Instance.PeekScreen());
            Assert.Equal("LevelTournament_Loss", shop.name);
            Assert.Same(stack.UICanvas.transform, shop.transform.parent);

            stack.OnBackButtonPressed(true);
            // Unity destroys objects at the end of the frame, and a destroyed object compares
            // equal to null, hence the frame before checking shop.
            Engine.Frame();
            Assert.True(shop == null);
            Assert.Same(home, stack.PeekScreen());
            Assert.True(home.activeSelf);
            // Showing home again raises no status event; the list holds just the two spawns and
            // the one removal.
            Assert.Equal(new[] { "+LevelUpScreen", "+LevelTournament_Loss", "-LevelTournament_Loss" }, seen);
        }
        finally
        {
            StackManager.OnScreenStatusUpdatedEvent -= onStatus;
        }
    }

    [Fact]
    public void ToggleGameplayBackgroundAndEdges()
    {
        Engine.Reset();
        // The starting values are read first so the test holds for whatever state earlier code
        // left, and the last toggle puts the background flag back.
        bool background = GameplaySettingManager.isBackgroundEnabled, edges = GameplaySettingManager.isEdgesEnabled;
        List<bool> seen = new List<bool>();
        Action<bool> onBackground = seen.Add;
        GameplaySettingManager.OnBackgroundStatusChangedEvent += onBackground;
        try
        {
            GameplaySettingManager.ToggleBackgroundStatus();
            GameplaySettingManager.ToggleEdgesStatus();
            Assert.Equal(!background, GameplaySettingManager.isBackgroundEnabled);
            Assert.Equal(!edges, GameplaySettingManager.isEdgesEnabled);
            // One event, carrying the new background value; the edges toggle raises nothing on
            // this event.
            Assert.Equal(new[] { !background }, seen);
            // Stored inverted, as the code writes it: enabled = 0.
            Assert.Equal(background ? 1 : 0, PlayerPrefs.GetInt("isBackgroundEnabled"));
            Assert.Equal(edges ? 1 : 0, PlayerPrefs.GetInt("isEdgesEnabled"));
            GameplaySettingManager.ToggleBackgroundStatus();
            Assert.Equal(background, GameplaySettingManager.isBackgroundEnabled);
        }
        finally
        {
            GameplaySettingManager.OnBackgroundStatusChangedEvent -= onBackground;
        }
    }
}
