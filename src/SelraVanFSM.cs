/*
 * Root application state machine. Start builds the game state, the music emitter and the audio hub
 * as children of this object and exposes them through static fields. It then adds the MenuFSM and
 * GameFSM machines. Update advances the machine each frame. The public fields hold per-run values,
 * such as currentLevel, that states read and write through SelraVanFSM.appFSM.
 */
using UnityEngine;

using AppFSM;

public class SelraVanFSM : AppFSM.AppFSMBase
{
	public static GameState gameState = null;
	public static MusicHandler musicHandler = null;
	
	public static SelraVanFSM appFSM = null;
	
	//Application variables: These are actually singletons!
	[HideInInspector]
	public int currentLevel;
	[HideInInspector]
	public float gameTimer;
	[HideInInspector]
	public float gameTimerLimit;
	[HideInInspector]
	public int levelProgress;
	[HideInInspector]
	public int targetProgress;
	[HideInInspector]
	public Texture2D currentLevelBackground;
	[HideInInspector]
	public int remainingLives;
	[HideInInspector]
	public int gameKilledEnemies;
	[HideInInspector]
	public int levelEnemies;
	[HideInInspector]
	public int levelKilledEnemies;
	
	[HideInInspector]
	public float enemySpeedBonusTimer;
	[HideInInspector]
	public float enemySpeedBonusModifier;
	[HideInInspector]
	public float playerSpeedBonusTimer;
	[HideInInspector]
	public float playerSpeedBonusModifier;

	private static AudioHub audioHub= null;
	
	public static AudioHub getAudioHub()
	{
		return audioHub;
	}
	
	void Start()
	{
		base.Start();
		
		//Create the game state object.
		GameObject gameStateObject = (GameObject)Instantiate( Resources.Load( AppSettings.GAMESTATE_PREFAB ) );
		gameStateObject.transform.parent = this.transform;
		gameState = gameStateObject.GetComponent<GameState>();

		// Web player and Windows editor runs start with the game unlocked.
		if( Application.platform == RuntimePlatform.WindowsWebPlayer ||
			Application.platform == RuntimePlatform.OSXWebPlayer ||
			Application.platform == RuntimePlatform.WindowsEditor ||
			Application.platform == RuntimePlatform.WindowsEditor )
		{
			gameState.isUnlocked = true;
		}
		GameObject musicObject = (GameObject)Instantiate( Resources.Load( AppSettings.MUSICEMITTER_PREFAB ) );
		musicObject.transform.parent = this.transform;
		musicHandler = musicObject.GetComponent<MusicHandler>();
		
		MenuFSM m = new MenuFSM( "MenuFSM" );
		GameFSM g = new GameFSM( "GameFSM" );

		AddState( m );
		AddState( g );
		// Only single-touch input reaches the states.
		multiTouchEnabled = false;
		appFSM = this;
		
		GameObject audioPrefab = (GameObject)Resources.Load(AppSettings.AUDIO_HUB_PREFAB);
		GameObject audioGameObject = (GameObject)Instantiate( audioPrefab );
		audioGameObject.transform.parent = this.transform;
		audioHub = audioGameObject.GetComponent<AudioHub>();
		// audioHub is assigned before its clips load, so getAudioHub returns it from this point
		// on.
		audioHub.loadClips();
	}

	void Update()
	{
		UpdateFSM();
	}
}
