/*
 * Builds the in-game state machine. GameFSM registers the game states and the pause and confirm
 * dialogs. On entry, GameContainer loads shared resources and requests the GUI, level and play
 * states. GameLevel instantiates the current level prefab and its enemies, and GamePlay runs a
 * per-frame internal state machine for level start, play, death, time-out, level end and game
 * over. The classes share state through static fields (gamePaused, gameLevelState, ingameGuiState,
 * the camera) and through SelraVanFSM.appFSM values such as currentLevel, remainingLives and the
 * timers. GamePlay moves to the next level by raising appFSM.currentLevel and calling
 * GameLevel.changeLevel, which reloads only when that number differs from the loaded one.
 */
using System;
using UnityEngine;
using System.Collections;
using AppFSM;
using static UnityEngine.Object;


/// <summary>
/// The constructor registers the child states by name. The static fields let GameContainer,
/// GamePlay and the confirm dialogs reach the shared play, level and GUI states and the pause flag
/// without holding a reference to this group.
/// </summary>
public class GameFSM : StateGroup
{
	/// <summary>
	/// Created in OnEntry and destroyed in OnExit, so getGameCamera only works while this group is
	/// active. Before the first entry the field is null, and after exit it refers to a destroyed
	/// object.
	/// </summary>
	private static	GameObject			gameCamera;
	
	public static	IngameGUI 			ingameGuiState;

	/// <summary>
	/// GameContainer sets this true while the layers are being requested, and GamePlay sets it true
	/// when it requests the level-completed dialog. While it is true, GamePlay.OnUpdate only counts
	/// input time.
	/// </summary>
	public static	bool				gamePaused;
	public static	GamePlay 			gamePlayState;
	public static	GameLevel 			gameLevelState;
	
	// Transitions
	Transition restartFromPause;
	Transition restartFromEndLevel;
	Transition exitLevel;

	// Confirmation states
	IngameGUIConfirm exitLevelConfirm;

	public GameFSM(string n) : base(n)
	{
        Debug.Log("Create GameFSM...");
		
		// Source and target are both GamePlay. The restart confirmation below posts it on this
		// group when the player answers yes.
		restartFromPause = new Transition("GamePlay","GamePlay",TransitionType.TAILCALL);
		// Leaves the game group for MenuFSM. It is posted on the exit confirmation's confirm
		// group, which OnEntry re-points to this group's parent.
		exitLevel = new Transition("GameFSM", "MenuFSM", TransitionType.TAILCALL);
		
		AddState(new GameContainer("GameContainer"));
		
		// Kept static so GamePlay can call changeLevel on it when a level is finished or the game
		// restarts.
		gameLevelState = new GameLevel("GameLevel");
		AddState(gameLevelState);
		
		gamePlayState = new GamePlay("GamePlay");
		AddState(gamePlayState); 
		
		AddState(new IngamePause("InGamePause"));
		AddState(new IngameUnlock("IngameUnlock"));
		AddState(new IngameGameOver("InGameGameOver"));
		AddState(new IngameGameCompleted("InGameGameCompleted"));
		
		AddState(new LoadingFromGame("Loading"));	
		AddState(new UnlockFromGame("Unlock"));	
		AddState(new AfterUnlockFromGame("AfterUnlock"));
		AddState(new IngameCompleted("IngameCompleted"));
		
		// Pause Menu States
		ingameGuiState = new IngameGUI("IngameGUI");
		AddState(ingameGuiState);
		// Restart dialog. Yes posts restartFromPause on this group and no returns to InGamePause.
		// keepOnNo true moves its scene root to IngameMenuSceneWrapper.destroyList on exit, so it
		// is destroyed when the next in-game GUI scene initializes. mainGUIKeep false is passed to
		// the main GUI on yes.
		AddState(new IngameGUIConfirm("ConfirmRestartFromPause", "???", this, restartFromPause, new Transition("ConfirmRestartFromPause", "InGamePause", TransitionType.TAILCALL), false, true, false));
		// Exit dialog. Its class also sets MenuFSM.entryPoint to MainMenu before posting. All
		// three keep flags are true, so whichever answer is given, its scene root is parked in the
		// destroy list when it exits.
		exitLevelConfirm = new IngameGUIConfirmToMainMenuTarget("ConfirmExit", "???", GetParent(), exitLevel, new Transition("ConfirmExit", "InGamePause", TransitionType.TAILCALL), MenuEntryPoint.MainMenu, true, true, true);
		AddState(exitLevelConfirm);
		
		AddState(new IngameOptions("IngameOptions"));		
		
		gamePaused = false;
		
		Debug.Log("########### START_PRINT");
		PrintStack();
		Debug.Log("########### END_PRINT");
	}
	
