/*
 * Closes the pause panel, makes the player's body dynamic again and applies GameManager's
 * pauseForce as its velocity.
 */
using UnityEngine;
using UnityEngine.UI;

public class Resume : MonoBehaviour
{
    Button btn;
    public Player player;
    public GameObject pausePanel;

    void Start()
    {
        btn = GetComponent<Button>();
        btn.onClick.AddListener(ContinueGame);
    }

    void ContinueGame()
    {
        pausePanel.SetActive(false);
        player.resumeGame();
        // Set after resumeGame, once the body is Dynamic again.
        player.GetComponent<Rigidbody2D>().velocity = GameManager.Instance.pauseForce;
    }
}
