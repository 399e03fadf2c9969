/*
 * Defines the finite-state-machine states for the in-game GUI screens (HUD, pause, level
 * completed, unlock, game over, game completed, options) and the main menu, plus a level settings
 * component and a numeric text display. Each GUI state's constructor builds a scene wrapper that
 * is given the state's OnInit as callback, and builds the Transitions it may take. OnInit then
 * finds named scene objects and wires button actions either to handler methods or straight to a
 * transition on a state group. Handlers queue transitions on the parent group, or on its parent
 * for moves between GameFSM and MenuFSM. State is shared through static fields: SelraVanFSM.appFSM
 * game values, GameFSM.gamePaused, and MenuFSM.entryPoint, which game over and game completed set
 * before leaving so MenuEntryPointState can pick the first menu screen.
 */
using System;
using UnityEngine;

using AppFSM;

//-----------------------------//
//---- Generic Game States ----//
//-----------------------------//

public class IngameGUI : GuiSceneState {
	
	/// <summary>
	/// Full travel of the time bar in local x units; OnUpdate divides it by gameTimerLimit, so the
	/// bar has moved exactly this far when gameTimer reaches the limit.
	/// </summary>
	private const float TIME_BAR_SCALE_VALUE = 10.70f;
	
	/// <summary>
	/// A CALL transition, paired with the RETURN transition that IngamePause takes on resume.
	/// </summary>
	private Transition toPause;
	
	/// <summary>
	/// The counters and the time bar may still be null after OnInit; OnUpdate keeps looking them up
	/// until they are found.
	/// </summary>
	private InGameValueDisplay lifeCounter;
	private InGameValueDisplay progressCounter;
	private GameObject timeBar;
	
	
	/// <summary>
	/// Recomputed on every update from the current timer limit rather than cached once.
	/// </summary>
	private float gameTimerScale;
	/// <summary>
	/// Starts true, so the first OnCocconePressed calls onDeath and the second calls reset,
	/// alternating from then on.
	/// </summary>
	private bool cocconeFlag = true;
	
	public IngameGUI(string name) : base(name)
	{
		// Load Wrapper
		sceneWrapper = new IngameMenuSceneWrapper("InGameGuiMain", OnInit, false);		
		
		// Transition
		toPause = new Transition(null, "InGamePause", TransitionType.CALL);
	}	
	
	// Init State
	override public void OnInit()
	{
		// Base init runs first, before the scene root is set.
		base.OnInit(); 
		
		// Fill Objects
		sceneWrapper.SetSceneRoot( GameObject.Find("InGameGuiMainRoot") );
		// GameObject.Find returns null when no such object exists, so these two lookups need
		// LifeValue and ProgressValue present when OnInit runs.
		lifeCounter = GameObject.Find("LifeValue").GetComponent<InGameValueDisplay>();
		progressCounter = GameObject.Find("ProgressValue").GetComponent<InGameValueDisplay>();
		
		// More than one object tagged EditorOnly is taken as a sign that an earlier in-game GUI is
		// still loaded; this is only logged and init carries on.
		GameObject[] objs = GameObject.FindGameObjectsWithTag("EditorOnly");
		if (objs.Length >1) {
			Debug.Log("ERROR: Previous InGameGui object not destroyed.");
		}
		
		timeBar = GameObject.Find("TimeBar");
		
		// Set Buttons
		ForgeTwoStateButton button = GameObject.Find("PauseButton").GetComponent<ForgeTwoStateButton>();
		// Releasing the pause button runs OnPausePressed, which queues toPause on the parent
		// group.
		button.releasedAction = new ForgeDelegateAction(this.OnPausePressed);
		sceneWrapper.AddGuiElement(button);
		
		// Logs true or false for each lookup so a missing scene object shows up in the log.
		Debug.Log("InGameGUI objects: life = "+(lifeCounter!=null)+", progress = "+(progressCounter!=null)+", bar = "+(timeBar!=null)+", pause = "+(button!=null));
	}
	
	
	// TESTING
	public void OnCocconePressed()
	{
		Debug.Log("Coccone");
		
		if (cocconeFlag) {
			// Passes the player's current position as both arguments to onDeath.
			GameFSM.getGameCamera().onDeath(GameFSM.gamePlayState.Player.transform.position, GameFSM.gamePlayState.Player.transform.position);
			cocconeFlag = false;
		}
		else {
			GameFSM.getGameCamera().reset();
			cocconeFlag = true;
		}
		
	}
	
	
	public void OnPausePressed()
	{
		// Only queues the transition; the parent group carries it out, not this call.
		parent.AddTransition(toPause);
	}
	
	
	override public void OnUpdate()
	{
		base.OnUpdate();
		
		// Until TimeBar is found it is searched for on every update; the bar is not moved on the
		// frame it is found.
		if (timeBar == null) {
			timeBar = GameObject.Find("TimeBar");
		}
		else {
			// Time Bar
			gameTimerScale = TIME_BAR_SCALE_VALUE / SelraVanFSM.appFSM.gameTimerLimit;
			// A zero or negative timer pins the bar at x = 0. Example: limit 120 and timer 60 give
			// a scale of 10.70 / 120 ≈ 0.0892 and an offset of about 5.35.
			float timerDisplay = (SelraVanFSM.appFSM.gameTimer> 0.0f) ? (SelraVanFSM.appFSM.gameTimer * gameTimerScale) : (0.0f);
			// The offset is negated so the bar slides left as the timer grows; y and z are kept as
			// they are.
			timeBar.transform.localPosition = new Vector3(-timerDisplay, timeBar.transform.localPosition.y, timeBar.transform.localPosition.z);
		}
					
		// The null check on the Find result keeps GetComponent from being called on a missing
		// object while the counter is still unresolved.
		if (lifeCounter == null) {
			GameObject lifeValue = GameObject.Find("LifeValue");
			if (lifeValue != null) lifeCounter = lifeValue.GetComponent<InGameValueDisplay>();
		}
		else {
			// Life number
			lifeCounter.targetValue = SelraVanFSM.appFSM.remainingLives;
		}
		
		if (progressCounter == null) {
			GameObject progressValue = GameObject.Find("ProgressValue");
			if (progressValue != null) progressCounter = progressValue.GetComponent<InGameValueDisplay>();
		}
		else {
			// Progress number
			progressCounter.targetValue = Mathf.RoundToInt(SelraVanFSM.appFSM.levelProgress);
		}
				
	}
	
	
	/// <summary>
	/// The cast is needed because sceneWrapper is declared with the base wrapper type.
	/// </summary>
	public void KeepUntilNextSceneLoaded(bool keep)
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(keep);
	}
	
	override public bool OnConsumeInput (InputEvent e)
	{
		// Deactivate transitions of substates with swipes 
		// (it should be refactorized in a better way by changing the State class so
		// the inputEvent doesnt leave AFTER being consumed, but within it)
		if (e is SwipeEvent) {
			// Returning false means this state does not consume the swipe.
			return false;
		}
		
		return base.OnConsumeInput(e);
	} 
	
}


