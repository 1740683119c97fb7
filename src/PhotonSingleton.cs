using UnityEngine;

/// <summary>
/// Singleton for the Photon-side managers (GameController, NetworkManager), with PUN callbacks.
/// Instance is the T in the scene, or a new object holding T made on first use.
/// </summary>
public class PhotonSingleton<T> : Photon.Pun.MonoBehaviourPunCallbacks where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    GameObject obj = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(obj);
                    instance = obj.AddComponent<T>();
                }
            }
            return instance;
        }
    }
}