	// Exposed methods for accessing full wrapper
	public static	GameCamera getGameCamera() { return gameCamera.GetComponent<GameCamera>(); }
	
	public override void OnEntry()
	{
		base.OnEntry();
		// A new camera is created on each entry and only OnExit removes it, so entries and exits
		// must pair or cameras pile up across scene loads.
		gameCamera = (GameObject)Instantiate(Resources.Load(AppSettings.MENUCAMERA_PREFAB)); 
		gameCamera.camera.backgroundColor= new Color(0.337254901f, 0.301960784f, 0.529411765f, 1.0f);

		// Keep between loads
		DontDestroyOnLoad(gameCamera);
		
		// Fix stack problem when reloading the game from pause state/menu
		exitLevelConfirm.SetConfirmGroup (parent);
		
		// Lives are also reset in GameLevel.OnEntry, together with the level number and the kill
		// count.
		SelraVanFSM.appFSM.remainingLives = 3;
	}
	
	public override void OnExit()
	{
		base.OnExit();
		// Destroy is deferred to the end of the frame, so the camera object still exists for the
		// rest of this frame.
		Destroy(gameCamera);
	}
}




/// <summary>
/// Base layer of the game. It loads shared resources, then requests CALL transitions to the GUI,
/// level and play states on its parent group.
/// </summary>
public class GameContainer : State
{
	
	Transition addGui;
	Transition addLevel;
	Transition addGame;
	
	public GameContainer(string name) : base(name)
	{
		addGui = new Transition(null, "IngameGUI", TransitionType.CALL);
		addLevel = new Transition(null, "GameLevel", TransitionType.CALL);
		addGame = new Transition(null, "GamePlay", TransitionType.CALL);
	}
	
	public override void OnEntry()
	{
		base.OnEntry();
		
		// The first-game flag is written once and saved at once, so later sessions read
		// isFirstGame as false.
		if (SelraVanFSM.gameState.isFirstGame())
		{
			SelraVanFSM.gameState.firstGameStarted();
		    SelraVanFSM.gameState.Save();
		}
		
		SelraVanFSM.musicHandler.SetCurrentMusic(AppSettings.MUSIC_GAME);

		ForgeAnimationManager.LoadLibrary(AppSettings.SELRAVAN_ANIMATION_LIBRARY);
		ForgeAnimationManager.LoadLibrary(AppSettings.SELRAVAN_ANIMATION_GUI_LIBRARY);
		
		// The game stays paused until GamePlay.OnEntry clears the flag, so GamePlay.OnUpdate runs
		// no game logic while the layers are still being set up.
		GameFSM.gamePaused = true;
		
		Debug.Log("Add GUI Layer");
		// The states are requested in the order GUI, level, play. GamePlay.OnEntry collects
		// enemies by the "Enemy" tag, so it depends on GameLevel having already instantiated the
		// level's enemies.
		parent.AddTransition(addGui);
		
		Debug.Log("Add Level Layer");
		parent.AddTransition(addLevel);
		
		Debug.Log("Add Game Layer");
		parent.AddTransition(addGame);
    }
	
	public override void OnExit()
	{
		base.OnExit();
		ForgeAnimationManager.UnloadLibrary(AppSettings.SELRAVAN_ANIMATION_LIBRARY);
		ForgeAnimationManager.UnloadLibrary(AppSettings.SELRAVAN_ANIMATION_GUI_LIBRARY);
		
		
	}
} 




