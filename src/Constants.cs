using UnityEngine;

public static class Constants
{
    // Cloud profile sync with AWS.
    public static bool AWSSync = true;
    // The match opponent is the AI player, not a Photon player.
    public static bool isAIPlayer = false;

    // Shadow effect distances: a lifted piece and a piece at rest.
    public static Vector2 ShadowValue = new Vector2(8f, -8f);
    public static Vector2 DefaultShadowValue = new Vector2(3f, -3f);
}