/// <summary>
/// Pause screen, reached by the CALL from IngameGUI; it sets GameFSM.gamePaused on entry, and of
/// its handlers only resume clears it.
/// </summary>
public class IngamePause : GuiSceneState {
    
	private Transition resumeLevel;
	private Transition restartLevel;
	private Transition exitLevel;
	private Transition gotoOption;
	
	
	public IngamePause(string name) : base(name)
	{
		// Load Wrapper
		sceneWrapper = new IngameMenuSceneWrapper("InGameGuiPause", OnInit, false);
		
		// Transitions
		resumeLevel = new Transition(name, null, TransitionType.RETURN);
		// These three TAILCALL transitions replace the pause state with a confirm or options
		// screen instead of returning.
		restartLevel = new Transition(name, "ConfirmRestartFromPause", TransitionType.TAILCALL);
		gotoOption = new Transition(name, "IngameOptions", TransitionType.TAILCALL);
		exitLevel = new Transition(name, "ConfirmExit", TransitionType.TAILCALL);
	}
	
	
	public override void OnEntry()
	{
		base.OnEntry();
		
		GameFSM.gamePaused = true;
	}
	
	// Init State
	override public void OnInit()
	{
		base.OnInit();  // always call parents init first
		
		// Fill Objects
		sceneWrapper.SetSceneRoot( GameObject.Find("InGameGuiPauseRoot") );
		
		// Set Buttons
		ForgeTwoStateButton button;
		
		button = GameObject.Find("ResumeButton").GetComponent<ForgeTwoStateButton>();
		// Each button's release runs the matching handler below; a button is also added to the
		// wrapper with AddGuiElement.
		button.releasedAction = new ForgeDelegateAction(this.OnResumePressed);
		sceneWrapper.AddGuiElement(button);
		
		button = GameObject.Find("RestartButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnRestartPressed);
		sceneWrapper.AddGuiElement(button);
		
		button = GameObject.Find("OptionButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnOptionPressed);
		sceneWrapper.AddGuiElement(button);
		
		button = GameObject.Find("ExitButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnExitPressed);
		sceneWrapper.AddGuiElement(button);
	}
	
	public void OnResumePressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(false);
    	// Resume passes false to KeepUntilNextSceneLoaded, unlike the other three handlers, then
    	// takes the RETURN transition back to the caller.
    	parent.AddTransition(resumeLevel);
		
		// Cleared after the transition is queued, within the same call.
		GameFSM.gamePaused = false;
	}
	
	public void OnRestartPressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
    	parent.AddTransition(restartLevel);
	}
	
	public void OnOptionPressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
    	parent.AddTransition(gotoOption);
	}
	
