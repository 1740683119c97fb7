using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LannoLin.Controllers
{
    /// <summary>
    /// The open screens, last one on top. Screens are made from Resources prefabs under UICanvas
    /// and named like the prefab.
    /// </summary>
    public class StackManager : MonoBehaviour
    {
        public static StackManager Instance;
        // isSpawned, screen name: raised when a screen is spawned (true) or popped (false).
        public static event Action<bool, string> OnScreenStatusUpdatedEvent;

        public Canvas UICanvas;
        private List<GameObject> screens = new List<GameObject>();

        void Awake()
        {
            Instance = this;
        }

        public GameObject SpawnUIScreen(string name, bool clearStack, bool addToTop = true)
        {
            return SpawnUIScreen(name, clearStack, 0f, addToTop);
        }

        // delay: the screen is made now and shown after delay seconds.
        public GameObject SpawnUIScreen(string name, bool clearStack, float delay, bool addToTop)
        {
            if (clearStack)
            {
                while (screens.Count > 0)
                {
                    Destroy(PopScreeen());
                }
            }
            GameObject screen = Instantiate(Resources.Load<GameObject>(name));
            screen.name = name;
            screen.transform.SetParent(UICanvas.transform, false);
            if (addToTop)
                screens.Add(screen);
            else
                screens.Insert(0, screen);
            if (delay > 0f)
            {
                screen.SetActive(false);
                StartCoroutine(ShowAfterDelay(screen, delay));
            }
            if (OnScreenStatusUpdatedEvent != null)
                OnScreenStatusUpdatedEvent(true, name);
            return screen;
        }

        IEnumerator ShowAfterDelay(GameObject screen, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (screen != null)
                screen.SetActive(true);
        }

        public void PushScreen(GameObject screen)
        {
            screens.Add(screen);
        }

        public GameObject PeekScreen()
        {
            return screens.Count > 0 ? screens[screens.Count - 1] : null;
        }

        public GameObject PopScreeen()
        {
            GameObject screen = PeekScreen();
            if (screen != null)
            {
                screens.RemoveAt(screens.Count - 1);
                if (OnScreenStatusUpdatedEvent != null)
                    OnScreenStatusUpdatedEvent(false, screen.name);
            }
            return screen;
        }

        // Closes the top screen (destroyed, or only hidden when destroyScreen is false) and shows
        // the one under it again.
        public void OnBackButtonPressed(bool destroyScreen)
        {
            GameObject screen = PopScreeen();
            if (screen == null)
                return;
            if (destroyScreen)
                Destroy(screen);
            else
                screen.SetActive(false);
            if (PeekScreen() != null)
                PeekScreen().SetActive(true);
        }
    }
}
