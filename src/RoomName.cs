/// <summary>
/// The multiplayer lobbies, numbered like their lobby ids ("0" is 35 pieces … "3" is 176).
/// </summary>
public enum RoomName
{
    Beginner = 0,
    Intermediate = 1,
    Advanced = 2,
    Expert = 3
}
