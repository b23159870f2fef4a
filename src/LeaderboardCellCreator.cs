/*
 * Rebuilds the leaderboard rows under this transform from lbHandler.currentActiveLeaderboard. The
 * row whose nickname matches the local player's uses the highlighted prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardCellCreator : MonoBehaviour {
    public GameObject cellPrefab;
    public GameObject selfCellPrefab;

	public void ShowHighScoreList () {
      int rank = 1;
      foreach (Transform child in transform)
      {
        // Destroy takes effect at the end of the frame, so old rows remain children until then.
        Destroy(child.gameObject);
      }

      // Rank is the position in the list, starting at 1, so ranks show placing only if the list is
      // already ordered.
      foreach (UserAndScore highscore in GameManager.Instance.lbHandler.currentActiveLeaderboard)
      {
        GameObject cell = null;
        if (highscore.nickname == GameManager.Instance.progress.nickName)
        {
          cell = Instantiate(selfCellPrefab);
        }
        else
        {
          cell = Instantiate(cellPrefab);
        }

        cell.transform.SetParent(transform);
        cell.transform.localScale = new Vector3(1,1,1);

        // Texts are filled by tag on the first child of each cell; a text with none of the four
        // tags keeps its prefab content.
        GameObject contents = cell.transform.GetChild(0).gameObject;
        Text[] texts = contents.GetComponentsInChildren<Text>();

        for (int i = 0; i < texts.Length; i++)
        {
          GameObject textObj = texts[i].gameObject;

          if (textObj.tag == "RankingText")
          {
            texts[i].text = rank.ToString();
          }
          if (textObj.tag == "NicknameText")
          {
            texts[i].text = highscore.nickname;
          }
          if (textObj.tag == "CountryText")
          {
            texts[i].text = highscore.country;
          }
          if (textObj.tag == "HIghScoreText")
          {
            texts[i].text = highscore.score.ToString();
          }
        }

        rank++;
      }
	}
}
