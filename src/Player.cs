/*
 * Controls the player body's state, keeping horizontal speed within plus or minus 50. The reset
 * methods move the player back to its start, mark it neither dead nor started, restore the regular
 * material and freeze the body as Static. The body stays Static until LineCreator's first press
 * makes it dynamic. pauseGame and resumeGame toggle the body type and isPaused, which Line,
 * LineCreator and ColliderScript check.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    Vector3 startPos;
    SpriteRenderer rend;
    public Material regularMat;
    Rigidbody2D body;

    public bool isPaused;

    void Start()
    {
        startPos = this.transform.position;
        isPaused = false;
        rend = GetComponent<SpriteRenderer>();
        body = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        // An x velocity of 63 becomes 50; y is kept.
        if (body.velocity.x > 50f)
        {
            body.velocity = new Vector2(50f, body.velocity.y);
        }
        if (body.velocity.x < -50f)
        {
            body.velocity = new Vector2(-50f, body.velocity.y);
        }
    }

    /// <summary>
    /// Unlike the restart variant, this leaves isPaused unchanged.
    /// </summary>
    public void resetToStartPositionContinue()
    {
        this.transform.position = startPos;
        GameManager.Instance.game.isPlayerDead = false;
        GameManager.Instance.game.hasPlayerStarted = false;
        rend.material = regularMat;
        body.bodyType = RigidbodyType2D.Static;
    }

    public void resetToStartPositionRestart()
    {
        this.transform.position = startPos;
        GameManager.Instance.game.isPlayerDead = false;
        GameManager.Instance.game.hasPlayerStarted = false;
        rend.material = regularMat;
        body.bodyType = RigidbodyType2D.Static;
        isPaused = false;
    }

    /// <summary>
    /// False before the run starts, while paused and after death, since each of these leaves the
    /// body Static.
    /// </summary>
    public bool isPlayerActive()
    {
        if (body.bodyType == RigidbodyType2D.Static) return false;
        return true;
    }

    public void pauseGame()
    {
        body.bodyType = RigidbodyType2D.Static;
        isPaused = true;
    }

    public void resumeGame()
    {
        body.bodyType = RigidbodyType2D.Dynamic;
        isPaused = false;
    }

}
