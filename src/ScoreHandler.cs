/*
 * Adds a point each time its trigger meets a collider tagged ScoreTrigger, and shows the running
 * score. After death, it counts the final score and high score up from 0 over 2 seconds, once per
 * death. resetScoreBarDead clears that flag for the next run.
 */
using UnityEngine;
using UnityEngine.UI;


public class ScoreHandler : MonoBehaviour
{
    public Text scoreNum;
    public Text highScoreNum;
    public Text scoreText;

    /// <summary>
    /// Set once the dead-score animation finishes, so it does not replay until resetScoreBarDead.
    /// </summary>
    bool hasLoadedDeadScore;
    float timer;

    void Start()
    {
        hasLoadedDeadScore = false;
        resetScoreBar();
    }
    
    void Update()
    {
        if (GameManager.Instance.game.isPlayerDead && !hasLoadedDeadScore)
        {
            animateDeadScore();
        }
    }

    void OnTriggerEnter2D(Collider2D collider2d)
    {
        if (collider2d.CompareTag("ScoreTrigger"))
        {
            GameManager.Instance.game.score++;
            incrementScoreBar(GameManager.Instance.game.score);
        }
    }

    void incrementScoreBar(long score)
    {
        scoreText.text = score.ToString();
    }

    public void resetScoreBar()
    {
        scoreText.text = "0";
    }

    void animateDeadScore()
    {
        if (timer < 2)
        {
            // Clamped to 2, so the next frame takes the else branch, writes the exact values and
            // resets the timer.
            timer = Mathf.Min(timer + Time.deltaTime, 2);
            // Score 40 at timer 0.5 shows 10.
            scoreNum.text = Mathf.RoundToInt(GameManager.Instance.game.score * (timer/2)).ToString();
            highScoreNum.text = Mathf.RoundToInt(GameManager.Instance.progress.highScore * (timer/2)).ToString();
        } else
        {
            scoreNum.text = GameManager.Instance.game.score.ToString();
            highScoreNum.text = GameManager.Instance.progress.highScore.ToString();
            hasLoadedDeadScore = true;
            timer = 0;
        }
    }

    public void resetScoreBarDead()
    {
        hasLoadedDeadScore = false;
        scoreNum.text = "0";
        highScoreNum.text = "0";
    }
}