/// <summary>
/// Owns the instantiated level object and its enemies. currentLevel records which level number is
/// loaded, so changeLevel can tell when appFSM.currentLevel has moved on.
/// </summary>
public class GameLevel : State
{
	private GameObject gameAreaInstance;

	private int currentLevel;
    
	public GameLevel(string name) : base(name)
	{
	}
	
	public override void OnEntry()
	{
		base.OnEntry();
		// Entering always starts a run at level 1 with 3 lives and no kills, whatever level was
		// loaded before.
		SelraVanFSM.appFSM.currentLevel = 1;
		SelraVanFSM.appFSM.remainingLives = 3;
		SelraVanFSM.appFSM.gameKilledEnemies = 0 ;
		currentLevel = SelraVanFSM.appFSM.currentLevel;	

		loadLevel();
		
    }
	
	public override void OnExit()
	{
		base.OnExit();
		unloadLevel();
    }
	
	private void loadLevel()
	{
		// The prefab path is the level prefix with the level number appended, so level 2 loads
		// GAMELEVEL_PREFAB followed by "2".
		UnityEngine.Object levelPrefab = Resources.Load(AppSettings.GAMELEVEL_PREFAB + currentLevel);
		gameAreaInstance = (GameObject)(Instantiate(levelPrefab));
		gameAreaInstance.name = "GameArea_" + SelraVanFSM.appFSM.currentLevel;
		
		// The level prefab must carry a LevelConfiguration. Its time limit, target percentage,
		// background and enemy list fill the appFSM fields that GamePlay reads.
		LevelConfiguration levelConf = gameAreaInstance.GetComponent<LevelConfiguration>();
		SelraVanFSM.appFSM.gameTimerLimit = levelConf.getTimeLimit();
		SelraVanFSM.appFSM.targetProgress = levelConf.getTargetPercentage();
		SelraVanFSM.appFSM.currentLevelBackground = levelConf.getBackgroundImageTexture();
		
		int enemyCount = levelConf.getEnemiesCount();
		
		// GamePlay compares this with levelKilledEnemies to detect a cleared level. With zero
		// enemies the two are equal as soon as the kill count is reset.
		SelraVanFSM.appFSM.levelEnemies = enemyCount;
		
		for (int i = 0; i < enemyCount; i++)
		{
			UnityEngine.Object enemyPrefab;
			// Maps each configured type to its prefab. An unknown type is logged and falls back to
			// the first enemy prefab instead of stopping the load.
			switch (levelConf.getEnemy(i))
			{
			   case EnemyType.Ink: 		enemyPrefab = Resources.Load(AppSettings.ENEMY_1_PREFAB);break;
			   case EnemyType.Fish: 	enemyPrefab = Resources.Load(AppSettings.ENEMY_2_PREFAB);break;
			   case EnemyType.Octopus: 	enemyPrefab = Resources.Load(AppSettings.ENEMY_3_PREFAB);break;
			   case EnemyType.Star: 	enemyPrefab = Resources.Load(AppSettings.ENEMY_4_PREFAB);break;
			   case EnemyType.Hearth: 	enemyPrefab = Resources.Load(AppSettings.ENEMY_5_PREFAB);break;
			   default: 
				   Debug.Log("ERROR: Unknow enemy type at position "+i+" in level "+currentLevel);
				   enemyPrefab = Resources.Load(AppSettings.ENEMY_1_PREFAB);break;
			}
			
			GameObject enemyInstance = (GameObject)(Instantiate(enemyPrefab));
			               
            // Named by list position (Enemy0, Enemy1, ...). GamePlay finds enemies by tag, not by
            // these names.
            enemyInstance.name = "Enemy" + i;

		}
	}
	
