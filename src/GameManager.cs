/*
 * Acts as the one scene-wide manager that holds the saved player progress, the current game and
 * the leaderboard handler, and pauses play when the app loses focus or is paused. Awake loads
 * progress from disk and then starts an asynchronous chain: check Firebase dependencies, store the
 * database root reference, initialise the Facebook SDK and, if a Facebook session already exists,
 * sign in to Firebase with its token. The leaderboard methods read and write records under the
 * "leaderboard" node keyed by the Firebase user id. They report through callbacks that run on the
 * main thread, where null means failure. A failure also shows an error toast for six seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;

//Firebase Imports
using Firebase;
using Firebase.Unity.Editor;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Extensions;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set on the first focus event, so progress is reloaded from disk exactly once more after
    /// Awake's load; later focus changes skip the reload.
    /// </summary>
    private bool hasLoaded;
    /// <summary>
    /// Replaced as a whole by each LoadProgress call; Auth and CreateNewUser write fields into it
    /// and persist them with SaveProgress.
    /// </summary>
    public GameProgress progress { get; private set; }
    public CurrentGame game { get; private set; }
    public Player player;
    public LeaderboardHandler lbHandler { get; private set; }
    public GameObject resumePanel;

    private DatabaseReference reference;

    public NicknameAndCountry nAC;

    public FirebaseApp fbApp;
    private FirebaseUser currentUser;
    /// <summary>
    /// Becomes true only after a successful Firebase credential sign-in in Auth and is never reset
    /// in this class; the leaderboard methods check it before using currentUser.
    /// </summary>
    private bool isAuthenticated;

    public GameObject errorToast;
    private Coroutine errorCoroutine;

    public GameObject loadingIndicator;
    public static GameManager Instance { get; private set; }
    /// <summary>
    /// Holds the player's Rigidbody2D velocity as captured by pauseGame; this class only writes it.
    /// </summary>
    public Vector2 pauseForce { get; set; }

    //Error method

    public void ShowError()
    {
        // The old timer is stopped first; otherwise its pending SetActive(false) would hide a
        // newly shown toast before that toast's six seconds are up.
        if (errorCoroutine != null)
        {
          errorToast.SetActive(false);
          StopCoroutine(errorCoroutine);
        }
        errorCoroutine = StartCoroutine(DoShowError());
    }

    //Error coroutine

    public IEnumerator DoShowError()
    {
        errorToast.SetActive(true);

        yield return new WaitForSeconds(6.0f);

        errorToast.SetActive(false);
    }

    private void Awake()
    {
        // A second copy destroys its GameObject and stops here, so Instance keeps the first.
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        isAuthenticated = false;
        Instance = this;

        // Progress is set before CheckFirebaseSDK starts the asynchronous chain, whose callbacks
        // write into it.
        LoadProgress();

        game = new CurrentGame();

        lbHandler = new LeaderboardHandler();

        // Nothing in this chain finishes within Awake, so leaderboard calls made straight after
        // start-up find isAuthenticated still false.
        CheckFirebaseSDK();
    }

    public void SaveProgress()
    {
        SaveLoad.SaveGameProgress(progress);
    }

    public void LoadProgress()
    {
        progress = SaveLoad.LoadGameProgress();

        // A missing appVersion resets highScore to 0, stamps the version and saves at once, so
        // this reset happens only once per save file.
        if (string.IsNullOrEmpty(progress.appVersion))
        {
            progress.highScore = 0;
            progress.appVersion = "1.2.0";
            SaveLoad.SaveGameProgress(progress);
        }
    }

    public void pauseGame()
    {
        // Requires the player to have a Rigidbody2D; the focus and pause handlers check player and
        // resumePanel for null before calling this.
        pauseForce = player.GetComponent<Rigidbody2D>().velocity;
        resumePanel.SetActive(true);
        player.pauseGame();
    }

    void OnApplicationFocus(bool hasFocus) {
        if (!hasLoaded)
        {
            hasLoaded = true;
            LoadProgress();
        }

        if (player != null && resumePanel != null)
        {
            // Only losing focus pauses, and only while the player is active; regaining focus
            // changes nothing here, so the resume panel stays shown.
            if (!hasFocus && player.isPlayerActive())
            {
                pauseGame();
            }
        }
    }

    void OnApplicationPause(bool isPaused) {
        if (player != null && resumePanel != null)
        {
            // Same guard as the focus handler, so a pause event while the player is inactive does
            // nothing.
            if (isPaused && player.isPlayerActive())
            {
                pauseGame();
            }
        }
    }

    void OnApplicationQuit() {
        // Writes whatever progress holds at quit time.
        SaveProgress();
    }

    // Below are Facebook and Firebase helper functions

    void CheckFirebaseSDK()
    {
        // The continuation runs on the main thread, which is why it can touch Unity objects and
        // call the Facebook SDK directly.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task => {
            var dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available) {
                // Create and hold a reference to your FirebaseApp,
                // where app is a Firebase.FirebaseApp property of your application class.
                fbApp = FirebaseApp.DefaultInstance;
                FirebaseEditorExtensions.SetEditorDatabaseUrl(fbApp, "https://sample-project.example/");
                FirebaseEditorExtensions.SetEditorP12FileName(fbApp, "service-account.p12");
                FirebaseEditorExtensions.SetEditorServiceAccountEmail(fbApp, "service-account@sample-project.example");
                FirebaseEditorExtensions.SetEditorP12Password(fbApp, "YOUR_P12_PASSWORD");

                // When the app options carry a database URL, it replaces the editor URL set just
                // above.
                if (fbApp.Options.DatabaseUrl != null)
                  FirebaseEditorExtensions.SetEditorDatabaseUrl(fbApp, fbApp.Options.DatabaseUrl);
                // Stored before InitFBAuth because an automatic sign-in from InitCallback goes on
                // to read the leaderboard through this reference.
                reference = FirebaseDatabase.DefaultInstance.RootReference;
                InitFBAuth();
            } else {
                // On this path reference stays null and Facebook init is never started, so no
                // automatic sign-in happens.
                Debug.LogError(System.String.Format(
                  "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                // Firebase Unity SDK is not safe to use here.
            }
        });
    }

    /// <summary>
    /// Signs in with the Facebook token and then reads the user's record; callback gets null on any
    /// failure, true when the record exists and false when the user is signed in but has no record.
    /// </summary>
    private void Auth(AccessToken accessToken, System.Action<bool?> callback){

      // A null callback becomes a no-op, so every later callback call can be made without a check.
      if (callback == null) callback = delegate { };
      FirebaseAuth auth = FirebaseAuth.DefaultInstance;
      Credential credential = FacebookAuthProvider.GetCredential(accessToken.TokenString);
      loadingIndicator.SetActive(true);
        auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(task => {
          loadingIndicator.SetActive(false);
          if (task.IsCanceled) {
            callback(null);
            ShowError();
            return;
          }
          if (task.IsFaulted) {
            callback(null);
            ShowError();
            return;
          }

          currentUser = task.Result;
          isAuthenticated = true;
          // Shown again for the second request, the database read, after the sign-in step hid it.
          loadingIndicator.SetActive(true);
          // The user's own leaderboard node is read to decide whether they are registered. A failed
          // or cancelled read gives null.
          reference.Child("leaderboard").Child(currentUser.UserId).GetValueAsync().ContinueWithOnMainThread(t => {
            loadingIndicator.SetActive(false);
            if (t.IsFaulted || t.IsCanceled) {
              ShowError();
              callback(null);
              return;
            }
            if (t.IsCompleted) {
              DataSnapshot snapshot = t.Result;

              if (snapshot != null && snapshot.Exists) {
                string json = snapshot.GetRawJsonValue();
                UserAndScore highscore = new UserAndScore(json);

                // For example, a stored record with score 120 sets progress.highScore to 120 even
                // if the local value was higher; nickname and country likewise replace the local
                // ones before saving.
                progress.userId = currentUser.UserId;
                progress.nickName = highscore.nickname;
                progress.region = highscore.country;
                progress.highScore = highscore.score;

                SaveProgress();
                nAC.UpdateCountryAndName();
                callback(true); // User Is Registered
              } else {
                callback(false); // User is authenticated but not registered
              }
            }
          });
        });
    }

    void InitFBAuth()
    {
        // A session that is already initialised only logs app activation here; automatic sign-in
        // happens only through InitCallback after FB.Init.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
            // Sign in to Firebase with an existing Facebook session
            if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null)
            {
                // Passing null is allowed because Auth swaps it for a no-op.
                Auth(AccessToken.CurrentAccessToken, null);
            }
        }
    }

    //Pauses game if unity is hidden

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // A timeScale of 0 freezes time-scaled updates while the game is hidden; 1 restores
            // normal speed.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    //Facebook login

    public void FacebookLoginAndAuthenticate(System.Action<bool?> callback)
    {
      if (callback == null) callback = delegate { };
      // No extra permissions are requested.
      var perms = new List<string>();
      loadingIndicator.SetActive(true);
      FB.LogInWithReadPermissions(perms, result =>
      {
          loadingIndicator.SetActive(false);
          // Success is judged by FB.IsLoggedIn after the dialog closes, not by inspecting the
          // result object.
          if (FB.IsLoggedIn)
          {
              AccessToken token = Facebook.Unity.AccessToken.CurrentAccessToken;
              Auth(token, callback);
          } else {
            ShowError();
            callback(null);
          }
      });
    }

    //Firebase methods

    public void CreateNewUser(UserAndScore newUser, System.Action<NetworkResponse> callback){
      // Both branches below write this JSON to leaderboard/userId, replacing whatever record is
      // stored there.
      string json = JsonUtility.ToJson(newUser);

      // When not signed in, login runs first, and the write happens only if login returned true or
      // false; a null login result ends without calling callback.
      if (!isAuthenticated) {
          loadingIndicator.SetActive(true);
        FacebookLoginAndAuthenticate(success => {
          if (success.HasValue) {
            reference.Child("leaderboard").Child(currentUser.UserId).SetRawJsonValueAsync(json).ContinueWithOnMainThread(result => {
                loadingIndicator.SetActive(false);
                if (result.IsFaulted) {
                  ShowError();
                  callback(NetworkResponse.Error);
                  return;
                } else if (result.IsCanceled) {
                  ShowError();
                  callback(NetworkResponse.Error);
                  return;
                } else if (result.IsCompleted) {
                  // The stored userId is what UpdateHighScore and the leaderboard button check to
                  // treat the player as registered.
                  progress.userId = currentUser.UserId;
                  SaveProgress();
                  callback(NetworkResponse.Success);
                }
            });
          }
        });
        return;
      }

      loadingIndicator.SetActive(true);
      reference.Child("leaderboard").Child(currentUser.UserId).SetRawJsonValueAsync(json).ContinueWithOnMainThread(result => {
          loadingIndicator.SetActive(false);
          if (result.IsFaulted) {
            ShowError();
            callback(NetworkResponse.Error);
            return;
          } else if (result.IsCanceled) {
            ShowError();
            callback(NetworkResponse.Error);
            return;
          } else if (result.IsCompleted) {
            progress.userId = currentUser.UserId;
            SaveProgress();
            callback(NetworkResponse.Success);
          }
      });
    }

    /// <summary>
    /// When no one is signed in or the player is not registered, the update is dropped without
    /// retry (registering sends the best), and write results are ignored.
    /// </summary>
    public void UpdateHighScore(UserAndScore highscore){
      string json = JsonUtility.ToJson(highscore);

      // Both checks are needed: isAuthenticated guards the use of currentUser, and an empty userId
      // means no record has been created or found for this user.
      if (!isAuthenticated || string.IsNullOrEmpty(progress.userId)) {
        return;
      }

      loadingIndicator.SetActive(true);
      reference.Child("leaderboard").Child(currentUser.UserId).SetRawJsonValueAsync(json).ContinueWithOnMainThread(result => {
          loadingIndicator.SetActive(false);
          if (result.IsFaulted) {
          } else if (result.IsCanceled) {
          } else if (result.IsCompleted) {
          }
      });
    }

    public void FetchGlobalHighScore(System.Action<List<UserAndScore>> callback){

      // When not signed in, this starts a Facebook login and returns without calling callback, so
      // the caller has to ask again after login.
      if (!isAuthenticated) { 
        FacebookLoginAndAuthenticate(null);
        return;
      }

      loadingIndicator.SetActive(true);
      // Ordering by score and keeping the last 50 selects the 50 highest-scoring records.
      reference
        .Child("leaderboard")
        .OrderByChild("score")
        .LimitToLast(50)
        .GetValueAsync()
        .ContinueWithOnMainThread(result => {
          loadingIndicator.SetActive(false);
          if (result.IsFaulted) {
            ShowError();
            callback(null);
            return;
          } else if (result.IsCanceled) {
            ShowError();
            callback(null);
            return;
          } else if (result.IsCompleted) {
            DataSnapshot snapshot = result.Result;

            if (snapshot != null && snapshot.ChildrenCount > 0) {
              List<UserAndScore> userList = new List<UserAndScore>();
              // snapshot.Value is a dictionary keyed by user id, so the list follows the
              // dictionary's enumeration order, not score order.
              var dataRow = snapshot.Value as Dictionary<string, object>;
              foreach(string key in dataRow.Keys)
              {
                var entry = dataRow[key] as Dictionary<string, object>;

                string nickname = entry["nickname"] as string;
                string country = entry["country"] as string;
                // GetValueOrDefault gives null for a missing score, and the long? cast gives null
                // for a non-integer value, so such entries are left out.
                long? score = entry.GetValueOrDefault("score") as long?;

                if (score.HasValue) {
                  UserAndScore cell = new UserAndScore(nickname, country, score.Value);
                  userList.Add(cell);
                }
              }
              // An empty outcome, whether no children or no valid scores, is reported as null, the
              // same as a failure but without the error toast.
              if (userList.Count > 0) {
                callback(userList);
                return;
              } else {
                callback(null);
                return;
              }
            } else {
              callback(null);
            }
          }
      });
    }

    public void FetchLocalHighScore(System.Action<List<UserAndScore>> callback){
      if (!isAuthenticated) {
        FacebookLoginAndAuthenticate(null);
        return;
      }

      // A null region is queried as the empty string, which matches only records whose country is
      // empty.
      string regionFilter = progress.region != null ? progress.region : string.Empty;
      loadingIndicator.SetActive(true);
      reference
        .Child("leaderboard")
        .OrderByChild("country").EqualTo(regionFilter)
        .GetValueAsync()
        .ContinueWithOnMainThread(result => {
          loadingIndicator.SetActive(false);
          if (result.IsFaulted) {
            ShowError();
            callback(null);
            return;
          } else if (result.IsCanceled) {
            ShowError();
            callback(null);
            return;
          } else if (result.IsCompleted) {
            DataSnapshot snapshot = result.Result;

            if (snapshot != null && snapshot.ChildrenCount > 0) {
              List<UserAndScore> userList = new List<UserAndScore>();
              var dataRow = snapshot.Value as Dictionary<string, object>;
              foreach(string key in dataRow.Keys)
              {
                var entry = dataRow[key] as Dictionary<string, object>;

                string nickname = entry["nickname"] as string;
                string country = entry["country"] as string;
                long? score = entry.GetValueOrDefault("score") as long?;

                if (score.HasValue) {
                  UserAndScore cell = new UserAndScore(nickname, country, score.Value);
                  userList.Add(cell);
                }
              }
              if (userList.Count > 0) {
                callback(userList);
                return;
              } else {
                callback(null);
                return;
              }
            } else {
              callback(null);
              return;
            }
          }
      });
    }

    public void VerifyNicknameIsFree(string nickToCheck, System.Action<bool?> callback){
      if (!isAuthenticated) {
        FacebookLoginAndAuthenticate(null);
        return;
      }
      loadingIndicator.SetActive(true);
      // One match is enough to show the nickname is taken; callback gets false if a record is
      // found, true if none is found and null on error.
      reference
        .Child("leaderboard")
        .OrderByChild("nickname")
        .EqualTo(nickToCheck)
        .LimitToFirst(1)
        .GetValueAsync()
        .ContinueWithOnMainThread(result => {
          loadingIndicator.SetActive(false);
          if (result.IsFaulted) {
            ShowError();
            callback(null);
            return;
          } else if (result.IsCanceled) {
            ShowError();
            callback(null);
            return;
          } else if (result.IsCompleted) {
            DataSnapshot snapshot = result.Result;

            if (snapshot != null && snapshot.ChildrenCount > 0) {
                callback(false);
            } else {
                callback(true);
            }
          }
      });
    }
}
