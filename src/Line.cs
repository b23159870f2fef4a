/*
 * Holds one drawn stroke, adding points to both a LineRenderer and an EdgeCollider2D. Once marked
 * done, it destroys itself after 2 seconds of unpaused time. It is also destroyed at once whenever
 * the player is dead or has not started.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Line : MonoBehaviour
{
    public LineRenderer lineRenderer;
    public EdgeCollider2D edgeCol;
    List<Vector2> points;
    bool isLineDone;
    Player player;

    /// <summary>
    /// Counts down only after SetIsLineDone(true), and freezes while the player is paused.
    /// </summary>
    float timer = 2;

    void Start()
    {
        player = FindObjectOfType(typeof(Player)) as Player;
    }

    void Update()
    {
        if (isLineDone && !player.isPaused)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                Destroy(this.gameObject);
            }
        }
        // Checked every frame whether or not the stroke is done.
        if (GameManager.Instance.game.isPlayerDead || !GameManager.Instance.game.hasPlayerStarted)
        {
            Destroy(this.gameObject);
        }
    }

    public void UpdateLine(Vector2 mousePos)
    {
        // The first call creates the list and records the starting point.
        if (points == null)
        {
            points = new List<Vector2>();
            SetPoint(mousePos);
            return;
        }

        // A new point needs more than 0.1 units of movement, but the second point is always taken.
        if (Vector2.Distance(points.Last(), mousePos) > 0.1f || points.Count == 1)
        {
            SetPoint(mousePos);
        }
    }

    public void SetIsLineDone(bool isDone)
    {
        isLineDone = isDone;
    }

    void SetPoint(Vector2 mousePos)
    {
        points.Add(mousePos);
        lineRenderer.positionCount = points.Count;
        lineRenderer.SetPosition(points.Count - 1, mousePos);

        // EdgeCollider2D needs at least two points, so the collider is only set from the second
        // point on.
        if (points.Count > 1)
        {
            edgeCol.points = points.ToArray();
        }
    }
}
