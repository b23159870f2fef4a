/*
 * Reads pointer input each frame while the player is alive and not paused, turning each
 * press-drag-release into a new Line from the prefab. The first press of a run marks the game
 * started and makes the player's body dynamic. While the pointer is held, its world position is
 * added every frame. Moving over a collider tagged NoDraw or TheLine ends the stroke early. The
 * tutorial panels stay up until the first press, and focus loss or pause also ends the active
 * stroke.
 */
using UnityEngine;

public class LineCreator : MonoBehaviour
{
    public GameObject player;
    public Player playerObj;
    public GameObject linePrefab;
    public GameObject wizardPanel;
    public GameObject hintPanel;
    bool hasTouchedFirstTime;
    public Line activeLine;
    Rigidbody2D rb;

    void Start()
    {
        rb = player.GetComponent<Rigidbody2D>();
        hasTouchedFirstTime = false;
    }

    void Update()
    {
        // Once both panels are hidden after the first press, this check no longer runs.
        if (wizardPanel.activeSelf)
        {
            wizardPanel.SetActive(!hasTouchedFirstTime);
            hintPanel.SetActive(!hasTouchedFirstTime);
        }

        if (!GameManager.Instance.game.isPlayerDead && !playerObj.isPaused)
        {
            mouseHandling();
        }
    }

    bool isOnNoDrawArea(Vector2 mousePos)
    {
        // A zero-direction raycast reports the collider lying under the point itself.
        RaycastHit2D hit = Physics2D.Raycast(mousePos, Vector2.zero);

        if (hit)
        {
            Collider2D obj = hit.transform.gameObject.GetComponent<Collider2D>();
            // Drawing onto a blocked area or an existing line ends the stroke, rather than
            // skipping the point.
            if (obj.CompareTag("NoDraw") || obj.CompareTag("TheLine"))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Losing focus or pausing ends the stroke in progress, starting its lifetime, so it does not
    /// resume with a jump to a new position.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            if (activeLine != null) activeLine.SetIsLineDone(true);
            activeLine = null;
        }
    }

    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            if (activeLine != null) activeLine.SetIsLineDone(true);
            activeLine = null;
        }
    }

    void mouseHandling()
    {
        // A press creates the line, then the block below adds its first point in the same frame.
        if (Input.GetMouseButtonDown(0))
        {
            hasTouchedFirstTime = true;

            if (!GameManager.Instance.game.hasPlayerStarted)
            {
                GameManager.Instance.game.hasPlayerStarted = true;
                // Releases the body that Player's reset methods left Static.
                rb.bodyType = RigidbodyType2D.Dynamic;
            }
            GameObject lineObj = Instantiate(linePrefab);
            activeLine = lineObj.GetComponent<Line>();
        }

        // On release the final point is added and activeLine is cleared, so the held-pointer block
        // below is skipped.
        if (Input.GetMouseButtonUp(0))
        {
            if (activeLine != null)
            {
                Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                activeLine.UpdateLine(mousePos);
                activeLine.SetIsLineDone(true);
                activeLine = null;
            }
        }

        if (activeLine != null)
        {
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (!isOnNoDrawArea(mousePos))
            {
                activeLine.UpdateLine(mousePos);
            }
            else
            {
                activeLine.SetIsLineDone(true);
                activeLine = null;
            }
        }
    }

    /// <summary>
    /// Same flow as mouseHandling, driven by the first touch's phase and position;
    /// Input.GetTouch(0) needs at least one active touch.
    /// </summary>
    void touchHandling()
    {
        Touch touch = Input.GetTouch(0);

        if (touch.phase == TouchPhase.Began)
        {
            hasTouchedFirstTime = true;

            if (!GameManager.Instance.game.hasPlayerStarted)
            {
                GameManager.Instance.game.hasPlayerStarted = true;
                rb.bodyType = RigidbodyType2D.Dynamic;
            }
            GameObject lineObj = Instantiate(linePrefab);
            activeLine = lineObj.GetComponent<Line>();
        }

        if (touch.phase == TouchPhase.Ended)
        {
            if (activeLine != null)
            {
                Vector2 mousePos = Camera.main.ScreenToWorldPoint(touch.position);
                activeLine.UpdateLine(mousePos);
                activeLine.SetIsLineDone(true);
                activeLine = null;
            }
        }

        if (activeLine != null)
        {
            Vector2 mousePos = Camera.main.ScreenToWorldPoint(touch.position);
            if (!isOnNoDrawArea(mousePos))
            {
                activeLine.UpdateLine(mousePos);
            }
            else
            {
                activeLine.SetIsLineDone(true);
                activeLine = null;
            }
        }
    }
}
