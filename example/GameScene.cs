/*
 * Builds the whole game scene in code: first the prefabs that scripts copy while playing (a line,
 * an obstacle with its score trigger, and two leaderboard rows), then the player, camera, obstacle
 * spawner, ground and every interface panel. It assigns each public field that links one script to
 * another, so no script has to search for its partners. Build runs when Play passes it to
 * Engine.Load, before the first frame in which the scripts Start. Make, Box and Label create a
 * named object with components under an optional parent, add a sized collider, and add a text
 * label. Panels lists the names that Play's show command reports.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds in code the scene that Unity would load, each object with the
/// scripts, names and tags that the game compares, its public fields wired as the Inspector would.
/// A phone screen of 1080 × 1920 pixels shows 5.6 × 10 world units. Art is blank.
/// </summary>
public static class GameScene
{
    /// <summary>The objects that `show` lists as panels when they are shown.</summary>
    public static readonly string[] Panels =
    {
        "WizardPanel", "HintPanel", "Lightning", "GameOverPanel", "PausePanel", "LeaderboardPanel",
        "RegisterPanel", "ErrorToast", "LoadingIndicator"
    };

    public static void Build()
    {
        Material regular = new Material("Regular"), dead = new Material("Dead");

        // Prefabs: kept outside the scene, copied by the scripts.
        GameObject linePrefab = Engine.Prefab(Make("Line", null, typeof(LineRenderer), typeof(EdgeCollider2D), typeof(Line)));
        // The tag is how other code tells a drawn line apart; the Line fields point at components
        // of this same prefab object and are set before any copy is made.
        linePrefab.tag = "TheLine";
        Line line = linePrefab.GetComponent<Line>();
        line.lineRenderer = linePrefab.GetComponent<LineRenderer>();
        line.edgeCol = linePrefab.GetComponent<EdgeCollider2D>();
        // Lines have width: a pointer within 0.05 of one, its own stroke's end included, is on it.
        line.edgeCol.edgeRadius = 0.05f;

        // An obstacle at a random x within the screen; its trigger spans the shaft so that the
        // falling player passes through it.
        GameObject obstaclePrefab = Engine.Prefab(Make("Obstacle", null));
        // An obstacle is 2 units wide and 0.3 tall, so on the 5.6-unit-wide view it covers a
        // little over a third of the width.
        Box(obstaclePrefab, 2, 0.3f);
        GameObject scoreTrigger = Make("ScoreTrigger", obstaclePrefab.transform, typeof(InactivateScoreTrigger));
        scoreTrigger.tag = "ScoreTrigger";
        // The trigger is centred on its obstacle and reaches 4 units to each side, so an obstacle
        // at x = 1 gives a trigger from -3 to 5; as a trigger it reports the player passing
        // without stopping it.
        Box(scoreTrigger, 8, 0.3f).isTrigger = true;

        // Both rows come from the same Cell helper, so they differ only in their names; Show marks
        // a row "(you)" by the name SelfCell.
        GameObject cellPrefab = Engine.Prefab(Cell("Cell")), selfCellPrefab = Engine.Prefab(Cell("SelfCell"));

        // The world: player, camera with the obstacle spawner below the view, a NoDraw strip at the
        // top of the view, the static ground.
        GameObject playerObject = Make("Player", null, typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(Player), typeof(ScoreHandler), typeof(ColliderScript));
        playerObject.tag = "Player";
        // The player is a 0.5 × 0.5 box at the origin, so its bottom edge sits at y = -0.25.
        Box(playerObject, 0.5f, 0.5f);
        // A Static body is not moved by physics, so the ball stays put until some script changes
        // the body type; Play's show prints the current type.
        playerObject.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
        playerObject.GetComponent<SpriteRenderer>().material = regular;
        Player player = playerObject.GetComponent<Player>();
        player.regularMat = regular;

        GameObject cameraObject = Make("Main Camera", null, typeof(Camera), typeof(CameraFollow));
        cameraObject.tag = "MainCamera";
        // Matches the follow offset for a player at the origin: (0, 0) + (0, -2) gives (0, -2),
        // and z = -10 puts the camera in front of the 2D plane.
        cameraObject.transform.position = new Vector3(0, -2, -10);
        CameraFollow follow = cameraObject.GetComponent<CameraFollow>();
        follow.target = playerObject.transform;
        follow.offset = new Vector3(0, -2, 0);
        // The spawner is a child of the camera, so it moves along with it.
        GameObject spawner = Make("ObstacleCreator", cameraObject.transform, typeof(ObstacleCreator));
        // This is a world position set after parenting: with the view 10 units tall and the camera
        // at y = -2, the view spans -7 to 3, so the spawner starts 3 units below its bottom edge.
        spawner.transform.position = new Vector3(0, -10, 0);
        ObstacleCreator obstacleCreator = spawner.GetComponent<ObstacleCreator>();
        obstacleCreator.obstaclePrefab = obstaclePrefab;
        obstacleCreator.gradient = new Material("Gradient");
        GameObject noDraw = Make("NoDraw", cameraObject.transform);
        noDraw.tag = "NoDraw";
        // The 6 × 1 box at y = 2.5 spans y 2 to 3, the top unit of the view while the camera is at
        // -2, and is wider than the 5.6-unit view.
        noDraw.transform.position = new Vector3(0, 2.5f, 0);
        Box(noDraw, 6, 1);
        GameObject ground = Make("StaticGround", null);
        ground.transform.position = new Vector3(0, -0.5f, 0);
        // The ground spans y -0.6 to -0.4, just under the player's bottom at -0.25, and is exactly
        // as wide as the view.
        Box(ground, 5.6f, 0.2f);

        Make("AdMob", null, typeof(AdMobScript));

        // The interface, inside the safe area.
        Transform ui = Make("SafeArea", Make("Canvas", null).transform, typeof(RectTransform), typeof(SafeArea)).transform;
        Text scoreText = Label("ScoreText", ui, "0");
        Text timerText = Label("TimerText", ui, "01:00");
        // The wizard and hint panels start active and are handed to LineCreator below.
        GameObject wizardPanel = Make("WizardPanel", ui);
        Label("WizardText", wizardPanel.transform, "Draw lines to steer the ball past the obstacles");
        GameObject hintPanel = Make("HintPanel", ui);
        Label("HintText", hintPanel.transform, "Tap to start");
        GameObject lightning = Make("Lightning", ui, typeof(Image));
        // Lightning starts hidden; ColliderScript receives its Image.
        lightning.SetActive(false);

        GameObject profile = Make("Profile", ui, typeof(NicknameAndCountry));
        NicknameAndCountry nameAndCountry = profile.GetComponent<NicknameAndCountry>();
        // Both profile labels start empty; the NicknameAndCountry holding them is also handed to
        // RegisterUser and GameManager.
        nameAndCountry.nickname = Label("NameText", profile.transform, "");
        nameAndCountry.country = Label("RegionText", profile.transform, "");

        GameObject gameOverPanel = Make("GameOverPanel", ui);
        gameOverPanel.SetActive(false);
        Label("GameOverText", gameOverPanel.transform, "Game over");
        ScoreHandler scoreHandler = playerObject.GetComponent<ScoreHandler>();
        // ScoreHandler gets the live score label and the two numbers on the game-over panel, which
        // starts hidden.
        scoreHandler.scoreText = scoreText;
        scoreHandler.scoreNum = Label("ScoreNum", gameOverPanel.transform, "0");
        scoreHandler.highScoreNum = Label("HighScoreNum", gameOverPanel.transform, "0");
        GameObject restartButton = Make("RestartButton", gameOverPanel.transform, typeof(Button), typeof(RestartLevel));

        GameObject pausePanel = Make("PausePanel", ui);
        pausePanel.SetActive(false);
        Resume resume = Make("ResumeButton", pausePanel.transform, typeof(Button), typeof(Resume)).GetComponent<Resume>();
        resume.player = player;
        resume.pausePanel = pausePanel;
        // The quit button carries RestartLevel as well, so it is wired exactly like the restart
        // button in the loop below.
        GameObject quitButton = Make("QuitButton", pausePanel.transform, typeof(Button), typeof(RestartLevel));

        ColliderScript colliderScript = playerObject.GetComponent<ColliderScript>();
        colliderScript.gameOverPanel = gameOverPanel;
        colliderScript.lightningImage = lightning.GetComponent<Image>();
        colliderScript.deadMaterial = dead;
        colliderScript.timerText = timerText;
        colliderScript.player = player;
        // Both buttons need the same references, so one loop fills the two RestartLevel scripts
        // alike.
        foreach (GameObject button in new[] { restartButton, quitButton })
        {
            RestartLevel restart = button.GetComponent<RestartLevel>();
            restart.oc = obstacleCreator;
            restart.panel = gameOverPanel;
            restart.pausePanel = pausePanel;
            restart.player = player;
            restart.scoreHandler = scoreHandler;
            restart.staticGround = ground;
            restart.colliderScript = colliderScript;
        }

        LineCreator lineCreator = Make("LineCreator", null, typeof(LineCreator)).GetComponent<LineCreator>();
        // LineCreator gets the player twice, once as its object and once as its Player script.
        lineCreator.player = playerObject;
        lineCreator.playerObj = player;
        lineCreator.linePrefab = linePrefab;
        lineCreator.wizardPanel = wizardPanel;
        lineCreator.hintPanel = hintPanel;
        // The pause button's Pause script reaches the game only through the LineCreator.
        Make("PauseButton", ui, typeof(Button), typeof(Pause)).GetComponent<Pause>().lc = lineCreator;

        // The leaderboard panel with its list and tabs; shown while its Animator is "open".
        GameObject leaderboardPanel = Make("LeaderboardPanel", ui, typeof(Animator), typeof(LeaderboardSwitch));
        // Play's show finds this object by the name List and prints its children as leaderboard
        // rows.
        LeaderboardCellCreator cellCreator = Make("List", leaderboardPanel.transform, typeof(LeaderboardCellCreator)).GetComponent<LeaderboardCellCreator>();
        cellCreator.cellPrefab = cellPrefab;
        cellCreator.selfCellPrefab = selfCellPrefab;
        LeaderboardSwitch tabs = leaderboardPanel.GetComponent<LeaderboardSwitch>();
        tabs.lbCellCreator = cellCreator;
        // Each tab is a Button with its own background Image and caption Text as children.
        tabs.globalButton = Make("GlobalTab", leaderboardPanel.transform, typeof(Button)).GetComponent<Button>();
        tabs.globalBg = Make("GlobalBg", tabs.globalButton.transform, typeof(Image)).GetComponent<Image>();
        tabs.globalText = Label("GlobalText", tabs.globalButton.transform, "Global");
        tabs.localButton = Make("LocalTab", leaderboardPanel.transform, typeof(Button)).GetComponent<Button>();
        tabs.localBg = Make("LocalBg", tabs.localButton.transform, typeof(Image)).GetComponent<Image>();
        tabs.localText = Label("LocalText", tabs.localButton.transform, "Local");

        // The register panel: nickname input, region dropdown whose caption is the region read.
        GameObject registerPanel = Make("RegisterPanel", ui, typeof(Animator));
        // The nickname field is a plain Text; Play's type command sets its text directly.
        Text nicknameInput = Label("NicknameInput", registerPanel.transform, "");
        Dropdown dropdown = Make("RegionDropdown", registerPanel.transform, typeof(Dropdown), typeof(DropdownHandler)).GetComponent<Dropdown>();
        dropdown.captionText = Label("RegionCaption", dropdown.transform, "");
        RegisterUser register = Make("RegisterButton", registerPanel.transform, typeof(Button), typeof(RegisterUser)).GetComponent<RegisterUser>();
        register.nickName = nicknameInput;
        // RegisterUser reads the region from the dropdown's caption label, not from the dropdown's
        // index.
        register.region = dropdown.captionText;
        register.nickNameError = Label("NicknameError", registerPanel.transform, "Please enter a nickname");
        // Both error labels start disabled, and Play's show skips disabled texts, so they appear
        // only once a script enables them.
        register.nickNameError.enabled = false;
        register.regionError = Label("RegionError", registerPanel.transform, "Please choose a region");
        register.regionError.enabled = false;
        // Both panels carry an Animator, so Play counts each as shown only while its "open" flag
        // is true.
        register.registerAnimator = registerPanel.GetComponent<Animator>();
        register.leaderboardAnimator = leaderboardPanel.GetComponent<Animator>();
        register.nAC = nameAndCountry;
        register.lbCellCreator = cellCreator;

        Leaderboard leaderboard = Make("LeaderboardButton", ui, typeof(Button), typeof(Leaderboard)).GetComponent<Leaderboard>();
        leaderboard.leaderboardPanel = leaderboardPanel;
        leaderboard.registerUserPanel = registerPanel;
        leaderboard.lbCellCreator = cellCreator;
        leaderboard.lbSwitch = tabs;

        GameObject errorToast = Make("ErrorToast", ui);
        Label("ErrorText", errorToast.transform, "Something went wrong. Please try again.");
        // The error toast and loading indicator start inactive and are handed to GameManager.
        errorToast.SetActive(false);
        GameObject loadingIndicator = Make("LoadingIndicator", ui);
        Label("LoadingText", loadingIndicator.transform, "Loading...");
        loadingIndicator.SetActive(false);

        GameManager gameManager = Make("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
        gameManager.player = player;
        gameManager.resumePanel = pausePanel;
        gameManager.nAC = nameAndCountry;
        gameManager.errorToast = errorToast;
        gameManager.loadingIndicator = loadingIndicator;
    }

    /// <summary>
    /// Components are added by the GameObject constructor; with a null parent the object stays at
    /// the root, as prefabs and world objects do here.
    /// </summary>
    static GameObject Make(string name, Transform parent, params System.Type[] components)
    {
        var made = new GameObject(name, components);
        // SetParent with one argument keeps the world position, so positions assigned afterwards,
        // like the spawner's, are world coordinates.
        if (parent != null) made.transform.SetParent(parent);
        return made;
    }

    static BoxCollider2D Box(GameObject owner, float width, float height)
    {
        // Each call adds another collider and returns it, so callers such as the score trigger can
        // set isTrigger.
        BoxCollider2D box = owner.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Make(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A leaderboard row: the cell, its contents, the four tagged texts.</summary>
    static GameObject Cell(string name)
    {
        GameObject cell = Make(name, null);
        // The labels sit under a child named Contents, which Play's show uses to keep row texts
        // out of its plain text list.
        Transform contents = Make("Contents", cell.transform).transform;
        // Labels are added in the order Rank, Nickname, Country, Score, the same order Show joins
        // a row's texts in.
        Label("Rank", contents, "").gameObject.tag = "RankingText";
        Label("Nickname", contents, "").gameObject.tag = "NicknameText";
        Label("Country", contents, "").gameObject.tag = "CountryText";
        Label("Score", contents, "").gameObject.tag = "HIghScoreText";
        return cell;
    }
}
