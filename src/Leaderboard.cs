/*
 * Button handler that opens either the registration panel or the leaderboard panel. The choice
 * depends on whether the player is logged in with Facebook and has a saved user id. When not
 * logged in, it runs GameManager's login and picks the panel from the registered result. Opening
 * the leaderboard resets the switch to Global, waits for the handler's fetch, and only then fills
 * the rows and toggles the panel animation.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

//Firebase Imports
using Firebase;
using Firebase.Unity.Editor;
using Firebase.Auth;
using Firebase.Database;

public class Leaderboard : MonoBehaviour {
    Button btn;
    public GameObject leaderboardPanel;
    public GameObject registerUserPanel;
    public LeaderboardCellCreator lbCellCreator;
    public LeaderboardSwitch lbSwitch;

	void Start () {
      btn = GetComponent<Button>();
      btn.onClick.AddListener(ToLeaderboardOrRegister);

    }

    void ToLeaderboardOrRegister(){

      // A logged-in player with a saved userId counts as registered without querying the database.
      if (FB.IsLoggedIn)
      {
        // Register Panel
        if (string.IsNullOrEmpty(GameManager.Instance.progress.userId))
        {
          AnimatePanelRegister();
        }
        else
        {
          AnimatePanelLeaderboard();
        }
      }
      else
      {
        // A null result from a failed login opens neither panel.
        GameManager.Instance.FacebookLoginAndAuthenticate(isRegistered => {
          if (isRegistered == true) {
            AnimatePanelLeaderboard();
          } else if (isRegistered == false) {
            AnimatePanelRegister();
          }
        });
      }
    }

    void DoAnimation(Animator animator){
      if (animator != null) {
        // Each call flips the open flag, so the same method both opens and closes a panel.
        bool isOpen = animator.GetBool("open");
        animator.SetBool("open", !isOpen);
      }
    }

    void AnimatePanelRegister(){
      Animator anim = registerUserPanel.GetComponent<Animator>();
      DoAnimation(anim);
    }

    void AnimatePanelLeaderboard()
    {
      lbSwitch.GlobalPressed(); // Make sure Global is always default if panel is opened
      GameManager.Instance.lbHandler.fetchLeaderboard(done => {
              if (done) {
                  lbCellCreator.ShowHighScoreList();
                  Animator anim = leaderboardPanel.GetComponent<Animator>();
                  DoAnimation(anim);
              }
      });
    }
}
