/// <summary>
/// A plain record of an avatar id with unlocked and in-use flags.
/// </summary>
public class AvatarDetails
{
    public string avatarId;
    public bool isAvatarUnlocked;
    public bool isAvatarInUse;
}