	private void unloadLevel()
	{
		// DestroyImmediate is needed because changeLevel is followed in the same frame by
		// GamePlay.cacheEnemies. With the deferred Destroy, that tag search would still return the
		// old objects.
		DestroyImmediate(gameAreaInstance);
		// Every object tagged "Enemy" in the scene is removed, not only the ones this level
		// created.
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		for (int i = 0; i < enemies.Length; i++)
		{
		    DestroyImmediate(enemies[i]);
		}
	}
	
	public void changeLevel()
	{
		// The level reloads only when appFSM.currentLevel differs from the loaded number. After
		// WaitBeforeEndLevel raises it from 2 to 3, this reloads. restartGame while already on
		// level 1 keeps the existing level objects.
		if (currentLevel == SelraVanFSM.appFSM.currentLevel)
		{
			return;
		}
		unloadLevel();
		currentLevel = SelraVanFSM.appFSM.currentLevel;
		
		loadLevel();
	}
}




/// <summary>
/// Runs play as InternalStates inside OnUpdate. Each Init state resets the area, actors and timers
/// and then moves to Running. Running branches into the time-out, dying and end-of-level sequences,
/// which end in LifeLost, the next level or GameOver. Other objects report in through
/// sendDeathSignal, sendBonusSignal and showPopUp.
/// </summary>
public class GamePlay : State
{
	enum InternalStates
	{
		InitNewLevel,
		InitLevelAfterDeath,
		Running,
		PlayerDying,
		LifeLost,
		TimeOverFalling,
		TimeOverTicking,
		TimeOverRinging,
		GameOver,
		WaitBeforeEndLevel,
		WaitBeforeNextLevel
	}
	
	Transition addGameOver;
	Transition addGameCompleted;
	Transition addLevelsUnlocked;
	Transition addLevelsCompleted;
	
	private GameAreaHandler gameArea;
	public Crayon player;
	public Enemy[] enemies;
	
	private ArrayList playerPopupsToAdd;
	private ArrayList enemyPopupsToAdd;
	private GameObject[] popupPrefabs;
	
	private GameObject timeOver;
	private InternalStates internalState;
	/// <summary>
	/// Time spent in the current timed internal state. Each move into a timed state sets it back to
	/// zero.
	/// </summary>
	private float myTimer;
	private float enemyPopupTimer;
	private float playerPopupTimer;
	private float nextPopupTime;
	
	private bool levelCompleted;
	
	private AudioHub audioHub;
	
	/// <summary>
	/// Seconds since the last accepted swipe, used by OnConsumeInput.
	/// </summary>
	private float timeForValidArea = 0.0f;
	/// <summary>
	/// Copied from isUnlocked on entry and cleared when the unlock dialog is requested. It gates
	/// the level-completed dialog on reaching level 4.
	/// </summary>
	private bool lockFlag;
	
	public GamePlay(string name) : base(name)
	{
		addGameOver = new Transition(null, "InGameGameOver", TransitionType.CALL);
		addGameCompleted = new Transition(null, "InGameGameCompleted", TransitionType.CALL);
		addLevelsUnlocked = new Transition(null, "IngameUnlock", TransitionType.CALL);
		addLevelsCompleted = new Transition(null, "IngameCompleted", TransitionType.CALL);
    }
	
	public Crayon Player { get { return player; } }
	
	
	/// <summary>
	/// Octopus, Fish and Hearth go to the player list and every other type to the enemy list.
	/// Contains keeps each type queued at most once per list.
	/// </summary>
	public void	showPopUp(EnemyType enemyType)
	{
		if (enemyType == EnemyType.Octopus ||
			enemyType == EnemyType.Fish ||
			enemyType == EnemyType.Hearth)
		{
			if (!playerPopupsToAdd.Contains(enemyType))
			 	playerPopupsToAdd.Add(enemyType);
		}
		else
		{
			if (!enemyPopupsToAdd.Contains(enemyType))
				enemyPopupsToAdd.Add(enemyType);
		}
	}
	
	private void addPopups()
	{
	}
	