	public void OnExitPressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
    	parent.AddTransition(exitLevel);
	}
}
/// <summary>
/// Level completed screen; pressing Fire1 returns to the caller, unpauses the game and switches
/// back to the game music.
/// </summary>
public class IngameCompleted : GuiSceneState {
    
	private Transition resumeLevel;
	
	
	public IngameCompleted(string name) : base(name)
	{
		// Load Wrapper
		sceneWrapper = new IngameMenuSceneWrapper("InGameLevelCompleted", OnInit, false);
		
		// Transitions
		resumeLevel = new Transition(name, null, TransitionType.RETURN);
	}
	
	
	public override void OnEntry()
	{
		base.OnEntry();
	}
	
	// Init State
	override public void OnInit()
	{
		base.OnInit();  // always call parents init first
		
		// Fill Objects
		sceneWrapper.SetSceneRoot( GameObject.Find("InGameLevelCompletedRoot") );
	}
	
	/// <summary>
	/// Public and static, so it is read without an instance; it is true from the Fire1 press until
	/// this state's OnExit clears it.
	/// </summary>
	public static bool oneTimeShoot=false;
	/// <summary>
	/// Does not call base.OnUpdate. Input.GetButton is true on every frame the button is held, not
	/// just the frame it is pressed.
	/// </summary>
	public override void OnUpdate()
	{
		if (Input.GetButton("Fire1"))
		{
			parent.AddTransition(resumeLevel);
			
			GameFSM.gamePaused = false;
			
        	oneTimeShoot=true;
		
			SelraVanFSM.musicHandler.SetCurrentMusic(AppSettings.MUSIC_GAME);
		}
	}
	
	
		public override void OnExit()
	{
		base.OnExit();
		oneTimeShoot=false;
	}
	
}
/// <summary>
/// Unlock screen shown during play; it sets GameFSM.gamePaused on entry and offers moving to
/// Loading or to the exit confirmation.
/// </summary>
public class IngameUnlock : GuiSceneState {
	
    
	private Transition Unlock;
	private Transition exitLevel;
	
	public IngameUnlock(string name) : base(name) {
		// Load Wrapper
		sceneWrapper = new IngameMenuSceneWrapper("InGameGuiUnlock", OnInit, false);
		
		// Transitions
		Unlock = new Transition(name, "Loading", TransitionType.TAILCALL);
		exitLevel = new Transition(name, "ConfirmExit", TransitionType.TAILCALL);
	}
	
	
	public override void OnEntry() {
		base.OnEntry();
		GameFSM.gamePaused = true;
	}
	
	// Init State
	override public void OnInit() {
		base.OnInit();  // always call parents init first
		
		// Fill Objects
		sceneWrapper.SetSceneRoot( GameObject.Find("InGameGuiUnlockRoot") );
		
		// Set Buttons
		ForgeTwoStateButton button;
		
		button = GameObject.Find("UnlockButton").GetComponent<ForgeTwoStateButton>();
		// The unlock button queues the Unlock transition on the parent directly through
		// ForgeFsmTransitionAction, with no handler method in between.
		button.releasedAction = new ForgeFsmTransitionAction(parent, Unlock);
		sceneWrapper.AddGuiElement(button);
		
		button = GameObject.Find("ExitButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnExitPressed);
		sceneWrapper.AddGuiElement(button);
	}
	
	public void OnUnlockPressed() {
		Debug.Log("Unlock");
	}
	
	public void OnExitPressed() {
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
    	parent.AddTransition(exitLevel);
	}
}

/// <summary>
/// Game over screen; it shows the reached level and the kill count, and offers replay, the gallery,
/// or the main menu.
/// </summary>
public class IngameGameOver : GuiSceneState {
	
    private Transition replayLevel;
	private Transition gotoMenuFSM;
	
	private InGameValueDisplay maxLevel;
	private InGameValueDisplay killCount;
	
	private bool guiInited;
	
	public IngameGameOver(string name) : base(name)
	{
		// Load Wrapper
		sceneWrapper = new IngameMenuSceneWrapper("InGameGuiGameOver", OnInit, false);
		
		// Transitions
		replayLevel = new Transition("GamePlay", "GamePlay", TransitionType.TAILCALL);
		gotoMenuFSM = new Transition("GameFSM", "MenuFSM", TransitionType.TAILCALL);
		
	}
	
