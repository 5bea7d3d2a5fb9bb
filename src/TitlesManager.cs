/*
 * Drives a scaled IMGUI menu that shows one of six screens at a time: the title, how-to pages,
 * high scores, level select, character select and race goals. OnGUI reads the currentWindow string
 * each pass and draws the matching Do…Window method inside a single GUI.Window. Navigation buttons
 * start SwitchScreen, which changes currentWindow only once the shared Wipe transition reports its
 * trigger. Picks made on the level and character screens go into GameManager static fields and
 * into this object's goal fields, which the race-goal screen reads before LoadRace hands off to
 * GameManager. During a race the same object shows only the how-to screen, which Activate and
 * Deactivate scale in and out.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using System.Collections;
using Boo.Lang;

[Serializable]
public class TitlesManager : MonoBehaviour
{

	/// <summary>
	/// Installed as GUI.skin on every OnGUI pass, so each style name passed as a string in this
	/// class is looked up in this skin.
	/// </summary>
	public GUISkin skin;
	/// <summary>
	/// Copied into GUI.enabled each pass; false keeps controls drawn but not clickable, for example
	/// while Deactivate shrinks the window.
	/// </summary>
	public bool on = false;
	/// <summary>
	/// Gate for all drawing; OnGUI returns right away while this is false.
	/// </summary>
	public bool visible = false;
	public AudioCrumb crumbOnActivate;
	public AudioCrumb crumbOnDeactivate;
	public AudioCrumb crumbOnActivated;
	/// <summary>
	/// Drives the fade in OnGUI through its magnitude; Activate and Deactivate move it between one
	/// and 0.01 on each axis.
	/// </summary>
	private Vector3 guiScale = Vector3.one;
	/// <summary>
	/// Uses the same 560x380 size as the reference canvas that OnGUI scales to the screen, so the
	/// window fills that canvas; every screen draws into this rect.
	/// </summary>
	public Rect windowRect = new Rect(0, 0, 560, 380);
	/// <summary>
	/// Every screen reuses this one window ID, so swapping currentWindow replaces the window's
	/// contents rather than opening a second window.
	/// </summary>
	public int windowID = 1;

	// title window specific variables
	private Vector2 titleButtonSize = new Vector2(150f,42f);
	/// <summary>
	/// Title buttons start at x 49 and step by width plus spacing, 156 px, as laid out by
	/// createSpacedButton.
	/// </summary>
	private Vector2 titleButtonAnchor = new Vector2(49f,315f);
	private int titleButtonSpacing = 6;

	// help window specific variables
	public Texture howToPlayTitle;
	/// <summary>
	/// Only drawn while a race is running, so the how-to screen can leave the race.
	/// </summary>
	private Rect quitToMenuRect = new Rect(185f, 10f, 200f, 35f);
	private Vector2 howToButtonAnchor = new Vector2(90,325);
	private Vector2 howToButtonSize = new Vector2(125,42);
	private int howToButtonSpacing = 10;
	/// <summary>
	/// Shared left edge for the framed boxes and header graphics on every secondary screen; with
	/// width 358 they span x 110 to 468.
	/// </summary>
	private int howToBoxAnchor = 110;
	private int howToBoxWidth = 358;
	/// <summary>
	/// Public, unlike the other layout rects, so the mute toggle's place can be set in the
	/// inspector.
	/// </summary>
	public Rect muteRect = new Rect(503f, 18f, 48f, 49f);
	// goal window
	private int goalBoxPosition = 120;
	private int goalBoxHeight = 75;
	public Texture goalFlag;
	private Rect goalFlagRect = new Rect(425f,128f,51f,60f);
	// characters window
	private int characterBoxPosition = 190; //120+70
	private int characterBoxHeight = 132;
	public Texture characters;
	private Rect characterRect = new Rect(21f,44f,305f,67f);
	private Rect characterTextRect = new Rect(30f,0,318f,45f);
	// powerups window
	private int powerupsBoxPosition = 190;
	private int powerupsBoxHeight = 135;
	public Texture powerups;
	private Rect powerupsRect = new Rect(31f,40f,299f,77f);
	private Rect powerupsTextRect = new Rect(15f,5f,318f,35f);
	// coin window
	private int coinBoxPosition = 120;
	private int coinBoxHeight = 71;
	private int coinPictWidth = 49;
	public Texture coin;
	// arrows window
	private int arrowsBoxPosition = 106;
	private int arrowsBoxHeight = 80;
	private int arrowsPictWidth = 85;
	public Texture arrows;
	// attack keys window
	private int attackKeysBoxPosition = 177; // 71+106
	private int attackKeysHeight = 80;
	private int attackPictWidth = 78;
	public Texture attackKeys;
	// boost window
	private int boostBoxPosition = 247;
	private int boostBoxHeight = 80;
	private int boostPictWidth = 115;
	public Texture boost;
	// spacebar window
	private int spaceBarBoxPosition = 106;
	private int spaceBarBoxHeight= 80;
	private int spaceBarPictWidth= 110;
	public Texture spaceBar;
	// r Key window
	private int rKeyBoxPosition = 177; // 71+106
	private int rKeyHeight = 80;
	private int rKeyPictWidth = 38;
	public Texture rKey;
	// shift key window
	private int shiftKeyBoxPosition = 106;
	private int shiftKeyBoxHeight = 80;
	private int shiftKeyPictWidth = 90;
	public Texture shiftKey;
	// damage window
	private int damageBoxPosition = 177; // 71+106
	private int damageBoxHeight = 80;
	private int damagePictWidth = 63;
	public Texture damage;
	// smiley window
	private int smileyBoxPosition = 247;
	private int smileyBoxHeight = 80;
	private int smileyPictWidth = 79;
	public Texture smiley;

	// high scores window specific variables
	public Texture highScoreTitle;
	private Rect hsTimeGroupRect = new Rect(110f,108f,358f,50f);
	private Rect hsTimeTextRect = new Rect(5f,0,165f,40f);
	private Vector2 hsTimeButtonAnchor = new Vector2(159f,9);
	private Vector2 hsTimeButtonSize = new Vector2(90,28);
	private int hsTimeButtonSpacing = 5;
	private Vector2 hsNavButtonAnchor = new Vector2(65,335);
	/// <summary>
	/// Extra x offset that the high-score screen adds to its Previous and Next buttons, on top of
	/// the usual spacing, through the shift overload of createSpacedButton.
	/// </summary>
	private int hsNavShift = 75;
	private Vector2 hsNavButtonSize = new Vector2(120,42);
	private int hsNavButtonSpacing = 5;
	/// <summary>
	/// Frame holding the score list; hsOuterScroll is positioned inside it, not on the window.
	/// </summary>
	private Rect hsScrollGroup = new Rect(110f,155,358,175);
	/// <summary>
	/// Visible scroll area; the content inside it is 20 px narrower (305) to leave room for the
	/// always-on vertical scrollbar.
	/// </summary>
	private Rect hsOuterScroll = new Rect(13f,14,325,140);


	// level select window specific variables
	public Texture levelSelectTitle;
	private Vector2 lsNavButtonSize = new Vector2(150,42);
	private Vector2 lsNavButtonAnchor = new Vector2(210,330);
	private int lsNavButtonSpacing = 6;
	private Vector2 lsBlurbAnchor = new Vector2(100,110);
	private Vector2 lsBlurbSize = new Vector2(370,45);
	/// <summary>
	/// Negative spacing makes each level row start 35 px below the previous one while rows are 45
	/// px tall, so neighbouring rows overlap by 10 px.
	/// </summary>
	private int lsBlurbSpacing= -10;
	private Rect lsRatingRect = new Rect (8,5,75,25);
	private Rect lsLevelNameRect = new Rect (73,5,202,25);
	private Rect lsPlayButtonRect = new Rect (279,7,80,30);

	// character select window specific variables
	public Texture chooseACharacter;
	/// <summary>
	/// Every character toggle uses this size; only the anchors differ, so each character sits at
	/// its own position.
	/// </summary>
	private Vector2 characterBoxSize = new Vector2(140,140);
	private Vector2 puccaAnchor = new Vector2(156,185);
	private Vector2 garuAnchor = new Vector2(275,178);
	private Vector2 abyoAnchor = new Vector2(401,190);
	private Vector2 tobeAnchor = new Vector2(27,187);
	private Vector2 cacNavButtonSize = new Vector2(150,42);
	private Vector2 cacNavButtonAnchor = new Vector2(136,330);
	private int cacNavButtonSpacing = 6;
	/// <summary>
	/// Caption box that shows the current pick; it is drawn in the window's coordinates, above the
	/// row of characters.
	/// </summary>
	private Rect characterText = new Rect(180,115,200,60);

	// how to win window specific variables
	public Texture howToWin;
	private int howToWinBoxPosition = 120;
	private int howToWinHeight = 200;
	/// <summary>
	/// These three box anchors are relative to the how-to-win group, stepping 60 px down for boxes
	/// 50 px tall.
	/// </summary>
	private Vector2 box1Anchor = new Vector2(15,10);
	private int box1Height = 50;
	private Vector2 box2Anchor = new Vector2(15,70);
	private int box2Height = 50;
	private Vector2 box3Anchor = new Vector2(15,130);
	private int box3Height = 50;

	// high score window functionality
	private Vector2 scrollPosition;
	/// <summary>
	/// Chooses between the daily and all-time lists; the two toggles in DoHighScoreWindow keep it
	/// exactly one way or the other.
	/// </summary>
	private bool isTodayScores = true;

	// how to play functionality
	private int howToIndex = 0;
	
	
	// MAIN FUNCTIONALITY VARIABLES
	[HideInInspector]
	public string currentWindow= "titleWindow";
	/// <summary>
	/// Count of real score rows drawn in the last pass; the filler loop uses it to pad the list to
	/// 50 rows.
	/// </summary>
	private int numberOfScores;
	/// <summary>
	/// Must match, entry for entry, the string tests in DoHighScoreWindow that pick a score array;
	/// the index below walks it from 0 to 5.
	/// </summary>
	private string[] highScoreLevelArray = {"Race 1 Qualifier", "Race 1 Championship", "Race 2 Qualifier",
		"Race 2 Championship", "Race 3 Qualifier", "Race 3 Championship"};
	/// <summary>
	/// Kept between 0 and Length - 1 because the Previous and Next buttons are disabled at each
	/// end.
	/// </summary>
	private int highScoreLevelArrayIndex = 0;
	/// <summary>
	/// Slot order matches the LevelButton numbers 0 to 5; DoRaceSelectWindow overwrites every slot
	/// on each pass, so these starting values only matter before the first pass.
	/// </summary>
	private string[] ratingArray = {"Locked","Locked","Locked","Locked","Locked","Locked"};
	
	// character select functionality
	private bool isPuccaSelected = true;
	/// <summary>
	/// Four flags that mirror GameManager.characterChoice; the character screen keeps exactly one
	/// of them true after any toggle it handles.
	/// </summary>
	private bool isGaruSelected = false;
	private bool isTobeSelected = false;
	private bool isAbyoSelected = false;
	
	// race goal functionality
	private int trackGoalTime;
	/// <summary>
	/// Goal values copied from GameManager when a level is chosen; trackGoalTime is 0 for
	/// championships, which switches DoRaceGoalWindow to its win-the-race wording.
	/// </summary>
	private int trackSilverPoints;
	private int trackGoldPoints;
	/// <summary>
	/// Rebuilt on every pass of the race-goal screen from the goal fields, so they never go stale
	/// after a new level pick.
	/// </summary>
	private string bronzeText;
	private string silverText;
	private string goldText;
	
	//sound toggle
	public bool isMuteChecked = false;
	
    /// <summary>
    /// Cache for Instance(); filled on first lookup and cleared on quit.
    /// </summary>
    public static TitlesManager _instance;

	// Use this for initialization
	public IEnumerator Start() {

		// Seeds the character flags from the saved choice so the character screen opens with the
		// right toggle lit.
		isPuccaSelected = GameManager.characterChoice == CharacterType.Pucca;
		isGaruSelected = GameManager.characterChoice == CharacterType.Garu;
		isTobeSelected = GameManager.characterChoice == CharacterType.Tobe;
		isAbyoSelected = GameManager.characterChoice == CharacterType.Abyo;
		// On the title scene the menu is shown at once; during a race it is only set to the how-to
		// screen and stays hidden until Activate is called.
		if (RaceManager.Instance().inGame == false) {
			StartCoroutine(Activate());
		} else {
			currentWindow = "helpWindow";
		}
		// Waits one frame before reading the sound setting, so the toggle reflects the state
		// GameManager holds after that frame.
		yield return null;
		isMuteChecked = !GameManager.IsSoundOn();

	}

	// This function is called when we start
	public IEnumerator Activate () {
		// The animated path runs only during a race; on the title scene the menu simply appears at
		// full size.
		if (RaceManager.Instance().inGame == true) {
			float timeElapsed = 0f;
			float timeToActivate = 0.35f;
			visible = true;
			on = true;
			crumbOnActivate.Play();
			// Realtime clock, not Time.time, so the animation still advances when Time.timeScale
			// has been set to zero.
			float lastTime = Time.realtimeSinceStartup;
			while (timeElapsed < timeToActivate) {
				float currentTime = Time.realtimeSinceStartup;
				
				// Each frame counts as at least 0.02 s, so the 0.35 s animation takes at most 18
				// frames even if frames come faster than that.
				timeElapsed += Mathf.Max(currentTime - lastTime, 0.02f);
				lastTime = currentTime;
				// Scale runs from 0.01 toward one using the fraction timeElapsed / 0.35 through
				// Vector3x.Berp, and is then snapped to exactly one after the loop.
				guiScale = Vector3x.Berp(Vector3.one * 0.01f, Vector3.one, timeElapsed / timeToActivate);
				yield return null;
			}
			guiScale = Vector3.one;
			crumbOnActivated.Play();
		} else {
			visible = true;
			on = true;
			guiScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Mirror of Activate for the in-race case: controls are disabled at once by on = false, the
	/// scale shrinks over 0.35 s, and only then is the menu hidden.
	/// </summary>
	public IEnumerator Deactivate () {
		if (RaceManager.Instance().inGame == true) {
			float timeElapsed = 0f;
			float timeToActivate = 0.35f;
			visible = true;
			on = false;
			crumbOnDeactivate.Play();
			float lastTime = Time.realtimeSinceStartup;
			while (timeElapsed < timeToActivate) {
				float currentTime = Time.realtimeSinceStartup;

				timeElapsed += Mathf.Max(currentTime - lastTime, 0.02f);
				lastTime = currentTime;
				// Linear shrink; halfway through, 0.175 s in, each axis is about 0.505, so the
				// magnitude is about 0.87 and the fade in OnGUI is already partly transparent.
				guiScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.01f, timeElapsed / timeToActivate);
				yield return null;
			}
			guiScale = Vector3.one * 0.01f;
			visible = false;
		} else {
			visible = true;
			on = true;
			guiScale = Vector3.one;
		}
	}

	/// <summary>
	/// Redraws the whole menu on every GUI event; nothing is cached between passes apart from the
	/// class's fields.
	/// </summary>
	public void OnGUI ()
	{
		// If our level is not active, we should not draw anything
		if (!visible) {
			return;
		}
		GUI.enabled = on;
		GUI.skin = skin;
		// Ratio of screen size to the 560x380 reference canvas; a 1120x760 screen gives (2, 2, 1).
		Vector3 uiScale = new Vector3(Screen.width / 560f, Screen.height / 380f, 1f);
		GUI.matrix = Matrix4x4x.ScaleAtOrigin(Vector3.zero, uiScale);
		// Color.Lerp clamps its fraction to [0, 1]; full scale has magnitude about 1.73 and so
		// draws fully opaque, while 0.01 per axis gives about 0.017, which is almost invisible.
		GUI.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, guiScale.magnitude);
		// The group origin is worked out in integer screen pixels; on a 1120x760 screen it starts
		// at (160, 80).
		GUI.BeginGroup (new Rect(Screen.width / 2 - 400,Screen.height / 2 - 300,800,600));
		// These checks are independent ifs, but currentWindow holds one value, so at most one
		// screen is drawn; an unknown name draws only the empty group.
		if (currentWindow == "titleWindow") {
			windowRect = GUI.Window (windowID, windowRect, id => DoTitleWindow(), string.Empty, "titleframe");
		}
		if (currentWindow == "helpWindow")  {
			windowRect = GUI.Window (windowID, windowRect, id => DoHowToWindow(), string.Empty, "genericframe");
		}
		if (currentWindow == "highScoresWindow")  {
			windowRect = GUI.Window (windowID, windowRect, id => DoHighScoreWindow(), string.Empty, "genericframe");
		}
		if (currentWindow == "levelSelectWindow")  {
			windowRect = GUI.Window (windowID, windowRect, id => DoRaceSelectWindow(), string.Empty, "genericframe");
		}
		if (currentWindow == "characterSelectWindow")  {
			windowRect = GUI.Window (windowID, windowRect, id => DoCharacterSelectWindow(), string.Empty, "genericframe");
		}
		if (currentWindow == "raceGoalWindow") {
			windowRect = GUI.Window (windowID, windowRect, id => DoRaceGoalWindow(), string.Empty, "genericframe");
		}
		GUI.EndGroup();
	}
	
	//////////////////////////////////////////
	//
	// This is the main Title window functionality
	//
	//////////////////////////////////////////
	public IEnumerator SwitchScreen (string windowName) {
		// Score refresh starts before the wipe so the data can arrive while the transition plays.
		if (windowName == "highScoresWindow") {
			HighscoreManager.UpdateScores ();
		}
		// The wipe runs as a coroutine on the Wipe object itself; this coroutine only polls its
		// trigger flag each frame, so the old screen keeps drawing until the wipe reaches that
		// point.
		Wipe.Instance().StartCoroutine(Wipe.Instance().Create());
		while (!Wipe.Instance().trigger) {
			yield return null;
		}
		currentWindow = windowName;
	}
	
	// The typical title page.  Has How To, Play, and High Scores
	public void DoTitleWindow(){
		// All three buttons are always active and lead to the help, level-select and high-score
		// screens.
		if (createSpacedButton("How To", 0f, titleButtonAnchor, titleButtonSize, titleButtonSpacing, true)) {
			StartCoroutine(SwitchScreen("helpWindow"));
		}
		if (createSpacedButton("RACE", 1f, titleButtonAnchor, titleButtonSize, titleButtonSpacing, true)) {
			StartCoroutine(SwitchScreen("levelSelectWindow"));
		}
		if (createSpacedButton("Scores", 2f, titleButtonAnchor, titleButtonSize, titleButtonSpacing, true)) {
			StartCoroutine(SwitchScreen("highScoresWindow"));
		}
	}
	
	//////////////////////////////////////////
	//
	// This is the How to Win window screen functionality
	//
	//////////////////////////////////////////	
	public IEnumerator LoadRace() {
		// Same wait-for-wipe pattern as SwitchScreen, but when the trigger fires it hands off to
		// GameManager.LoadRace rather than changing screens.
		Wipe.Instance().StartCoroutine(Wipe.Instance().Create());
		while (!Wipe.Instance().trigger) {
			yield return null;
		}
		GameManager.LoadRace();
	}
	
	public void DoRaceGoalWindow () {
		
		if (createSpacedButton("Back", 0f, cacNavButtonAnchor, cacNavButtonSize, cacNavButtonSpacing, true)) {
			StartCoroutine(SwitchScreen("characterSelectWindow"));
		}
		if (createSpacedButton("Play!", 1f, cacNavButtonAnchor, cacNavButtonSize, cacNavButtonSpacing, true)) {
			StartCoroutine(LoadRace());
		}
		GUI.Box(new Rect(howToBoxAnchor,50,howToBoxWidth,40), howToWin, "helpgraphic");
		// A nonzero goal time means a qualifier; its texts state the time limit, while
		// championships need only a win and the points.
		if (trackGoalTime != 0) {	
			bronzeText = string.Format("Complete the race in less than {0} to unlock the championship and earn a bronze medal.", Utility.GetTimeString(trackGoalTime));
			// Point goals use the "n0" format, so 12500 shows with group separators and no
			// decimals, for example 12,500 under an English culture.
			silverText = string.Format("To earn a silver medal, complete the race in less than {0} and earn {1} points.", Utility.GetTimeString(trackGoalTime), trackSilverPoints.ToString("n0"));
			goldText = string.Format("To earn a gold medal, complete the race in less than {0} and earn {1} points.", Utility.GetTimeString(trackGoalTime), trackGoldPoints.ToString("n0"));
		} else {
			bronzeText = "Win the race to unlock the next course and earn a bronze medal.";
			silverText = string.Format("To earn a silver medal, win the race and earn {0} points or more.", trackSilverPoints.ToString("n0"));
			goldText = string.Format("To earn a gold medal, win the race and earn {0} points or more.", trackGoldPoints.ToString("n0"));
		}
		// The three medal boxes are placed relative to this group, 120 px down in the window.
		GUI.BeginGroup(new Rect(howToBoxAnchor,howToWinBoxPosition,howToBoxWidth,howToWinHeight), string.Empty, "box");
			GUI.Box (new Rect(box1Anchor.x,box1Anchor.y,howToBoxWidth-50,box1Height), bronzeText, "helptextcentered");
			GUI.Box (new Rect(box2Anchor.x,box2Anchor.y,howToBoxWidth-50,box2Height), silverText, "helptextcentered");
			GUI.Box (new Rect(box3Anchor.x,box3Anchor.y,howToBoxWidth-50,box3Height), goldText, "helptextcentered");
		GUI.EndGroup();
	}
	
	//////////////////////////////////////////
	//
	// This is the Character Select window screen functionality
	//
	//////////////////////////////////////////
	public void DoCharacterSelectWindow() {
		// Back returns to level select and Next moves on to the race-goal screen; the selection
		// itself is written to GameManager at once, not when Next is pressed.
		GUI.Box(new Rect(howToBoxAnchor,50,howToBoxWidth,40), chooseACharacter, "helpgraphic");
		if (createSpacedButton("Back", 0f, cacNavButtonAnchor, cacNavButtonSize, cacNavButtonSpacing, true)) {
			StartCoroutine(SwitchScreen("levelSelectWindow"));
		}
		if (createSpacedButton("Next", 1f, cacNavButtonAnchor, cacNavButtonSize, cacNavButtonSpacing, true)) {
			StartCoroutine(SwitchScreen("raceGoalWindow"));
		}


		// GUI.Toggle returns the new state, which is true for the selected character and for one
		// clicked this pass. Clicking the character that is already selected returns false, so the
		// branch is skipped and the pick stays. If a later toggle is clicked, the earlier selected
		// one still returns true first, but the later branch runs last and wins.
		if (GUI.Toggle(new Rect(puccaAnchor.x,puccaAnchor.y,characterBoxSize.x,characterBoxSize.y), isPuccaSelected, string.Empty, "Pucca")) {
			// The caption group is drawn only inside the branch for the selected character, so it
			// names whoever ends up picked.
			GUI.BeginGroup(characterText, string.Empty, "box");
			GUI.Box(new Rect(0,0,characterText.width - 8, characterText.height - 8), "Race With Pucca!", "headertext");
			GUI.EndGroup();
			isPuccaSelected = true;
			isGaruSelected = false;
			isAbyoSelected = false;
			isTobeSelected = false;
			GameManager.characterChoice = CharacterType.Pucca;
		}
		if (GUI.Toggle(new Rect(garuAnchor.x,garuAnchor.y,characterBoxSize.x,characterBoxSize.y), isGaruSelected, string.Empty, "Garu")) {
			GUI.BeginGroup(characterText, string.Empty, "box");
			GUI.Box(new Rect(0,0,characterText.width - 8, characterText.height - 8), "Race With Garu!", "headertext");
			GUI.EndGroup();
			isPuccaSelected = false;
			isGaruSelected = true;
			isAbyoSelected = false;
			isTobeSelected = false;
			GameManager.characterChoice = CharacterType.Garu;
		}
		if (GUI.Toggle(new Rect(abyoAnchor.x,abyoAnchor.y,characterBoxSize.x,characterBoxSize.y), isAbyoSelected, string.Empty, "Abyo")) {
			GUI.BeginGroup(characterText, string.Empty, "box");
			GUI.Box(new Rect(0,0,characterText.width - 8, characterText.height - 8), "Race With Abyo!", "headertext");
			GUI.EndGroup();
			isPuccaSelected = false;
			isGaruSelected = false;
			isAbyoSelected = true;
			isTobeSelected = false;
			GameManager.characterChoice = CharacterType.Abyo;
		}
		if (GUI.Toggle(new Rect(tobeAnchor.x,tobeAnchor.y,characterBoxSize.x,characterBoxSize.y), isTobeSelected, string.Empty, "Tobe")) {
			GUI.BeginGroup(characterText, string.Empty, "box");
			GUI.Box(new Rect(0,0,characterText.width - 8, characterText.height - 8), "Race With Tobe!", "headertext");
			GUI.EndGroup();
			isPuccaSelected = false;
			isGaruSelected = false;
			isAbyoSelected = false;
			isTobeSelected = true;
			GameManager.characterChoice = CharacterType.Tobe;
		}
	}
	
	//////////////////////////////////////////
	//
	// This is the Level Select window screen functionality
	//
	//////////////////////////////////////////
	public void DoRaceSelectWindow() {
		// Back is the only navigation here; choosing a level with a Play button moves on to
		// character select.
		GUI.Box(new Rect(howToBoxAnchor,50,howToBoxWidth,40), levelSelectTitle, "helpgraphic");
		if (createSpacedButton("Back", 0f, lsNavButtonAnchor, lsNavButtonSize, lsNavButtonSpacing, true)) {
			StartCoroutine(SwitchScreen("titleWindow"));
		}

		// Ratings are re-read from GameManager on every pass, so unlocks made elsewhere show up
		// without reopening the screen.
		ratingArray[0] = FindRating(GameManager.race1QualifierRating);
		ratingArray[1] = FindRating(GameManager.race1ChampionshipRating);
		ratingArray[2] = FindRating(GameManager.race2QualifierRating);
		ratingArray[3] = FindRating(GameManager.race2ChampionshipRating);
		ratingArray[4] = FindRating(GameManager.race3QualifierRating);
		ratingArray[5] = FindRating(GameManager.race3ChampionshipRating);

		// Each level button sets the race and the qualifier flag, then fills the goal fields read
		// by the race-goal screen. The screen change waits for the wipe, so these assignments
		// after StartCoroutine still land before that screen draws.
		if (LevelButton(0, "Cliffside Chaos\nQualifier", ratingArray[0], "Terrain 001")) {
			GameManager.raceChoice = RaceType.Race1;
			GameManager.isQualifier = true;
			StartCoroutine(SwitchScreen("characterSelectWindow"));
			// Qualifying times are cut to whole units by the int cast; championship branches set 0
			// instead.
			trackGoalTime = (int) GameManager.race1QualifyingTime;
			trackSilverPoints = GameManager.race1QualifierSilver;
			trackGoldPoints = GameManager.race1QualifierGold;			
		}
		if (LevelButton(1, "Cliffside Chaos\nChampionship", ratingArray[1], "Terrain 001")) {
			GameManager.raceChoice = RaceType.Race1;
			GameManager.isQualifier = false;
			StartCoroutine(SwitchScreen("characterSelectWindow"));
			trackGoalTime = 0;
			trackSilverPoints = GameManager.race1ChampionshipSilver;
			trackGoldPoints = GameManager.race1ChampionshipGold;
		}
		if (LevelButton(2, "Sooga Sunset Sprint\nQualifier", ratingArray[2], "Terrain 002")) {
			GameManager.raceChoice = RaceType.Race2;
			GameManager.isQualifier = true;
			StartCoroutine(SwitchScreen("characterSelectWindow"));
			trackGoalTime = (int) GameManager.race2QualifyingTime;
			trackSilverPoints = GameManager.race2QualifierSilver;
			trackGoldPoints = GameManager.race2QualifierGold;			
		}
		if (LevelButton(3, "Sooga Sunset Sprint\nChampionship", ratingArray[3], "Terrain 002")) {
			GameManager.raceChoice = RaceType.Race2;
			GameManager.isQualifier = false;
			StartCoroutine(SwitchScreen("characterSelectWindow"));
			trackGoalTime = 0;
			trackSilverPoints = GameManager.race2ChampionshipSilver;
			trackGoldPoints = GameManager.race2ChampionshipGold;
		}
		if (LevelButton(4, "Thunder Mountain Mayhem\nQualifier", ratingArray[4], "Terrain 003")) {
			GameManager.raceChoice = RaceType.Race3;
			GameManager.isQualifier = true;
			StartCoroutine(SwitchScreen("characterSelectWindow"));
			trackGoalTime = (int) GameManager.race3QualifyingTime;
			trackSilverPoints = GameManager.race3QualifierSilver;
			trackGoldPoints = GameManager.race3QualifierGold;			
		}
		if (LevelButton(5, "Thunder Mountain Mayhem\nChampionship", ratingArray[5], "Terrain 003")) {
			GameManager.raceChoice = RaceType.Race3;
			GameManager.isQualifier = false;
			StartCoroutine(SwitchScreen("characterSelectWindow"));
			trackGoalTime = 0;
			trackSilverPoints = GameManager.race3ChampionshipSilver;
			trackGoldPoints = GameManager.race3ChampionshipGold;
		}

	}
	/// <summary>
	/// Draws row "number" at y = 110 + 35 × number, so row 3 sits at 215. It returns true only on
	/// the frame Play is clicked on a row that is unlocked and fully streamed.
	/// </summary>
	public bool LevelButton (int number, string levelName, string trackRating, string levelNameToLoad) {
		
		if (trackRating == "Locked") {
			// Locked rows are drawn at half alpha through the global GUI.color.
			GUI.color = new Color (1, 1, 1, 0.5f);
		}
		
		GUI.BeginGroup (new Rect(lsBlurbAnchor.x,lsBlurbAnchor.y + ((lsBlurbSize.y+lsBlurbSpacing) * number),lsBlurbSize.x,lsBlurbSize.y), string.Empty, "box");

		// With web streaming, a scene can be unlocked but not yet downloaded; such rows show
		// progress instead of Play.
		bool levelLoadable = Application.CanStreamedLevelBeLoaded(levelNameToLoad);
		bool gotoLevel = false;
		if (levelLoadable || trackRating == "Locked") {
			// The rating string is used both as the text and as the style name, so the skin needs
			// styles named Locked, Unlocked, Bronze, Silver and Gold.
			GUI.Box (lsRatingRect, trackRating, trackRating);
		} else {
			GUI.Box (lsRatingRect, "Loading", trackRating);
		}
		GUI.Box(lsLevelNameRect, levelName, "helptextcentered");
		if (trackRating == "Locked") {
			GUI.Box(lsPlayButtonRect, "Locked", "disabledshortbutton");
		} else if (!levelLoadable){
			// Progress is a 0–1 fraction shown as a whole percent, so 0.427 displays as "43%"; the
			// button's return value is discarded, so clicking it does nothing.
			GUI.Button (lsPlayButtonRect, (Application.GetStreamProgressForLevel(levelNameToLoad)*100f).ToString("f0") + "%", "disabledshortbutton");
		} else {
			gotoLevel = GUI.Button (lsPlayButtonRect, "Play", "shortbutton2");
		}
		
		GUI.EndGroup();

		return gotoLevel;
	}


	/// <summary>
	/// Maps each Rating value to the text used for display, style lookup and the "Locked" tests in
	/// LevelButton.
	/// </summary>
	public string FindRating(Rating rating) {

		if (rating == Rating.Locked) {
			return "Locked";
		}
		if (rating == Rating.Unlocked) {
			return "Unlocked";
		}
		if (rating == Rating.Bronze) {
			return "Bronze";
		}
		if (rating == Rating.Silver) {
			return "Silver";
		}
		if (rating == Rating.Gold) {
			return "Gold";
		}
		// if no rating is applicable
		return null;
	}

	/// <summary>
	/// Also serves as the pause menu in a race: Quit is added, and Done hides the overlay through
	/// Deactivate instead of returning to the title screen.
	/// </summary>
	public void DoHowToWindow() {
		if (RaceManager.Instance().inGame == true) {
			if (GUI.Button(quitToMenuRect, "Quit To Menu", "shortbutton2")) {
				// Time scale is reset before loading because it carries over between scenes; left
				// at zero, the title scene would stay frozen.
				Time.timeScale = 1f;
				Application.LoadLevel ("Titles");
			}
		}
		if (createSpacedButton("Done", 0f, howToButtonAnchor, howToButtonSize, howToButtonSpacing, true)) {
			if (RaceManager.Instance().inGame == true) {
				StartCoroutine(Deactivate());
			} else {
				StartCoroutine(SwitchScreen("titleWindow"));
			}
		}
		GUI.Box(new Rect(howToBoxAnchor,50,howToBoxWidth,40), howToPlayTitle, "helpgraphic");
		// The old value is kept so that SetSoundOn runs only on the pass where the toggle actually
		// changes, not on every redraw.
		bool isMuteChanged = isMuteChecked;
		isMuteChecked = GUI.Toggle (muteRect, isMuteChecked, string.Empty, GUI.skin.FindStyle("mute"));
		if (isMuteChanged != isMuteChecked){
			GameManager.SetSoundOn(!isMuteChecked);
		}
		// Five pages, 0 to 4; Back is disabled on the first page and Next on the last, so the
		// index never leaves that range.
		switch (howToIndex) {
		case 0:
			HowToBlurb(goalBoxPosition,goalBoxHeight,"The goal is simple: be the first one to cross the finish to win the race!");
			GUI.Box(goalFlagRect, goalFlag, "helpgraphic");
			// create the character blurb
			GUI.BeginGroup(new Rect(howToBoxAnchor,characterBoxPosition,howToBoxWidth,characterBoxHeight), string.Empty, "box");
			GUI.Box(characterRect, characters, "helpgraphic");
			GUI.Box(characterTextRect, "Select your favorite character to race with:", "helptext");
			GUI.EndGroup();
			// create our next and back buttons
			createSpacedButton ("Back", 1f, howToButtonAnchor, howToButtonSize, howToButtonSpacing, false);
			if (createSpacedButton ("Next", 2f, howToButtonAnchor, howToButtonSize, howToButtonSpacing, true)) {
				howToIndex = 1;
			}
			break;
		case 1:
			HowToBlurb(coinBoxPosition,coinBoxHeight,coinPictWidth,"Collect coins for points!",coin);
			// create the powerups blurb
			GUI.BeginGroup(new Rect(howToBoxAnchor,powerupsBoxPosition,howToBoxWidth,powerupsBoxHeight), string.Empty, "box");
			GUI.Box(powerupsRect, powerups, "helpgraphic");
			GUI.Box(powerupsTextRect, "Collect special icons for added power-ups while racing!", "helptextcentered");
			GUI.EndGroup();
			if (createSpacedButton ("Back", 1f, howToButtonAnchor, howToButtonSize, howToButtonSpacing, true)) {
				howToIndex = 0;
			}
			if (createSpacedButton ("Next", 2f, howToButtonAnchor, howToButtonSize, howToButtonSpacing, true)) {
				howToIndex = 2;
			}
			break;
		case 2:
			HowToBlurb(arrowsBoxPosition, arrowsBoxHeight, arrowsPictWidth, "Use your arrow keys to steer down the mountain.", arrows);
			HowToBlurb(attackKeysBoxPosition, attackKeysHeight, attackPictWidth, "Hit D or F keys to swing left or right.", attackKeys);
			HowToBlurb(boostBoxPosition, boostBoxHeight, boostPictWidth, "Run over turbo pads for a speed burst.", boost);
			if (createSpacedButton ("Back", 1f, howToButtonAnchor, howToButtonSize, howToButtonSpacing, true)) {
				howToIndex = 1;
			}
			if (createSpacedButton ("Next", 2f, howToButtonAnchor, howToButtonSize, howToButtonSpacing, true)) {
				howToIndex = 3;
			}
			break;
		case 3:
			HowToBlurb(spaceBarBoxPosition,spaceBarBoxHeight,spaceBarPictWidth,"Use the spacebar key to brake.  It can help you take sharp turns.",spaceBar);
			HowToBlurb(rKeyBoxPosition,rKeyHeight,rKeyPictWidth,"Hold the R key to look behind you.",rKey);
			if (createSpacedButton ("Back", 1f, howToButtonAnchor, howToButtonSize, howToButtonSpacing, true)) {
				howToIndex = 2;
			}
			if (createSpacedButton ("Next", 2f, howToButtonAnchor, howToButtonSize, howToButtonSpacing, true)) {
				howToIndex = 4;
			}
			break;
		case 4:
			HowToBlurb(shiftKeyBoxPosition,shiftKeyBoxHeight,shiftKeyPictWidth,"Use the shift key to acitvate power-ups.",shiftKey);
			HowToBlurb(damageBoxPosition,damageBoxHeight,damagePictWidth,"Watch your damage meter! If it runs down to zero you’ll be stunned for a short time.", damage);
			HowToBlurb(smileyBoxPosition,smileyBoxHeight,smileyPictWidth,"The smiley people will help you get back on track if you lose your way.",smiley);
			if (createSpacedButton ("Back", 1f, howToButtonAnchor, howToButtonSize, howToButtonSpacing, true)) {
				howToIndex = 3;
			}
			createSpacedButton ("Next", 2f, howToButtonAnchor, howToButtonSize, howToButtonSpacing, false);
			break;
		}


	}
	
	//////////////////////////////////////////
	//
	// This is the High Score window screen functionality
	//
	//////////////////////////////////////////
	public void DoHighScoreWindow(){
		// Menu goes back to the title screen; the Previous and Next buttons step through the six
		// race boards.
		GUI.Box(new Rect(howToBoxAnchor,50,howToBoxWidth,40), highScoreTitle, "helpgraphic");
		if (createSpacedButton("Menu", 0f, hsNavButtonAnchor, hsNavButtonSize, hsNavButtonSpacing, true)) {
			StartCoroutine(SwitchScreen("titleWindow"));
		}
		bool decrementArrayIndex;
		// Previous is disabled at index 0, so the decrement can never go below the first board.
		if (highScoreLevelArrayIndex == 0) {
			decrementArrayIndex = false;
		} else {
			decrementArrayIndex = true;
		}
		if (createSpacedButton("Previous Race", 1f, hsNavButtonAnchor, hsNavButtonSize, hsNavButtonSpacing, hsNavShift, decrementArrayIndex)) {
			highScoreLevelArrayIndex--;
		}
		bool incrementArrayIndex;
		// Next is disabled on the last board, index 5, so the increment never runs past the end of
		// highScoreLevelArray.
		if (highScoreLevelArrayIndex == highScoreLevelArray.Length - 1) {
			incrementArrayIndex = false;
		} else {
			incrementArrayIndex = true;
		}
		if (createSpacedButton("Next Race", 2f, hsNavButtonAnchor, hsNavButtonSize, hsNavButtonSpacing, hsNavShift, incrementArrayIndex)) {
			highScoreLevelArrayIndex++;
		}
		
		// Top banner groups the high score timeframe and title
		GUI.BeginGroup(hsTimeGroupRect, string.Empty, "box");
		GUI.Label(hsTimeTextRect, highScoreLevelArray[highScoreLevelArrayIndex], "headertext");
		
		// pair of toggles
		if (GUI.Toggle(new Rect(hsTimeButtonAnchor.x,hsTimeButtonAnchor.y, hsTimeButtonSize.x, hsTimeButtonSize.y), isTodayScores, "Today", "shortbutton")) {
			isTodayScores = true;
		}
		if (GUI.Toggle(new Rect(hsTimeButtonAnchor.x+hsTimeButtonSize.x+hsTimeButtonSpacing,hsTimeButtonAnchor.y, hsTimeButtonSize.x, hsTimeButtonSize.y), !isTodayScores, "All Time", "shortbutton")) {
			isTodayScores = false;
		}
		
		GUI.EndGroup ();
		
		// high score scrollbox
		GUI.BeginGroup (hsScrollGroup, string.Empty, "box");
		
		// Content height 1000 fits exactly 50 rows of 20 px, the fixed list length this screen
		// pads to.
		scrollPosition = GUI.BeginScrollView (hsOuterScroll, scrollPosition, new Rect (0,0,hsOuterScroll.width-20,1000), false, true);
		
		// create all the score items first to reinforce that they will be a variable number (max 50)
		int i = 0;
		// The board name chooses one of twelve arrays, daily or all-time for each race; row i goes
		// at y = 20 × i with rank i + 1.
		if (highScoreLevelArray[highScoreLevelArrayIndex] == "Race 1 Qualifier"){
			if (isTodayScores == true) {
				numberOfScores = HighscoreManager.instance.race1QualifierDailyScores.Length;
				for (i=0;
					i < numberOfScores;
					i++) {
					createHighScoreBlurb(i,(i+1).ToString(), HighscoreManager.instance.race1QualifierDailyScores[i].name, HighscoreManager.instance.race1QualifierDailyScores[i].score.ToString());
				}
			} else if (isTodayScores == false) {
				numberOfScores = HighscoreManager.instance.race1QualifierAlltimeScores.Length;
				for (i=0;
					i < numberOfScores;
					i++) {
					createHighScoreBlurb(i,(i+1).ToString(), HighscoreManager.instance.race1QualifierAlltimeScores[i].name, HighscoreManager.instance.race1QualifierAlltimeScores[i].score.ToString());
				}
			}
		} else if (highScoreLevelArray[highScoreLevelArrayIndex] == "Race 1 Championship"){
			if (isTodayScores == true) {
				numberOfScores = HighscoreManager.instance.race1ChampionshipDailyScores.Length;
				for(i=0; 
					i < numberOfScores;
					i++) {
					createHighScoreBlurb(i,(i+1).ToString(), HighscoreManager.instance.race1ChampionshipDailyScores[i].name, HighscoreManager.instance.race1ChampionshipDailyScores[i].score.ToString());
				}
			} else if (isTodayScores == false) {
				numberOfScores = HighscoreManager.instance.race1ChampionshipAlltimeScores.Length;
				for(i=0; 
					i < numberOfScores;
					i++) {
					createHighScoreBlurb(i,(i+1).ToString(), HighscoreManager.instance.race1ChampionshipAlltimeScores[i].name, HighscoreManager.instance.race1ChampionshipAlltimeScores[i].score.ToString());
				}
			}
		} else if (highScoreLevelArray[highScoreLevelArrayIndex] == "Race 2 Qualifier"){
			if (isTodayScores == true) {
				numberOfScores = HighscoreManager.instance.race2QualifierDailyScores.Length;
				for(i=0; 
					i < numberOfScores;
					i++) {
					createHighScoreBlurb(i,(i+1).ToString(), HighscoreManager.instance.race2QualifierDailyScores[i].name, HighscoreManager.instance.race2QualifierDailyScores[i].score.ToString());
				}
			} else if (isTodayScores == false) {
				numberOfScores = HighscoreManager.instance.race2QualifierAlltimeScores.Length;
				for(i=0; 
					i < numberOfScores;
					i++) {
					createHighScoreBlurb(i,(i+1).ToString(), HighscoreManager.instance.race2QualifierAlltimeScores[i].name, HighscoreManager.instance.race2QualifierAlltimeScores[i].score.ToString());
				}
			}
		} else if (highScoreLevelArray[highScoreLevelArrayIndex] == "Race 2 Championship"){
			if (isTodayScores == true) {
				numberOfScores = HighscoreManager.instance.race2ChampionshipDailyScores.Length;
				for(i=0; 
					i < numberOfScores;
					i++) {
					createHighScoreBlurb(i,(i+1).ToString(), HighscoreManager.instance.race2ChampionshipDailyScores[i].name, HighscoreManager.instance.race2ChampionshipDailyScores[i].score.ToString());
				}
			} else if (isTodayScores == false) {
				numberOfScores = HighscoreManager.instance.race2ChampionshipAlltimeScores.Length;
				for(i=0; 
					i < numberOfScores;
					i++) {
					createHighScoreBlurb(i,(i+1).ToString(), HighscoreManager.instance.race2ChampionshipAlltimeScores[i].name, HighscoreManager.instance.race2ChampionshipAlltimeScores[i].score.ToString());
				}
			}
		} else if (highScoreLevelArray[highScoreLevelArrayIndex] == "Race 3 Qualifier"){
			if (isTodayScores == true) {
				numberOfScores = HighscoreManager.instance.race3QualifierDailyScores.Length;
				for(i=0; 
					i < numberOfScores;
					i++) {
					createHighScoreBlurb(i,(i+1).ToString(), HighscoreManager.instance.race3QualifierDailyScores[i].name, HighscoreManager.instance.race3QualifierDailyScores[i].score.ToString());
				}
			} else if (isTodayScores == false) {
				numberOfScores = HighscoreManager.instance.race3QualifierAlltimeScores.Length;
				for(i=0; 
					i < numberOfScores;
					i++) {
					createHighScoreBlurb(i,(i+1).ToString(), HighscoreManager.instance.race3QualifierAlltimeScores[i].name, HighscoreManager.instance.race3QualifierAlltimeScores[i].score.ToString());
				}
			}
		} else if (highScoreLevelArray[highScoreLevelArrayIndex] == "Race 3 Championship"){
			if (isTodayScores == true) {
				numberOfScores = HighscoreManager.instance.race3ChampionshipDailyScores.Length;
				for(i=0; 
					i < numberOfScores;
					i++) {
					createHighScoreBlurb(i,(i+1).ToString(), HighscoreManager.instance.race3ChampionshipDailyScores[i].name, HighscoreManager.instance.race3ChampionshipDailyScores[i].score.ToString());
				}
			} else if (isTodayScores == false) {
				numberOfScores = HighscoreManager.instance.race3ChampionshipAlltimeScores.Length;
				for(i=0; 
					i < numberOfScores;
					i++) {
					createHighScoreBlurb(i,(i+1).ToString(), HighscoreManager.instance.race3ChampionshipAlltimeScores[i].name, HighscoreManager.instance.race3ChampionshipAlltimeScores[i].score.ToString());
				}
			}
		}
		// Pads the list out to 50 rows; with 12 scores this draws 38 filler rows starting at y =
		// 240. It draws none once there are 50 or more scores.
		for(i=0; 
			i < 50-numberOfScores;
			i++) {
			GUI.BeginGroup(new Rect(0f,20*i+20f*numberOfScores,hsOuterScroll.width-20,20f),
			                         string.Empty, "highscorebackground");
			string highScoreLoader = "--Empty--";
			// Filler rows read "--Loading--" until HighscoreManager reports Loaded, and
			// "--Empty--" after that.
			if (!HighscoreManager.instance.Loaded) {
				highScoreLoader = "--Loading--";
			}
			GUI.Box(new Rect((hsOuterScroll.width-20)*.1f,0,(hsOuterScroll.width-20)*.6f,20), highScoreLoader,
			        "highscore");
			GUI.EndGroup();
		}
		
		GUI.EndScrollView();
		
		GUI.EndGroup();
	}

	/// <summary>
	/// Three columns across the 305 px content width: rank takes 10% (30.5 px), name 60% (183 px)
	/// from x 30.5, and score 30% (91.5 px) from x 213.5.
	/// </summary>
	public void createHighScoreBlurb(int iteration, string place, string name, string score) {
		GUI.BeginGroup(new Rect(0f,20*iteration,hsOuterScroll.width-20,20f),
		                         string.Empty, "highscorebackground");
		// the carat area, it is always at 10% of the maximum viewing space (30 - 20 for scroll bar / 325)
		GUI.Box(new Rect(0,0,(hsOuterScroll.width-20)*.1f,20), place,
		        "highscore");
		GUI.Box(new Rect((hsOuterScroll.width-20)*.1f,0,(hsOuterScroll.width-20)*.6f,20), name,
		        "highscore");
		GUI.Box(new Rect((hsOuterScroll.width-20)*.7f,0,(hsOuterScroll.width-20)*.3f,20), score,
		        "highscoreleft");
		GUI.EndGroup();
		
	}


	/// <summary>
	/// Lays buttons in a row: x = anchor.x + (width + spacing) × index, so the third title button
	/// (index 2) sits at 49 + 156 × 2 = 361. When inactive, it draws the button in the disabled
	/// style and throws away the click.
	/// </summary>
	public bool createSpacedButton (string title, float index, Vector2 buttonAnchor, Vector2 buttonSize, float buttonSpacing, bool isActive) { 
		float x = buttonAnchor.x + (buttonSize.x + buttonSpacing)*index;
		bool isPressed = false;
		if (isActive) {
			isPressed = GUI.Button (new Rect(x, buttonAnchor.y, buttonSize.x, buttonSize.y), title);
		} else {
			GUI.Button (new Rect(x, buttonAnchor.y, buttonSize.x, buttonSize.y), title, "disabledbutton");
		}
		return isPressed;
	}
	
	/// <summary>
	/// Same layout plus a fixed shift; the high-score Previous button lands at 65 + 125 × 1 + 75 =
	/// 265. When inactive it draws a plain Box, which cannot be clicked at all.
	/// </summary>
	public bool createSpacedButton (string title, float index, Vector2 buttonAnchor, Vector2 buttonSize, float buttonSpacing, float shift, bool isActive) { 
		float x = buttonAnchor.x + (buttonSize.x + buttonSpacing)*index;
		bool isPressed = false;
		if (isActive) {
			isPressed = GUI.Button (new Rect(x + shift, buttonAnchor.y, buttonSize.x, buttonSize.y), title);
		} else {
			GUI.Box (new Rect(x + shift, buttonAnchor.y, buttonSize.x, buttonSize.y), title, "disabledbutton");
		}
		return isPressed;
	}
	
		
	/// <summary>
	/// Puts text on the left and the picture on the right of a full-width box. For the coin blurb
	/// (width 49, height 71), the text is 277 × 43 at x 15, and the picture is 49 × 51 at x 289,
	/// leaving a 20 px right margin.
	/// </summary>
	public void HowToBlurb (float blurbPosition, float blurbHeight, float pictureWidth, string message, Texture picture) {
		GUI.BeginGroup(new Rect(howToBoxAnchor,blurbPosition,howToBoxWidth,blurbHeight), string.Empty, "box");
		GUI.Box (new Rect(15,10,howToBoxWidth-pictureWidth-32,blurbHeight-28), message, "helptext");
		GUI.Box (new Rect(howToBoxWidth - pictureWidth-20,8,pictureWidth,blurbHeight-20), picture, "helpgraphic");
		GUI.EndGroup();
	}

	/// <summary>
	/// Text-only version: the text is centred and inset 30 px, with width 358 − 68 = 290 and height
	/// blurbHeight − 28.
	/// </summary>
	public void HowToBlurb (float blurbPosition, float blurbHeight, string message) {
		GUI.BeginGroup(new Rect(howToBoxAnchor,blurbPosition,howToBoxWidth,blurbHeight), string.Empty, "box");
		GUI.Box (new Rect(30,10,howToBoxWidth-28-40,blurbHeight-28), message, "helptextcentered");
		GUI.EndGroup();
	}

    /// <summary>
    /// Lazy scene lookup. Unity's overloaded bool test also treats a destroyed instance as missing,
    /// so a stale cache triggers a fresh search. When none is found it logs an error and returns
    /// null.
    /// </summary>
    public static TitlesManager Instance()
    {
        if (!_instance)
        {
            _instance = (TitlesManager)FindObjectOfType(typeof(TitlesManager));
            if (!_instance)
                Debug.LogError("There must be one TitlesManager script in the scene.");
        }

        return _instance;
    }

    /// <summary>
    /// Clears the static cache so that a run started again in the editor does not reuse a reference
    /// from the previous session.
    /// </summary>
    public void OnApplicationQuit()
    {
        _instance = null;
    }
	
	public void Main (){
	}
}
