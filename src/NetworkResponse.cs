/// <summary>
/// The answer of a leaderboard write.
/// </summary>
public enum NetworkResponse
{
    Success,
    Error
}
