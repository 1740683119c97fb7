/*
 * Holds two process-wide on/off flags, one for edges and one for the background, behind read-only
 * properties. The Set methods update a flag, write it to PlayerPrefs and raise the matching event.
 * The Toggle methods flip the current value through those setters.
 */
using UnityEngine;

namespace LannoLin.Controllers
{
    /// <summary>
    /// This will manges game setting if game edges and game background are enabled or not.
    /// </summary>
    public static class GameplaySettingManager
    {
        /// <summary>
        /// Both flags start false (BackgroundStatus by default), and nothing in this class reads
        /// the stored PlayerPrefs values back.
        /// </summary>
        private static bool EdgesStatus = false;
        private static bool BackgroundStatus;

        public static bool isEdgesEnabled {
            get {
                return EdgesStatus;
            }
        }

        public static bool isBackgroundEnabled {
            get {
                return BackgroundStatus;
            }
        }

        public static void ToggleEdgesStatus ()
        {
            // Goes through SetEdgesStatus, so the save and the event happen on toggle as well.
            if (isEdgesEnabled) {
                SetEdgesStatus (false);
            } else {
                SetEdgesStatus (true);
            }
        }

        public static void ToggleBackgroundStatus ()
        {
            if (isBackgroundEnabled) {

                SetBackgroundStatus (false);
            } else {
                SetBackgroundStatus (true);
            }
        }

        public static void SetEdgesStatus (bool Status)
        {
            EdgesStatus = Status;
            // The stored value is inverted: enabled writes 0 and disabled writes 1, so readers of
            // this key must treat 0 as enabled.
            PlayerPrefs.SetInt ("isEdgesEnabled", Status ? 0 : 1);
            // The event fires after the field and prefs are written, so handlers reading
            // isEdgesEnabled see the new value.
            if (OnEdgesStatusChangedEvent != null)
                OnEdgesStatusChangedEvent (isEdgesEnabled);
        }

        public static void SetBackgroundStatus (bool Status)
        {
            BackgroundStatus = Status;
            // Same inverted encoding as the edges key: 0 means enabled.
            PlayerPrefs.SetInt ("isBackgroundEnabled",Status ? 0 : 1);
            if (OnBackgroundStatusChangedEvent != null)
                OnBackgroundStatusChangedEvent (isBackgroundEnabled);
        }

        public static event System.Action<bool> OnEdgesStatusChangedEvent;

        public static event System.Action<bool> OnBackgroundStatusChangedEvent;
    }
}