	// Init State
	override public void OnInit()
	{
		base.OnInit();  // always call parents init first
		
		// Fill Objects
		sceneWrapper.SetSceneRoot( GameObject.Find("InGameGuiGameOverRoot") );
		
		// Set Buttons
		ForgeTwoStateButton button;
		
		button = GameObject.Find("ReplayButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnReplayPressed);
		sceneWrapper.AddGuiElement(button);
		
		button = GameObject.Find("GalleryButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnGalleryPressed);
		sceneWrapper.AddGuiElement(button);
		
		button = GameObject.Find("HomeButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnExitPressed);
		sceneWrapper.AddGuiElement(button);
		
		// The value displays are filled on the first OnUpdate after init, not here; this flag
		// makes that happen once per init.
		guiInited = false;
	}
	
	override public void OnUpdate()
	{
		base.OnUpdate();
		
		if (!guiInited)
		{
			// Fill Objects
			maxLevel = GameObject.Find("MaxLevelValue").GetComponent<InGameValueDisplay>();
			// Caps the displayed level at 16; for example, a currentLevel of 20 shows 16.
			maxLevel.targetValue = (SelraVanFSM.appFSM.currentLevel > 16)? 16 : SelraVanFSM.appFSM.currentLevel;
			
			killCount = GameObject.Find("KilledEnemiesValue").GetComponent<InGameValueDisplay>();
			killCount.targetValue = SelraVanFSM.appFSM.gameKilledEnemies;
			
			guiInited = true;
		}
			
		
	}
	
	public void OnReplayPressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(false);
		// The game is restarted before the replay transition is queued.
		GameFSM.gamePlayState.restartGame();
		parent.AddTransition(replayLevel);
	}
	
	public void OnGalleryPressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
		// Must be set before the transition, because MenuEntryPointState.OnEntry reads it when
		// MenuFSM is entered; Gallery leads to ExtrasMenu.
		MenuFSM.entryPoint = MenuEntryPoint.Gallery;
		// Queued on the grandparent, the group one level above the one holding this state, because
		// the transition swaps GameFSM for MenuFSM.
		parent.GetParent().AddTransition(gotoMenuFSM);
	}
	
	public void OnExitPressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
		MenuFSM.entryPoint = MenuEntryPoint.MainMenu;
		parent.GetParent().AddTransition(gotoMenuFSM);
	}
}


/// <summary>
/// Game completed screen; it behaves like IngameGameOver but shows only the kill count and uses its
/// own GUI scene.
/// </summary>
public class IngameGameCompleted : GuiSceneState {
	
    private Transition replayLevel;
	private Transition gotoMenuFSM;
	
	InGameValueDisplay killCount;
	
	private bool guiInited;
	
	public IngameGameCompleted(string name) : base(name)
	{
		// Load Wrapper
		sceneWrapper = new IngameMenuSceneWrapper("InGameGuiGameCompleted", OnInit, false);
		
		// Transitions
		replayLevel = new Transition("GamePlay", "GamePlay", TransitionType.TAILCALL);
		gotoMenuFSM = new Transition("GameFSM", "MenuFSM", TransitionType.TAILCALL);
		
	}
	
	// Init State
	override public void OnInit()
	{
		base.OnInit();  // always call parents init first
		
		// Fill Objects
		sceneWrapper.SetSceneRoot( GameObject.Find("InGameGuiGameCompletedRoot") );
		
		// Set Buttons
		ForgeTwoStateButton button;
		
		button = GameObject.Find("ReplayButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnReplayPressed);
		sceneWrapper.AddGuiElement(button);
		
		button = GameObject.Find("GalleryButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnGalleryPressed);
		sceneWrapper.AddGuiElement(button);
		
		button = GameObject.Find("HomeButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnExitPressed);
		sceneWrapper.AddGuiElement(button);
		
		guiInited = false;
	}
	
	override public void OnUpdate()
	{
		base.OnUpdate();
		
		if (!guiInited)
		{
			// Fill Objects
			killCount = GameObject.Find("KilledEnemiesValue").GetComponent<InGameValueDisplay>();
			// Filled once, on the first update after OnInit, as in IngameGameOver.
			killCount.targetValue = SelraVanFSM.appFSM.gameKilledEnemies;
			
			guiInited = true;
		}
			
		
	}
	
	public void OnReplayPressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(false);
		GameFSM.gamePlayState.restartGame();
		parent.AddTransition(replayLevel);
	}
	
	public void OnGalleryPressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
		MenuFSM.entryPoint = MenuEntryPoint.Gallery;
		parent.GetParent().AddTransition(gotoMenuFSM);
	}
	
	public void OnExitPressed()
	{
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
		MenuFSM.entryPoint = MenuEntryPoint.MainMenu;
		parent.GetParent().AddTransition(gotoMenuFSM);
	}
}

/// <summary>
/// Text component that shows an integer; it needs a TextMesh and a ForgeTextBase on the same
/// object.
/// </summary>
public class InGameValueDisplay : MonoBehaviour {
	
