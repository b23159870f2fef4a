using UnityEngine;
using UnityEngine.UI;

public class Pause : MonoBehaviour
{
    Button btn;
    public LineCreator lc;
    void Start()
    {
        btn = GetComponent<Button>();
        btn.onClick.AddListener(PauseGame);
    }

    void PauseGame()
    {
        // Pausing is ignored after death, and the stroke in progress is ended.
        if (!GameManager.Instance.game.isPlayerDead)
        {
            GameManager.Instance.pauseGame();
            if (lc.activeLine != null) lc.activeLine.SetIsLineDone(true);
            lc.activeLine = null;
        }
    }
}
