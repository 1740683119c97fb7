/*
 * Central scene UI controller. It holds the UI camera, canvas and overlay objects. It shows
 * loading screens that hide themselves through Invoke timers, and it records when the app goes to
 * the background so CheckForSession can measure time away. It also classifies the device as phone
 * or larger by physical diagonal, and sends the Android activity to the background on quit.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace LannoLin.Controllers
{
    public class GameUIController : Singleton<GameUIController>
    {
        public Camera UICamera;
        public Canvas UICanvas;
        public GameObject loadingScreen;
        public GameObject loadingHintScreen;
        [HideInInspector]
        public bool isSidePanelOpen;

        public GameObject particleSpawnerObject;

        [HideInInspector]
        public bool isGetLocalnotificationReward;
        private int getLocalnotificationDay;

        //Screen Variables
        private bool isScreenDetected;
        private bool _isPhone;
        /// <summary>
        /// Computed lazily on first read through GetScreen, which caches the result. Assigning a
        /// value marks the screen as detected, so GetScreen is never run after that.
        /// </summary>
        public bool isPhone
        {
            get
            {
                if (isScreenDetected)
                {
                    return _isPhone;
                }

                return GetScreen();
            }
            set { _isPhone = value; isScreenDetected = true; }
        }
        
        //Screen Variables End

        public RectTransform BoostBG;

        public int lastUnlockedLevel = 1;
        public int sessionTimeOut_spotad = 120;
        bool pauseCalled;
        public bool SessionReset_spotad = true;
        void Awake()
        {
            Application.targetFrameRate = 60;
        }

        void OnEnable()
        {
            if (NotificationController.Instance != null)
            {
            }

            // Invoke calls methods by name string, so renaming ResetNotification or any other
            // invoked method breaks the call without a compile error.
            Invoke("ResetNotification", 1);
        }

        void Start()
        {
        }

        public void PlayButtonTapSound()
        {


        }

        public void ActivateParticleSpawner()
        {
            particleSpawnerObject.SetActive(true);
        }

        public void showLoadingHintScreen(float loadTime, bool FadeinLoading = false)
        {
            loadingHintScreen.SetActive(true);
            if (loadTime > 0)
            {
                // Cancelling first restarts the timer on repeated calls, so an earlier, shorter
                // timer cannot hide the screen early. A loadTime of 2 hides it at 1.75 s, and a
                // loadTime of 0 or less leaves it up until HideLoadingHintScreen is called.
                CancelInvoke("HideLoadingHintScreen");
                Invoke("HideLoadingHintScreen", loadTime - 0.25f);
            }
        }

        public void HideLoadingHintScreen()
        {
            loadingHintScreen.SetActive(false);
        }

        /// <summary>
        /// Has no timer, so the screen stays up until HideLoadingScreen is called.
        /// </summary>
        public void ShowLoadingScreen()
        {
            loadingScreen.SetActive(true);
        }
        public void ShowLoadingScreen(float loadTime, bool FadeinLoading = false)
        {
            loadingScreen.SetActive(true);
            if (loadTime > 0)
            {
                CancelInvoke("HideLoadingScreen");
                Invoke("HideLoadingScreen", loadTime - 0.25f);
            }
        }

        public void HideLoadingScreen()
        {
            loadingScreen.SetActive(false);
        }

        public void QuitGame(float delay)
        {
            Invoke("QuitThisGame", delay);
        }

        private void QuitThisGame()
        {
            // Goes through the Android Java bridge to call Activity.moveTaskToBack(true), which
            // puts the app in the background rather than ending the process.
            AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call<bool>("moveTaskToBack", true);
        }

        public int GetCurrentTimeStamp()
        {
            // Returns whole seconds since the Unix epoch in UTC, truncated to int.
            return (int)(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;
        }

        private void SetNotification()
        {
            if (PlayerPrefs.GetInt("notificationsEnabled", 1) == 1)
            {
            }
        }

        void OnApplicationPause(bool pause)
        {

            // Pause events in the first 10 seconds of real time are ignored. If a pause falls in
            // that window, the matching resume is ignored as well, because pauseCalled was never
            // set.
            if (Time.realtimeSinceStartup > 10)
            {
                if (!pause)
                {
                    // pauseCalled makes each background trip run OnWentBackground once and
                    // OnComingFromBackgroud once, in that order.
                    if (pauseCalled)
                    {
                        OnComingFromBackgroud();
                        pauseCalled = false;
                    }
                }
                else if (!pauseCalled)
                {
                    OnWentBackground();
                    pauseCalled = true;
                }
            }
        }

        /// <summary>
        /// set the notification here
        /// </summary>
        private void OnWentBackground()
        {
            SetNotification();

            // Stored as a string because CheckForSession reads it back with PlayerPrefs.GetString
            // and parses it.
            PlayerPrefs.SetString("LastSessionTimeStamp_spotad", GetCurrentTimeStamp().ToString());
        }

        private void OnComingFromBackgroud()
        {
            
        }
        private void ResetNotification()
        {
            if (NotificationController.Instance != null)
            {
                // just reset the notification
                NotificationController.Instance.CancelAllNotification();
                GetRewardDataNotificationDetails();
            }
           
        }
        private void GetRewardDataNotificationDetails()
        {
        }

        public void CheckLocalNotificationReward()
        {
        }
        public void CheckForSession()
        {
            long lastSession = 0;
            // A missing key falls back to "0", and a failed parse also leaves 0. Either way
            // timeDiff becomes the whole current timestamp, which exceeds the timeout and forces a
            // reset.
            long.TryParse(PlayerPrefs.GetString("LastSessionTimeStamp_spotad", "0"), out lastSession);
            long currentTimeStamp = GetCurrentTimeStamp();

            long timeDiff = currentTimeStamp - lastSession;

            // For example, last 1000 and now 1150 give 150, which exceeds 120, so the reset flag
            // is set. This method only sets the flag and never clears it.
            if (timeDiff > sessionTimeOut_spotad)
            {
                SessionReset_spotad = true;
            }
        }

        private bool GetScreen()
        {
            // Pixels divided by dpi give inches. If Screen.dpi reports 0, the result is infinite
            // or NaN, the comparison below is false, and the device counts as not a phone.
            float height = ScreenManager.GetScreenHeight(true)/Screen.dpi;
            float width = ScreenManager.GetScreenWidth(true) / Screen.dpi;

            float diagonalInches = Mathf.Sqrt(height * height + width * width);

            // For example, 1080 by 1920 at 440 dpi gives about 2.45 by 4.36 inches, a diagonal
            // near 5.0, so it counts as a phone.
            if (diagonalInches < 6.5f)
            {
                _isPhone = true;
            }
            else
            {
                _isPhone = false;
            }
            isScreenDetected = true;
            return _isPhone;
        }



        void DisableBlackBG()
        {
            BoostBG.gameObject.SetActive(false);
        }
        public void DisableBlackScreenForboostScreen()
        {
            // Hides BoostBG 0.3 s after the call, through DisableBlackBG.
            Invoke("DisableBlackBG",0.3f);
        }

    }
}
