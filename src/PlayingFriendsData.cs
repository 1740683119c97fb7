/// <summary>
/// Pairs an Id string with a UserProfileData profile.
/// </summary>
public class PlayingFriendsData
{
    public string Id;
    public UserProfileData ProfileData;
}
