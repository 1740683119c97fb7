/// <summary>
/// Holds the count SessionManager sets: 1 on the first launch, then rising.
/// </summary>
public class SessionInfo
{
    public int currentSessionCount;
}
