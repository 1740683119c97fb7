// Names are matched with reward strings and with the reward objects' names.
public enum GameRewardType
{
    coin,
    ticket,
    xp,
    morecoins
}
