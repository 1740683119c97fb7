/*
 * Keeps the Photon nickname in step with a name input field and a saved player preference.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

namespace com.lannolin.multiplayertest
{
    [RequireComponent(typeof(InputField))]
    public class PlayerNameInputField : MonoBehaviour
    {
        static string playerNamePrefKey = "PlayerName";

        /// <summary>
        /// Start loads the saved name into the field and the nickname, or sets an empty nickname
        /// when no name is saved.
        /// </summary>
        void Start()
        {
            string defaultName = string.Empty;
            InputField _inputField = this.GetComponent<InputField>();
            if (_inputField != null)
            {
                if (PlayerPrefs.HasKey(playerNamePrefKey))
                {
                    defaultName = PlayerPrefs.GetString(playerNamePrefKey);
                    _inputField.text = defaultName;
                }
            }
            PhotonNetwork.NickName = defaultName;
        }

        public void SetPlayerName(string value)
        {
            // The nickname gets a trailing space, but the saved preference keeps the raw value.
            PhotonNetwork.NickName = value + " "; 
            PlayerPrefs.SetString(playerNamePrefKey, value);
        }
    }
}
