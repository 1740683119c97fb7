using UnityEngine;

/// <summary>
/// The discovery screen. NoInternet is its offline notice; otherScreen is its own content, hidden
/// while the All-puzzles screen is over it.
/// </summary>
public class DiscoveryScreen : MonoBehaviour
{
    public static DiscoveryScreen Instance;
    public GameObject NoInternet;
    public CanvasGroup otherScreen;

    void Awake()
    {
        Instance = this;
    }

    public void SetAlphaOfOtherScreen(float alpha)
    {
        otherScreen.alpha = alpha;
    }
}