    private int _targetValue;
	
	public int targetValue
	{
		get {
			return _targetValue;
		}
		set {
			// Writes the text only when the value changes. Since _targetValue starts at 0, setting
			// 0 (as Start does) leaves the text untouched unless another value was set first.
			if ( _targetValue != value )
			{
				_targetValue = value;
			
				// Shown as a plain decimal string, for example 42 becomes "42".
				GetComponent<TextMesh>().text = Convert.ToString(_targetValue);
            	
				// Refreshes the Forge text children so the new string is shown.
				GetComponent<ForgeTextBase>().ForceUpdateChildren();
			}
		}
	}
	
	void Start ()
	{
		targetValue = 0 ;
	}
	
	void Update ()
	{
	}
}
/// <summary>
/// In-game options screen with music and sound-effect volume sliders; each slider drives a bar
/// sprite whose scale and pivot follow the volume.
/// </summary>
public class IngameOptions : GuiSceneState {
    
	private Transition toPause;
	
	private ForgeSliderButton musicSliderButton;
	private ForgeSliderButton sfxSliderButton;
	private ForgeSprite musicSliderBar;
	/// <summary>
	/// Unscaled bar sizes, captured on the first OnUpdate, before either bar is scaled.
	/// </summary>
	private Vector2 musicOriginalScale;
	private ForgeSprite sfxSliderBar;
	private Vector2 sfxOriginalScale;
	/// <summary>
	/// Set in OnInit so the sliders are synced on the next update rather than during init.
	/// </summary>
	private bool initSliders;
	
	public IngameOptions(string name) : base(name) {
		// Load Wrapper
		sceneWrapper = new IngameMenuSceneWrapper("InGameGuiOption", OnInit, false);
		
		// Transitions
		toPause = new Transition(name, "InGamePause", TransitionType.TAILCALL);
		
		musicSliderButton = null;
		sfxSliderButton = null;
	}
	
