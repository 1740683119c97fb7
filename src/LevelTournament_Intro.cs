/*
 * Builds the tournament intro screen from the level tournament manager's current details, and does
 * nothing when there are none. Start fills the reward row and the level track from one reward
 * list, hides the connector line after the last visible reward, and may queue the loss screen. It
 * then marks the player's progress. In a Level_15 tournament, rewards with a nonzero rewardLevel
 * go onto the track as prefab markers instead of the row. The play and close handlers check the
 * input controller's canInput flag and leave through the stack manager's back action.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using LannoLin.Controllers;

public class LevelTournament_Intro : MonoBehaviour
{
    [SerializeField] Transform rewardsContainer;
    [SerializeField] Transform ProgressContainer;
    [SerializeField] Transform CurrentYou;
    [SerializeField] Text CurrentProgress;
    TournamentTypes CurrentActiveType;

    public List<GameObject> RewardContainer = new List<GameObject>();
    List<RewardDetails> rewards = new List<RewardDetails>();

    void Start()
    {
        if (Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails != null)
        {


            rewards = Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.rewards;
            CurrentActiveType = Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType;
            for (int i = 0; i < rewards.Count; i++)
            {
                // Row slots are matched to rewards by GameObject name against rewardId's string
                // form; a reward with no matching slot is skipped.
                int rewardIndex = RewardContainer.FindIndex(f => f.name == rewards[i].rewardId.ToString());
                if (rewardIndex > -1)
                {
                    if (RewardContainer[rewardIndex].name == "coin")
                    {
                        // In a Level_15 tournament only rewards with rewardLevel 0 show in the
                        // row, because level-tied ones are drawn on the track below; every other
                        // tournament type shows all of them.
                        if (rewards[i].rewardLevel == 0 || CurrentActiveType != TournamentTypes.Level_15)
                        {
                            RewardContainer[rewardIndex].SetActive(true);
                            RewardContainer[rewardIndex].transform.Find("txt-count").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetFormattedTextFromID("txt_coins", new TextFormation("###", rewards[i].rewardValue.ToString()));
                        }
                    }
                    else if (RewardContainer[rewardIndex].name == "ticket")
                    {
                        if (rewards[i].rewardLevel == 0 || CurrentActiveType != TournamentTypes.Level_15)
                        {
                            RewardContainer[rewardIndex].SetActive(true);
                            RewardContainer[rewardIndex].transform.Find("txt-count").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetFormattedTextFromID("txt_tickets", new TextFormation("###", rewards[i].rewardValue.ToString()));
                        }
                    }
                    else if (RewardContainer[rewardIndex].name == "xp")
                    {
                        if (rewards[i].rewardLevel == 0 || CurrentActiveType != TournamentTypes.Level_15)
                        {
                            RewardContainer[rewardIndex].SetActive(true);
                            RewardContainer[rewardIndex].transform.Find("txt-count").GetComponent<Text>().text = "+" + rewards[i].rewardValue.ToString();
                        }
                    }
                    else if (RewardContainer[rewardIndex].name == "morecoins")
                    {
                        if (rewards[i].rewardLevel == 0 || CurrentActiveType != TournamentTypes.Level_15)
                        {
                            RewardContainer[rewardIndex].SetActive(true);
                            // The reward value is split on '@': the part before it is the coin
                            // amount and the part after it is the hour count.
                            string[] hourlyCoins = rewards[i].rewardValue.ToString().Split('@');
                            RewardContainer[rewardIndex].transform.Find("txt-count").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetFormattedTextFromID("txtCoinBonus", new TextFormation("###", hourlyCoins[0].ToString()));
                            RewardContainer[rewardIndex].transform.Find("gift/txt-hr").GetComponent<Text>().text = hourlyCoins[1].ToString() + " hr";
                        }
                    }
                    // Each matched slot is moved to the end, even when it stays hidden, so the row
                    // follows the order of the reward list.
                    RewardContainer[rewardIndex].transform.SetAsLastSibling();
                }
            }
            //Calculate Tournament Levels.
            List<int> levelNumbers = new List<int>();
            // A level listed by more than one reward ends up here, and that level's marker shows
            // "both". For example, rewards at levels 5, 5 and 10 give levelNumbers [5, 10] and
            // currentActiveRewardLevel 5. Only the last repeated level is kept.
            int currentActiveRewardLevel = 0;
            for (int i = 0; i < rewards.Count; i++)
            {
                if (rewards[i].rewardLevel != 0 && CurrentActiveType == TournamentTypes.Level_15)
                {
                    if (levelNumbers.Contains(rewards[i].rewardLevel))
                    {
                        currentActiveRewardLevel = rewards[i].rewardLevel;
                        continue;
                    }
                    levelNumbers.Add(rewards[i].rewardLevel);
                }
            }
            for (int i = 0; i < levelNumbers.Count; i++)
            {
                if (currentActiveRewardLevel == levelNumbers[i])
                {
                    // For a shared level, the first reward found at that level supplies the type,
                    // but the "both" child hides it.
                    SetLevelReward(rewards.Find(r => r.rewardLevel == levelNumbers[i]).rewardId, levelNumbers[i], true);
                    continue;
                }
                SetLevelReward(rewards.Find(r => r.rewardLevel == levelNumbers[i]).rewardId, levelNumbers[i], false);
            }

            // Finds the last active slot in the reward row so its trailing "line" child can be
            // hidden, leaving no connector after the final reward.
            List<GameObject> activeChilds = new List<GameObject>();
            foreach (Transform child in rewardsContainer)
            {
                if (child.gameObject.activeSelf)
                {
                    activeChilds.Add(child.gameObject);
                }
            }

            // With every reward on the track no reward child is active, and there is no line to hide.
            if (activeChilds.Count > 0 && activeChilds[activeChilds.Count - 1] != null)
            {
                GameObject activeChild = activeChilds[activeChilds.Count - 1];
                if (activeChild != null && activeChild.transform.Find("line") != null)
                {
                    activeChild.transform.Find("line").gameObject.SetActive(false);
                }
            }

            // When the manager reports a progress reset, input is blocked for the same half second
            // that passes before the loss-screen check runs.
            bool wasProgressReset = Singleton<LevelTournamentManager>.Instance.ResetProgressTournamentLevels();
            if (wasProgressReset)
            {
                Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(0.5f);
                Invoke("ShowLossScreenWhenAppRemovedWhilePlaying", 0.5f);

            }


            int status = Singleton<LevelTournamentManager>.Instance.GetCurrentProgressStatus();
            // A status of 0 leaves the "you" marker and the track unchanged.
            if (status >= 1)
            {
                CurrentYou.gameObject.SetActive(false);
                if (CurrentActiveType == TournamentTypes.Level_15)
                {
                    // The total shown is 15 for a Level_15 tournament and 7 for any other type.
                    CurrentProgress.text = status + " / 15";
                }
                else
                {
                    CurrentProgress.text = status + " / 7";
                }
                int counter = 1;
                // Enables track images in child order up to the status-th child, which gets the
                // check mark, and then leaves Start. For example, status 3 lights children 1 to 3
                // and marks the third.
                foreach (Transform child in ProgressContainer)
                {
                    child.GetComponent<Image>().enabled = true;
                    if (status == counter)
                    {
                        child.Find("right-mark").gameObject.SetActive(true);
                        return;
                    }
                    counter++;
                }
            }

        }
    }
    void ShowLossScreenWhenAppRemovedWhilePlaying()
    {
        // The loss screen appears only when the player preference flag exists and equals 1.
        if (PlayerPrefs.HasKey("IsPlayerResetProgressAvailable") && PlayerPrefs.GetInt("IsPlayerResetProgressAvailable") == 1)
        {
            StackManager.Instance.SpawnUIScreen("LevelTournament_Loss", false);
        }
    }
    /// <summary>
    /// Instantiates the LevelReward prefab and activates either its "both" child or the child named
    /// after the reward type. It then parents the prefab under the track child "Level-" plus the
    /// level number, 50 units below it, at unit scale.
    /// </summary>
    void SetLevelReward(GameRewardType type, int levelNo, bool showBoth)
    {
        GameObject go = (GameObject)Instantiate(Resources.Load("LevelReward"));
        if (showBoth)
        {
            go.transform.Find("both").gameObject.SetActive(true);
        }
        else
        {
            go.transform.Find(type.ToString()).gameObject.SetActive(true);
        }
        go.transform.SetParent(ProgressContainer.Find("Level-" + levelNo));
        go.transform.name = "LevelReward";
        go.transform.localPosition = new Vector3(0, -50, 0);
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
    }
    public void OnPlayPressed(Transform clickedButton)
    {
        // When input is allowed but there is no internet, input is re-enabled and the
        // Connection-Lost dialog opens with closePreviousScreen set.
        if (InputController.canInput && UserProfile.Instance.isInternetAvailable() == false)
        {
            Singleton<LannoLin.Controllers.InputController>.Instance.EnableInput();
            GameObject connectionDialog = StackManager.Instance.SpawnUIScreen("Connection-Lost", false);
            connectionDialog.GetComponent<ConnectionLost>().closePreviousScreen = true;

        }
        else if (InputController.canInput)
        {
			// Disabling the Button component stops it from responding to more clicks before the
			// screen closes.
			clickedButton.GetComponent<Button>().enabled = false;
			Singleton<UIAudioController>.Instance.OnButtonTap(clickedButton, ButtonTypes.Green_button_type_1, true);
			EpisodeScreen.instance.OnPieceModeButtonPressed(clickedButton);
			OnClose();
        }
    }

	/// <summary>
	/// Only sets the network manager's current mode; it does not connect.
	/// </summary>
	public void ConnetLobby(GameMode gameMode)
	{
		PhotonSingleton<NetworkManager>.Instance.SetCurrentMode(gameMode);
	}

    public void OnClosePressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            // Input stays blocked for half a second while the back action closes this screen.
            Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(0.5f);
            Singleton<UIAudioController>.Instance.OnButtonTap(clickedButton, ButtonTypes.Green_button_type_1, true);
            OnClose();
        }
    }
    void OnClose()
    {
        StackManager.Instance.OnBackButtonPressed(true);
    }
}
