/// <summary>
/// The live round: whether the player has started, died or restarted, and the score so far.
/// </summary>
public class CurrentGame
{
    public bool isPlayerDead;
    public bool hasPlayerStarted;
    public bool isRestarted;
    public long score;
}