	public override void OnEntry()
	{
		base.OnEntry();
		
		if (SelraVanFSM.gameState.isUnlocked){
			lockFlag = true;
		} else
			lockFlag = false;
		
		gameArea = new GameAreaHandler(640.0f, 855.0f, 8.0f, 640.00f, 960.0f);

		// New Character
		UnityEngine.Object playerPrefab = Resources.Load(AppSettings.CRAYON_PREFAB);
		GameObject playerInstance = (GameObject)(Instantiate(playerPrefab));
		playerInstance.name = "Crayon";

		player = playerInstance.GetComponent<Crayon>();

		// The enemies GameLevel created are collected here by tag. This runs again after each
		// level change, because those objects are replaced.
		cacheEnemies();
		
		loadPopupPrefabs();
		playerPopupsToAdd = new ArrayList();
		enemyPopupsToAdd = new ArrayList();
		
		enemyPopupTimer = playerPopupTimer = 0.0f;
		
		// Starting in InitNewLevel makes the first unpaused update reset the area, player and
		// enemies before anything moves.
		internalState = InternalStates.InitNewLevel;
		GameFSM.gamePaused = false;
    }
	
	public override void OnExit()
	{
		base.OnExit();
		
		// Cleanup player
		GameObject playerInstance = GameObject.Find("Crayon");
		// Found by the name given in OnEntry. Unity's null check skips the destroy when the object
		// is already gone.
		if (playerInstance) DestroyImmediate(playerInstance);
		
		removePopUps();
	}
	
	
	private void loadPopupPrefabs()
	{
	}
	
	
	private void cacheEnemies()
	{
		GameObject[] enemiesInstances = GameObject.FindGameObjectsWithTag("Enemy");
		enemies = new Enemy[enemiesInstances.Length];
		for (int i = 0; i < enemiesInstances.Length; i++)
		{
			enemies[i] = enemiesInstances[i].GetComponent<Enemy>();
		}
	}
	
	private void removePopUps()
	{
	}

	public override bool OnConsumeInput(InputEvent e)
	{
		// A swipe within 0.05 s of the last accepted one falls through to the base handler. For
		// example, a swipe 0.03 s after the previous move does not move the player.
		if (e is SwipeEvent && timeForValidArea > .05f)
		{
			player.move((SwipeEvent)e);
			timeForValidArea = 0.0f;
			return true;
		}
		return base.OnConsumeInput(e);
	}
	
