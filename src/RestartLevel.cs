/*
 * Restarts from either the pause panel or the game-over panel. From pause, it ends the run as a
 * restart, requests an ad on every third death and closes the pause panel. Otherwise it resets the
 * obstacles, panels, player, score displays, score and timer for a fresh run.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestartLevel : MonoBehaviour
{
    public ObstacleCreator oc;
    public GameObject panel;
    public GameObject pausePanel;
    public Player player;
    public ScoreHandler scoreHandler;
    public GameObject staticGround;

    Button btn;
    AdMobScript adMob;
    ColliderScript colScript;
    public ColliderScript colliderScript;

    void Start()
    {
        adMob = FindObjectOfType(typeof(AdMobScript)) as AdMobScript;
        colScript = FindObjectOfType(typeof(ColliderScript)) as ColliderScript;
        btn = GetComponent<Button>();
        btn.onClick.AddListener(RestartGame);
    }

    void RestartGame()
    {
        if (pausePanel.activeSelf)
        {
            // The restart flag skips the lightning flash and KillAndInvalidate's own ad; the
            // game-over panel still opens 0.5 s later.
            colScript.KillAndInvalidate(true);
            // numDeaths was already incremented by the kill: the third death gives 3 % 3 == 0.
            if (GameManager.Instance.progress.numDeaths % 3 == 0)
            {
                adMob.RequestInterstitial();
            }
            pausePanel.SetActive(false);
        } else
        {
            GameManager.Instance.game.isRestarted = true;
            oc.deactivateAll();
            panel.SetActive(false);
            pausePanel.SetActive(false);
            player.resetToStartPositionRestart();
            // Clears the dead-score animation flag, then the live counter.
            scoreHandler.resetScoreBarDead();
            scoreHandler.resetScoreBar();
            GameManager.Instance.game.score = 0;
            staticGround.SetActive(true);
            colliderScript.resetTimer();
        }
    }
}
