using System.Collections.Generic;

/// <summary>
/// The running level tournament as the screens show it.
/// </summary>
public class LevelTournamentData
{
    public List<RewardDetails> rewards;
    public TournamentTypes tournamentType;
}