	public override void OnUpdate()
	{	
		base.OnUpdate();
		
		// Added before the pause check, so the swipe gate keeps counting while paused.
		timeForValidArea += Time.deltaTime;

		// While paused, nothing below runs, so the internal state, timers and bonuses are frozen.
		if (GameFSM.gamePaused) return;
		
		// Update bonus
		if (SelraVanFSM.appFSM.enemySpeedBonusTimer > 0.0f)
			SelraVanFSM.appFSM.enemySpeedBonusTimer -= Time.deltaTime;
		// Each bonus timer counts down only while positive and can end slightly below zero. For
		// example, 0.01 s left with a 0.016 s frame gives -0.006. The modifiers are reset in the
		// Init states.
		if (SelraVanFSM.appFSM.playerSpeedBonusTimer > 0.0f)
			SelraVanFSM.appFSM.playerSpeedBonusTimer -= Time.deltaTime;
		switch(internalState)
		{
		case InternalStates.InitNewLevel:
			// Removes the time-out clock left from before. Unity's null check makes this a no-op
			// when no clock exists.
			if (timeOver) Destroy(timeOver);
			gameArea.resetToStartLevel();
			gameArea.copyDataToTexture();	
		
			player.setup(gameArea);
		
			removePopUps();
		
			for (int i = 0; i < enemies.Length; i++)
			{
				enemies[i].setup(gameArea, this);
			}
		
			// A fresh level zeroes the time, progress and level kills, and sets the bonuses back
			// to neutral (timer 0, modifier 1).
			SelraVanFSM.appFSM.gameTimer = 0.0f;
			SelraVanFSM.appFSM.levelProgress = 0;
			SelraVanFSM.appFSM.levelKilledEnemies = 0;
			
			SelraVanFSM.appFSM.enemySpeedBonusTimer = 0.0f;
			SelraVanFSM.appFSM.enemySpeedBonusModifier = 1.0f;
			SelraVanFSM.appFSM.playerSpeedBonusTimer = 0.0f;
			SelraVanFSM.appFSM.playerSpeedBonusModifier = 1.0f;
		
			levelCompleted = false;
		
			GameFSM.getGameCamera().reset();
		
			internalState = InternalStates.Running;
			break;
		
		case InternalStates.InitLevelAfterDeath:
			if (timeOver) Destroy(timeOver);
			// Unlike InitNewLevel, levelProgress and levelKilledEnemies are kept, so progress made
			// before a death still counts toward completion. Enemies resume rather than being set
			// up again.
			gameArea.resetToAfterDeath();
			gameArea.copyDataToTexture();	
		
			player.setup(gameArea);
		
			for (int i = 0; i < enemies.Length; i++)
			{
				enemies[i].resumeAfterDeath();
			}
		
			SelraVanFSM.appFSM.gameTimer = 0.0f;
			SelraVanFSM.appFSM.enemySpeedBonusTimer = 0.0f;
			SelraVanFSM.appFSM.enemySpeedBonusModifier = 1.0f;
			SelraVanFSM.appFSM.playerSpeedBonusTimer = 0.0f;
			SelraVanFSM.appFSM.playerSpeedBonusModifier = 1.0f;
			
			levelCompleted = false;
		
			GameFSM.getGameCamera().reset();
		
			internalState = InternalStates.Running;
			break;
		
		case InternalStates.Running:
			// Several checks below can assign internalState in one frame, and the last one wins. A
			// death detected below overrides completion, which overrides a time-out.
			SelraVanFSM.appFSM.gameTimer += Time.deltaTime;
			
			if (SelraVanFSM.appFSM.gameTimer > SelraVanFSM.appFSM.gameTimerLimit)
			{
				internalState = InternalStates.TimeOverFalling;
				UnityEngine.Object timeoverPrefab = Resources.Load(AppSettings.TIMEOVER_PREFAB);
				timeOver = (GameObject)(Instantiate(timeoverPrefab));
				// The clock starts at y = 8, which matches the TimeOverFalling formula at t = 0.
				timeOver.transform.position = new Vector3(timeOver.transform.position.x, 8f, timeOver.transform.position.z);
				myTimer = 0.0f;
			}
			
			// Completion needs either the target progress or every level enemy killed. For
			// example, with targetProgress 75, progress 75 completes the level even with enemies
			// alive.
			if ((SelraVanFSM.appFSM.levelProgress >= SelraVanFSM.appFSM.targetProgress) || (SelraVanFSM.appFSM.levelEnemies == SelraVanFSM.appFSM.levelKilledEnemies))
			{
				internalState = InternalStates.WaitBeforeEndLevel;
				myTimer = 0.0f;
				// Once this is set, sendDeathSignal and sendBonusSignal ignore later events for
				// this level.
				levelCompleted = true;
				
				SelraVanFSM.musicHandler.StopOneSound(AppSettings.MUSIC_GAME);
				
				SelraVanFSM.getAudioHub().play(AudioClipId.LEVEL_COMPLETE);
			}
			
			player.update();
			if (player.isDead())
			{
				internalState = InternalStates.PlayerDying;
				myTimer = 0.0f;
			}

			for (int i = 0; i < enemies.Length; i++)
			{
				enemies[i].update();
			}
		
			addPopups();
			break;
		
		case InternalStates.PlayerDying:
			player.update();
			myTimer += Time.deltaTime;
			// The player keeps updating for 2 s before LifeLost takes a life. Enemies are not
			// updated during this time.
			if (myTimer > 2.0f)
			{
				internalState = InternalStates.LifeLost;
			}
			break;
		
		case InternalStates.TimeOverFalling:
			myTimer += Time.deltaTime;
			// Drops the clock linearly. y = 20 * (0.4 - t) gives 8 at t = 0, 4 at t = 0.2 and 0 at
			// t = 0.4.
			timeOver.transform.position = new Vector3(timeOver.transform.position.x, 20.0f*(0.4f-myTimer), timeOver.transform.position.z);
			if (myTimer > 0.4f)
			{
				internalState = InternalStates.TimeOverTicking;
				
				ForgeAnimation2d animation = timeOver.GetComponent<ForgeAnimation2d>();
				
				animation.PlayAnimation("clock_ticking",false);
				
			    SelraVanFSM.getAudioHub().play(AudioClipId.TIMEUP);
				myTimer = 0.0f;
			}
			for (int i = 0; i < enemies.Length; i++)
			{
				enemies[i].update();
			}
			addPopups();
			break;
		
		case InternalStates.TimeOverTicking:
			myTimer += Time.deltaTime;
			// After 0.84 s of ticking, the clock rings and the player is killed. The whole
			// time-out takes about 0.4 + 0.84 + 1.5 = 2.74 s before LifeLost.
			if (myTimer > 0.84f)
			{
				internalState = InternalStates.TimeOverRinging;
				
			    ForgeAnimation2d animation = timeOver.GetComponent<ForgeAnimation2d>();
				animation.PlayAnimation("clock_ringing",true);
				
				myTimer = 0.0f;
				player.die();
			}
			for (int i = 0; i < enemies.Length; i++)
			{
				enemies[i].update();
			}
			addPopups();
			break;
		
		case InternalStates.TimeOverRinging:
			myTimer += Time.deltaTime;
			if (myTimer > 1.5f)
			{
				// Only the depth changes, to z = 1. The clock itself is destroyed by the next Init
				// state.
				timeOver.transform.position = new Vector3(timeOver.transform.position.x, timeOver.transform.position.y, 1f);
				internalState = InternalStates.LifeLost;
			}
			for (int i = 0; i < enemies.Length; i++)
			{
				enemies[i].update();
			}
			addPopups();
			break;
		
		case InternalStates.WaitBeforeEndLevel:
			myTimer += Time.deltaTime;
			// After 1 s the area is cleared, the level's kills are added to the stored total and
			// currentLevel goes up. That rise is what later makes GameLevel.changeLevel reload.
			if (myTimer > 1.0f)
			{
				internalState = InternalStates.WaitBeforeNextLevel;
				myTimer = 0.0f;
				gameArea.levelClear();
				gameArea.copyDataToTexture();
				SelraVanFSM.gameState.addTotalKilledEnemies(SelraVanFSM.appFSM.levelKilledEnemies);
				SelraVanFSM.appFSM.currentLevel++;
				player.transform.position = new UnityEngine.Vector3(0.0f, 0.0f, 1.0f);
				for (int i = 0; i < enemies.Length; i++)
				{
				    enemies[i].update();
				}
			}
			
			for (int i = 0; i < enemies.Length; i++)
			{
				enemies[i].update();
			}
			addPopups();
			break;
		
		case InternalStates.WaitBeforeNextLevel:
			bool unlockingCompleted = false;
			
			if (!unlockingCompleted)
			{
				myTimer += Time.deltaTime;
				// After 2 s the next step depends on the new level number. Above 9 ends the game,
				// 4 to 9 while locked shows the unlock dialog, and otherwise the completed dialog
				// may pause play before the next level loads.
				if (myTimer > 2.0f)
				{
					if (SelraVanFSM.appFSM.currentLevel > 9)
					{
						// Records every level up to 9 as unlocked and parks the state in GameOver.
						SelraVanFSM.gameState.setMaxLevelUnlocked(9);
						parent.AddTransition(addGameCompleted);
				        internalState = InternalStates.GameOver;
					} else  if ((SelraVanFSM.appFSM.currentLevel > 3) && (!SelraVanFSM.gameState.isUnlocked)) {
						parent.AddTransition(addLevelsUnlocked);
						// Stores the level just finished, e.g. 3 after clearing level 3.
						// setMaxLevelUnlocked ignores values that are not above the stored one.
						SelraVanFSM.gameState.setMaxLevelUnlocked(SelraVanFSM.appFSM.currentLevel-1);
						lockFlag = false;
					} else {
						// The completed dialog is shown while IngameCompleted.oneTimeShoot is
						// false. At level 4 it also needs isUnlocked and lockFlag still set from
						// entry.
						if ((SelraVanFSM.appFSM.currentLevel != 4) && (!IngameCompleted.oneTimeShoot)) {
							GameFSM.gamePaused = true;
							parent.AddTransition(addLevelsCompleted);
							
						} else if ((SelraVanFSM.appFSM.currentLevel == 4) && (SelraVanFSM.gameState.isUnlocked) && (!IngameCompleted.oneTimeShoot)  && (lockFlag == true)){
								GameFSM.gamePaused = true;
								parent.AddTransition(addLevelsCompleted);
						}
						// If no dialog paused play, the next level loads now. Otherwise OnUpdate
						// stops at the pause check, and this branch runs again once gamePaused is
						// cleared.
						if (!GameFSM.gamePaused)
						{
							// changeLevel destroys the old level and enemies immediately, so
							// initReferences and cacheEnemies pick up the new objects in this same
							// frame.
							GameFSM.gameLevelState.changeLevel();
							gameArea.initReferences();
							cacheEnemies();
					        internalState = InternalStates.InitNewLevel;
							SelraVanFSM.gameState.setMaxLevelUnlocked(SelraVanFSM.appFSM.currentLevel-1);
						}
					}				 	
				    
					
				}
			}
			break;
		
		case InternalStates.LifeLost:
			// With 1 life left the count drops to 0 and the game-over dialog is requested. With 2
			// it drops to 1 and the level resumes after the death.
			SelraVanFSM.appFSM.remainingLives--;
			if (SelraVanFSM.appFSM.remainingLives > 0)
			{
				internalState = InternalStates.InitLevelAfterDeath;
			}
			else
			{
				SelraVanFSM.getAudioHub().play(AudioClipId.MATCH_OVER);
					
				parent.AddTransition(addGameOver);
				internalState = InternalStates.GameOver;
			}
			break;
		
		// Terminal: nothing moves on until this state is left.
		case InternalStates.GameOver:
			break;
		}
		
		
	}
	
