/*
 * Validates the typed nickname and chosen region, asks GameManager whether the nickname is free,
 * then creates the user with the local high score. On success it saves the name and region,
 * refreshes the header and closes the register panel. Then it fetches the leaderboard and opens it
 * after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RegisterUser : MonoBehaviour
{
    Button btn;
    public Text nickName;
    public Text region;
    public Text nickNameError;
    public Text regionError;
    public Animator registerAnimator;
    public Animator leaderboardAnimator;
    public NicknameAndCountry nAC;
    public LeaderboardCellCreator lbCellCreator;

    string initialNicknameErrorText;

    // Start is called before the first frame update
    void Start()
    {
        btn = GetComponent<Button>();
        btn.onClick.AddListener(Register);

        // Kept so the original message can be restored after it is replaced by the "used by
        // another player" text.
        initialNicknameErrorText = nickNameError.text;
    }

    void Register()
    {
        // Both errors are hidden first, so only the current problems show.
        nickNameError.enabled = false;
        regionError.enabled = false;

        // Trimmed, so a whitespace-only nickname counts as empty.
        string newNick = nickName.text.Trim();
        string newRegion = region.text.Trim();

        if (newNick == string.Empty)
        {
            nickNameError.text = initialNicknameErrorText;
            nickNameError.enabled = true;
        }

        // "Choose region" is the unselected value; both checks run, so both errors can show
        // together.
        if (newRegion == "Choose region")
        {
            regionError.enabled = true;
        }

        if (newNick != string.Empty && newRegion != "Choose region")
        {

            GameManager.Instance.VerifyNicknameIsFree(newNick, (bool? isFree) =>
            {
                // isFree is nullable; only true goes ahead, while false or null show the taken
                // message.
                if (isFree == true)
                {
                    long score = GameManager.Instance.progress.highScore;
                    UserAndScore userScore = new UserAndScore(newNick, newRegion, score);
                    GameManager.Instance.CreateNewUser(userScore, (NetworkResponse response) => {
                        // Any response other than Success leaves the form as it is.
                        if (response == NetworkResponse.Success)
                        {
                            GameManager.Instance.progress.nickName = newNick;
                            GameManager.Instance.progress.region = newRegion;
                            GameManager.Instance.SaveProgress();
                            nAC.UpdateCountryAndName();
                            // Flips the animator's "open" flag rather than setting a fixed value.
                            bool open = registerAnimator.GetBool("open");
                            registerAnimator.SetBool("open", !open);
                            // LeaderboardHandler may call back once per list returned, so this can
                            // run twice.
                            GameManager.Instance.lbHandler.fetchLeaderboard((bool done) =>
                            {
                                lbCellCreator.ShowHighScoreList();
                                StartCoroutine(ShowLeaderboard());
                            });
                        }
                    });
                } else
                {
                    nickNameError.text = newNick + " is used by another player.";
                    nickNameError.enabled = true;
                }
            });
        }
    }

    IEnumerator ShowLeaderboard()
    {
        yield return new WaitForSeconds(0.4f);
        var open = leaderboardAnimator.GetBool("open");
        leaderboardAnimator.SetBool("open", !open);
        // Hides the parent object, which holds this button, after the leaderboard starts opening.
        gameObject.transform.parent.gameObject.SetActive(false);
    }
}