	// Init State
	override public void OnInit() {
		base.OnInit();  // always call parents init first
		
		// Fill Objects
		sceneWrapper.SetSceneRoot( GameObject.Find("InGameGuiOptionRoot") );
		
		initSliders = true;
			
		// Set Buttons
		musicSliderButton = GameObject.Find("MusicSliderButton").GetComponent<ForgeSliderButton>();
		musicSliderButton.movedAction = new ForgeDelegateAction(this.OnMusicSliderMoved);
		sceneWrapper.AddGuiElement(musicSliderButton);
		musicSliderBar = GameObject.Find("MusicEmptyBar").GetComponent<ForgeSprite>();
	
		sfxSliderButton = GameObject.Find("SfxSliderButton").GetComponent<ForgeSliderButton>();
		sfxSliderButton.movedAction = new ForgeDelegateAction(this.OnSfxSliderMoved);
		sceneWrapper.AddGuiElement(sfxSliderButton);
		sfxSliderBar = GameObject.Find("SfxEmptyBar").GetComponent<ForgeSprite>();
		
		ForgeTwoStateButton button = GameObject.Find("BackButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnBackButtonPressed);
		sceneWrapper.AddGuiElement(button);
		
	}
	
	public void OnMusicSliderMoved() {
		// Slider percentage 0 to 100 becomes a volume of 0 to 1; for example, 75 gives 0.75.
		float value = musicSliderButton.percentage * 0.01f;
		
		// The volume is applied to the music handler and also stored in the game state, and the
		// bar is drawn from the stored value.
		SelraVanFSM.musicHandler.SetMasterVolume(value);
		SelraVanFSM.gameState.volume.SetMusicVolume(value);
		
		// The empty bar shrinks as volume rises: with an original x scale of 2 and a volume of
		// 0.75, its x scale becomes 0.5.
		musicSliderBar.spriteScale = new Vector2(musicOriginalScale.x * (1f - (SelraVanFSM.gameState.volume.GetMusicVolume()) ), musicOriginalScale.y);
		// Shifts the pivot by half the sprite width times the volume; with an original x scale of
		// 2, a size of 100 and a volume of 0.75, the pivot x is 75.
		musicSliderBar.pivot = new Vector2(musicOriginalScale.x * (musicSliderBar.size.x/2.0f) * SelraVanFSM.gameState.volume.GetMusicVolume(), 0.0f);
	}
	
	public void OnSfxSliderMoved() {
		float value = sfxSliderButton.percentage * 0.01f;
		
		// AudioListener.volume is Unity's global volume, so this slider scales every sound heard,
		// music included.
		AudioListener.volume = value;
		SelraVanFSM.gameState.volume.SetSfxVolume(value);
		
		sfxSliderBar.spriteScale = new Vector2(sfxOriginalScale.x * (1f - (SelraVanFSM.gameState.volume.GetSfxVolume()) ), sfxOriginalScale.y);
		sfxSliderBar.pivot = new Vector2(sfxOriginalScale.x * (sfxSliderBar.size.x/2.0f) * SelraVanFSM.gameState.volume.GetSfxVolume(), 0.0f);
	}
	
	public void OnPreviousLanguage() {
		
	}
	
	public void OnNextLanguage() {
		
	}
	
	public void OnBackButtonPressed() {
		((IngameMenuSceneWrapper)sceneWrapper).KeepUntilNextSceneLoaded(true);
		// TAILCALL back to the pause screen, keeping the GUI scene loaded as the pause buttons do.
		parent.AddTransition(toPause);
	}
	
	override public void OnUpdate()
	{
		// Runs only once after each init: it places the sliders at the stored volumes, then scales
		// the bars.
		if (initSliders) {
			musicSliderButton.percentage = SelraVanFSM.gameState.volume.GetMusicVolume() * 100.0f;
			musicSliderButton.SetPositionToPercentage(musicSliderButton.percentage);
			// The original scale has to be captured before the scale is changed just below;
			// otherwise later slider moves would scale an already shrunk bar.
			musicOriginalScale = new Vector2(musicSliderBar.spriteScale.x, musicSliderBar.spriteScale.y);
			musicSliderBar.spriteScale = new Vector2(musicOriginalScale.x * (1f - SelraVanFSM.gameState.volume.GetMusicVolume()), musicOriginalScale.y);
			musicSliderBar.pivot = new Vector2(musicOriginalScale.x * (musicSliderBar.size.x/2.0f) * SelraVanFSM.gameState.volume.GetMusicVolume(), 0.0f);
			
			sfxSliderButton.percentage = SelraVanFSM.gameState.volume.GetSfxVolume() * 100.0f;
			sfxSliderButton.SetPositionToPercentage(sfxSliderButton.percentage);
			sfxOriginalScale = new Vector2(sfxSliderBar.spriteScale.x, sfxSliderBar.spriteScale.y);
			sfxSliderBar.spriteScale = new Vector2(sfxOriginalScale.x * (1f - SelraVanFSM.gameState.volume.GetSfxVolume()), sfxOriginalScale.y);
			sfxSliderBar.pivot = new Vector2(sfxOriginalScale.x * (sfxSliderBar.size.x/2.0f) * SelraVanFSM.gameState.volume.GetSfxVolume(), 0.0f);
			
			initSliders = false;
		}
	}
	
}


/// <summary>
/// Per-level settings set on a scene component: time limit in seconds, target percentage, enemy
/// types and background texture.
/// </summary>
public class LevelConfiguration : MonoBehaviour {
	
	//---- Level Data ----//
	
	// Sec to win
	public int timeLimit = 120;
	
	public int targetPercentage = 80;
	
    /// <summary>
    /// One slot by default, holding EnemyType's default value until it is set.
    /// </summary>
    public EnemyType[] enemiesList = new EnemyType[1];
	
	//---- Level Graphics ----//
	public Texture2D backgroundImage;
	
	public int getTimeLimit() {
		return timeLimit;
	}
	
	public int getTargetPercentage() {
		return targetPercentage;
	}
	
	public Texture2D getBackgroundImageTexture() {
		return backgroundImage;
	}
	
    public int getEnemiesCount()
    {
        return enemiesList.Length;
    }

    public EnemyType getEnemy(int num)
    {
        // An out-of-range index falls back to EnemyType.Ink; with one entry, getEnemy(1) and
        // getEnemy(-1) both return Ink.
        if( num>=0 && num<enemiesList.Length )
        {
            return enemiesList[num];
        }
        return EnemyType.Ink;
    }
	
}


public enum MenuEntryPoint { Splash, MainMenu, Gallery };

/// <summary>
/// Menu state group; it registers the menu screens, and while it is active it keeps a menu camera
/// that survives scene loads.
/// </summary>
public class MenuFSM : StateGroup {
	
	private GameObject menuCamera;
	
	/// <summary>
	/// Static, so game states can set it before MenuFSM is entered; MenuEntryPointState reads it on
	/// entry.
	/// </summary>
	public static MenuEntryPoint entryPoint;
	