	/// <summary>
	/// Resets the run counters and reloads level 1 through changeLevel. Enemies are collected
	/// again, because changeLevel may have replaced them.
	/// </summary>
	public void restartGame()
	{
		SelraVanFSM.appFSM.currentLevel = 1;
		SelraVanFSM.appFSM.remainingLives = 3;
		SelraVanFSM.appFSM.gameKilledEnemies = 0;
		
		GameFSM.gameLevelState.changeLevel();
		gameArea.initReferences();
		cacheEnemies();
		
		enemyPopupTimer = playerPopupTimer = 0.0f;
		
		GameFSM.getGameCamera().reset();
	}
	
	public void sendDeathSignal(Transform killerEnemy)
	{
		// Ignores kills after the player is already dead, so one death never starts the dying
		// sequence twice, and after the level is completed, which would discard it.
		if (!player.isDead() && !levelCompleted)
		{
			internalState = InternalStates.PlayerDying;
			myTimer = 0.0f;
			player.die();
			
			GameFSM.getGameCamera().onDeath(player.transform.position, killerEnemy.position);
		}
	}
	
	public void sendBonusSignal(EnemyType bonusType)
	{
		// Bonuses after completion are ignored. Only Star has an effect here, adding one life,
		// which can push remainingLives above 3.
		if (levelCompleted)
		{
			return;
		}
		switch (bonusType)
		{
		case EnemyType.Hearth:
			break;
		
		case EnemyType.Star:
			SelraVanFSM.appFSM.remainingLives++;
			break;
		default:
			break;
		}
	}
}
