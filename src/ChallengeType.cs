/// <summary>
/// Written as its number in the push JSON, so the values are part of the push format.
/// </summary>
public enum ChallengeType
{
    SENT = 0,
    ACCEPTED = 1,
    DECLINED = 2
}
