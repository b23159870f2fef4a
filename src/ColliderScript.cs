/*
 * Runs a 60-second countdown that only ticks while the player is alive, has started and is not
 * paused, and ends the run when it reaches zero. KillAndInvalidate is the shared ending path: it
 * marks the player dead, freezes the body, swaps in the dead material, records a new high score
 * through GameManager, counts the death and saves progress. A restart skips the lightning flash
 * and the ad request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ColliderScript : MonoBehaviour
{
    public GameObject gameOverPanel;
    public Image lightningImage;
    public Material deadMaterial;
    public Text timerText;

    AdMobScript adMob;
    SpriteRenderer spriteRenderer;
    Rigidbody2D rb;
    public Player player;

    float timerCountDown;
    /// <summary>
    /// Seconds per run; KillAndInvalidate and resetTimer both restore the countdown to this value.
    /// </summary>
    float GAME_OVER_TIME = 60;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        adMob = FindObjectOfType(typeof(AdMobScript)) as AdMobScript;

        timerCountDown = GAME_OVER_TIME;
        timerText.text = getCounterString(timerCountDown);
    }

    void Update()
    {
        // Setting isPlayerDead in KillAndInvalidate stops this block, so the kill runs once per
        // run.
        if (!GameManager.Instance.game.isPlayerDead && GameManager.Instance.game.hasPlayerStarted && !player.isPaused)
        {
            timerCountDown -= Time.deltaTime;
            timerText.text = getCounterString(timerCountDown);
            if (timerCountDown <= 0)
            {
                // Clamped so the display reads "00:00"; a negative value would floor to a negative
                // minute.
                timerCountDown = 0;
                timerText.text = getCounterString(timerCountDown);
                KillAndInvalidate();
            }
        }
    }

    public void resetTimer()
    {
        timerCountDown = GAME_OVER_TIME;
        timerText.text = getCounterString(timerCountDown);
    }

    IEnumerator ShowGUI()
    {
        yield return new WaitForSeconds(0.5f);
        gameOverPanel.SetActive(true);
        timerText.text = getCounterString(timerCountDown);
    }

    IEnumerator TriggerLightningImage()
    {
        lightningImage.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        lightningImage.gameObject.SetActive(false);
    }

    public void KillAndInvalidate(bool isRestart = false)
    {
        GameManager.Instance.game.isPlayerDead = true;
        rb.bodyType = RigidbodyType2D.Static;
        spriteRenderer.material = deadMaterial;

        // Reset here, so the panel shown by ShowGUI half a second later reads "01:00".
        timerCountDown = GAME_OVER_TIME;

        if (!isRestart)
        {
            StartCoroutine(TriggerLightningImage());
        }
        StartCoroutine(ShowGUI());

        long highScore = GameManager.Instance.progress.highScore;
        long score = GameManager.Instance.game.score;
        // Only a strictly higher score is stored and sent with the saved nickname and region.
        if (score > highScore)
        {
            GameManager.Instance.progress.highScore = score;
            string _nickName = GameManager.Instance.progress.nickName;
            string _region = GameManager.Instance.progress.region;
            UserAndScore userScore = new UserAndScore(_nickName, _region, score);
            GameManager.Instance.UpdateHighScore(userScore);
        }

        GameManager.Instance.progress.numDeaths++;
        if (!isRestart)
        {
            adMob.RequestInterstitial();
        }
        GameManager.Instance.SaveProgress();
    }

    /// <summary>
    /// Whole minutes and seconds, two digits each: 75.4 gives "01:15".
    /// </summary>
    string getCounterString(float timer)
    {
        string minutes = Mathf.Floor(timer / 60).ToString("00");
        string seconds = Mathf.Floor(timer % 60).ToString("00");
        return minutes + ":" + seconds;
    }

}
