/// <summary>
/// Three states in order, 0 to 2: not started, in progress, completed.
/// </summary>
public enum PuzzleStatus
{
    NotStarted,
    InProgress,
    Completed
}