	//----------------//
	//---- States ----//
	//----------------//
	public MenuFSM( string n ) : base(n)
	{
		// GUI States
		AddState(new MenuEntryPointState("MenuEntryPointState"));
		
		AddState(new SplashMenu("SplashMenu"));
		AddState(new MainMenu("MainMenu"));
		AddState(new HowToPlayFirstTimeMenu("HowToPlayFirstTimeMenu"));
		AddState(new OptionsMenu("OptionsMenu"));

        AddState(new ExtrasMenu("ExtrasMenu"));
		AddState(new ExtrasViewMenu("ExtrasViewMenu"));
		
		AddState(new HowToPlayMenu("HowToPlayMenu"));
		
		AddState(new Unlock("Unlock"));
		AddState(new MenuUnlock("MenuUnlock"));
		AddState(new Loading("Loading"));
		AddState(new AfterUnlock("AfterUnlock"));
	}
	
	public override void OnEntry()
	{
		base.OnEntry();
		// Instantiated from a Resources prefab and marked DontDestroyOnLoad so scene changes do
		// not remove it; OnExit destroys it.
		menuCamera  = (GameObject) UnityEngine.Object.Instantiate(Resources.Load (AppSettings.MENUCAMERA_PREFAB));
		UnityEngine.Object.DontDestroyOnLoad(menuCamera);
	}
	
	public override void OnExit()
	{
		base.OnExit();
		UnityEngine.Object.Destroy(menuCamera);
	}
}
/// <summary>
/// Scene wrapper for menu screens, always built in REPLACE mode; it sets the main camera's clear
/// flags when its scene is initialised and left.
/// </summary>
public class MenuSceneWrapper : GuiSceneWrapper {
	
	public MenuSceneWrapper(string sn, InitCallback c) : base(sn, c, LoadMode.REPLACE)
	{
		
	}
	
	public override void OnExit()
	{
		base.OnExit();
		
		if (GetLoadMode() == LoadMode.REPLACE) {
			// On leaving a replaced scene the main camera stops clearing, and OnInit sets the GUI
			// clear flag again.
			Camera.mainCamera.clearFlags = CameraClearFlags.Nothing;
		}
	}
	
	public override void OnInit()
	{
		base.OnInit();

		if (GetLoadMode() == LoadMode.REPLACE) {
			Camera.mainCamera.clearFlags = AppSettings.GUI_CLEAR_FLAG;
		}
	
	}
}

/// <summary>
/// Entry state of MenuFSM; it turns MenuFSM.entryPoint into a TAILCALL to the first menu screen.
/// </summary>
public class MenuEntryPointState : State {

	private Transition toEntryPoint;
	public MenuEntryPointState(string name) : base(name) {
		// Splash is set only when the state is constructed; later entries use whatever value game
		// states stored.
		MenuFSM.entryPoint = MenuEntryPoint.Splash;
	}
	
	public override void OnEntry() {
		// The menu music is started on each entry, before the entry point is read.
		SelraVanFSM.musicHandler.SetCurrentMusic(AppSettings.MUSIC_MENU);

		//-- Entry Point --
		switch (MenuFSM.entryPoint) {
		case MenuEntryPoint.Splash:
			toEntryPoint = new Transition(name, "SplashMenu", TransitionType.TAILCALL);
			break;
		case MenuEntryPoint.MainMenu:
			toEntryPoint = new Transition(name, "MainMenu", TransitionType.TAILCALL);
			break;
		case MenuEntryPoint.Gallery:
			toEntryPoint = new Transition(name, "ExtrasMenu", TransitionType.TAILCALL);
			break;
		default:
			// An unknown value only logs and leaves toEntryPoint as it was, which is null if no
			// transition has been built yet.
			Debug.Log("ERROR: Unknow entry point in Menu FSM.");
			break;
		}
	}
	
	public override void OnUpdate() {
		// Queues the chosen transition on each update while this state is active.
		parent.AddTransition(toEntryPoint);
	}
}

/// <summary>
/// Splash screen; holding or pressing Fire1 moves to the main menu.
/// </summary>
public class SplashMenu : GuiSceneState {

	private Transition tStart;
	
	public SplashMenu(string name) : base(name)
	{
		// Load Wrapper
		sceneWrapper = new MenuSceneWrapper("GuiSplash", OnInit);
		
		// Transitions
		tStart = new Transition(name, "MainMenu", TransitionType.TAILCALL);
	}

	
	// Init State
	override public void OnInit()
	{
		base.OnInit();  // always call parents init first
		
		// Fill Objects
		sceneWrapper.SetSceneRoot( GameObject.Find("GuiSplashRoot") );
		
	}
	
	override public void OnUpdate()
	{
		if (Input.GetButton("Fire1"))
		{
        	parent.AddTransition(tStart);
		}
	}

}

/// <summary>
/// Main menu; the play and unlock buttons are wired according to the saved game state at the time
/// OnInit runs.
/// </summary>
public class MainMenu : GuiSceneState {
	
