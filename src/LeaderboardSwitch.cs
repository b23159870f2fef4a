/*
 * Two tab buttons pick the global or regional leaderboard. The chosen tab gets black text and a
 * hidden background, the other yellow text and a shown background. Each press tells GameManager's
 * lbHandler which list is active, then redraws through lbCellCreator.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardSwitch : MonoBehaviour
{
    public Button globalButton;
    public Image globalBg;
    public Text globalText;
    public Button localButton;
    public Image localBg;
    public Text localText;

    public LeaderboardCellCreator lbCellCreator;

    /// <summary>
    /// Colour parts are 0 to 1 floats, so 168/255 is about 0.66.
    /// </summary>
    Color YELLOW_COLOR = new Color(168f / 255, 114f / 255, 0, 1);
    Color BLACK_COLOR = new Color(0, 0, 0, 1);

    /// <summary>
    /// Shows the global tab as chosen, matching LeaderboardHandler's default active list.
    /// </summary>
    void Start()
    {
        globalButton.onClick.AddListener(GlobalPressed);
        localButton.onClick.AddListener(LocalPressed);

        globalBg.gameObject.SetActive(false);
        localBg.gameObject.SetActive(true);

        globalText.color = BLACK_COLOR;
        localText.color = YELLOW_COLOR;
    }

    public void GlobalPressed()
    {
        globalBg.gameObject.SetActive(false);
        localBg.gameObject.SetActive(true);

        globalText.color = BLACK_COLOR;
        localText.color = YELLOW_COLOR;

        GameManager.Instance.lbHandler.setGlobalIsActiveList(true);
        lbCellCreator.ShowHighScoreList();
    }

    public void LocalPressed()
    {
        globalBg.gameObject.SetActive(true);
        localBg.gameObject.SetActive(false);

        globalText.color = YELLOW_COLOR;
        localText.color = BLACK_COLOR;

        GameManager.Instance.lbHandler.setGlobalIsActiveList(false);
        lbCellCreator.ShowHighScoreList();
    }
}
