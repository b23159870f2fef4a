/// <summary>
/// Serializable container for the locally saved player state: best score, death count, identity
/// fields and the version stamp, all starting at zero or null.
/// </summary>
[System.Serializable]
public class GameProgress {
    public GameProgress () {
        highScore = 0;
        numDeaths = 0;
        userId = null;
        nickName = null;
        region = null;
        appVersion = null;
    }

    public long highScore { get; set; }
    public long numDeaths { get; set; }
    public string nickName { get; set; }
    public string region { get; set; }
    public string userId { get; set; }
    public string appVersion { get; set; }
}