	private Transition tPlay;
	private Transition tPlayFirstGame;
	private Transition tOptions;
	private Transition tExtras;
	private Transition tMenuUnlock;
	private Transition tAfterUnlock;
	
	private StateGroup tPlayParent;
	
	public MainMenu(string name) : base(name) {
		
		// Load Wrapper
		sceneWrapper = new MenuSceneWrapper("GuiMainMenu2", OnInit);
		
		// Transitions
		tPlayFirstGame = new Transition(name, "HowToPlayFirstTimeMenu", TransitionType.TAILCALL);
		// Built with group names; it replaces MenuFSM with GameFSM and is queued on the
		// grandparent.
		tPlay = new Transition("MenuFSM", "GameFSM", TransitionType.TAILCALL);
		tOptions = new Transition(name, "OptionsMenu", TransitionType.TAILCALL);
		tExtras = new Transition(name, "ExtrasViewMenu", TransitionType.TAILCALL);
		tMenuUnlock = new Transition(name, "MenuUnlock", TransitionType.TAILCALL);
		tAfterUnlock = new Transition(name, "AfterUnlock", TransitionType.TAILCALL);
		
		
	}

	// Init State
	override public void OnInit() {
		base.OnInit();  // always call parents init first
		
		// Fill Objects
		sceneWrapper.SetSceneRoot( GameObject.Find("GuiMainMenuRoot") );
		
		// Set Buttons
		ForgeTwoStateButton button;
		
		button = GameObject.Find("PlayButton").GetComponent<ForgeTwoStateButton>();
		// On a first game, Play shows HowToPlayFirstTimeMenu within this group; otherwise it
		// starts the game on the grandparent.
		if (SelraVanFSM.gameState.isFirstGame()) {
			button.releasedAction = new ForgeFsmTransitionAction(parent, tPlayFirstGame);
		}
		else {
			button.releasedAction = new ForgeFsmTransitionAction(parent.GetParent(), tPlay);
		}
		sceneWrapper.AddGuiElement(button);
		
		button = GameObject.Find("OptionsButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeFsmTransitionAction(parent, tOptions);
		sceneWrapper.AddGuiElement(button);
		
		button = GameObject.Find("ExtrasButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeFsmTransitionAction(parent, tExtras);
		sceneWrapper.AddGuiElement(button);
		
		button = GameObject.Find("UnlockLevelsButton").GetComponent<ForgeTwoStateButton>();
		// Once unlocked, the button leads to AfterUnlock rather than the unlock screen.
		if (SelraVanFSM.gameState.isUnlocked) {
			button.releasedAction = new ForgeFsmTransitionAction(parent, tAfterUnlock);
		}
		else {
			button.releasedAction = new ForgeFsmTransitionAction(parent, tMenuUnlock);
		}
		sceneWrapper.AddGuiElement(button);
		
		// The viewer opens at currentLevel; from here that is the first image.
		SelraVanFSM.appFSM.currentLevel = 1;
	}
}
/// <summary>
/// Menu version of IngameUnlock; it uses the same GUI scene through a MenuSceneWrapper, and exit
/// returns to MainMenu.
/// </summary>
public class MenuUnlock : GuiSceneState {
	
    
	private Transition Unlock;
	private Transition exitLevel;
	
	public MenuUnlock(string name) : base(name) {
		// Load Wrapper
		sceneWrapper = new MenuSceneWrapper("InGameGuiUnlock", OnInit);
		
		// Transitions
		Unlock = new Transition(name, "Loading", TransitionType.TAILCALL);
		exitLevel = new Transition(name, "MainMenu", TransitionType.TAILCALL);
	}
	
	
	public override void OnEntry() {
		base.OnEntry();
		// Sets GameFSM.gamePaused even though this state belongs to MenuFSM.
		GameFSM.gamePaused = true;
	}
	
	// Init State
	override public void OnInit() {
		base.OnInit();  // always call parents init first
		
		// Fill Objects
		sceneWrapper.SetSceneRoot( GameObject.Find("InGameGuiUnlockRoot") );
		
		// Set Buttons
		ForgeTwoStateButton button;
		
		button = GameObject.Find("UnlockButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeFsmTransitionAction(parent, Unlock);
		sceneWrapper.AddGuiElement(button);
		
		button = GameObject.Find("ExitButton").GetComponent<ForgeTwoStateButton>();
		button.releasedAction = new ForgeDelegateAction(this.OnExitPressed);
		sceneWrapper.AddGuiElement(button);
	}
	
	public void OnUnlockPressed() {
		Debug.Log("Unlock");
	}
	
	public void OnExitPressed() {
		// Unlike IngameUnlock, this does not call KeepUntilNextSceneLoaded before the transition.
		parent.AddTransition(exitLevel);
	}
}
