/*
 * Builds the gallery picker. On init it gives one button to each unlocked level, up to the highest
 * level unlocked. Each button carries its level number on press and moves to ExtrasViewMenu on
 * release. The back button is hooked to MainMenu. In each later frame, the locked overlays of
 * unlocked levels fade out one after another, and locked levels keep theirs.
 */
using UnityEngine;

public class ExtrasMenu : AppFSM.GuiSceneState
{
	private AppFSM.Transition tBack;
	private AppFSM.Transition tShowImage;
	
	private GameObject[ ] overlay;
	private int maxLevel;
	
	private float timer;
	
	public ExtrasMenu( string name ) : base( name, null )
	{
		sceneWrapper = new MenuSceneWrapper( "GuiExtras", OnInit );
		tBack = new AppFSM.Transition( name, "MainMenu", AppFSM.TransitionType.TAILCALL );
		tShowImage = new AppFSM.Transition( name, "ExtrasViewMenu", AppFSM.TransitionType.TAILCALL );
	}
			
	public override void OnInit()
	{
		base.OnInit();		
		sceneWrapper.SetSceneRoot( GameObject.Find( "GuiExtrasRoot" ) );
		
		maxLevel = SelraVanFSM.gameState.getMaxLevelUnlocked();
		// Overlays are looked up for all sixteen slots, but OnUpdate fades only the first maxLevel
		// of them.
		overlay = new GameObject[16];
		
		for ( int i = 0; i < 16; i++ )
		{
			int level = i + 1;
			overlay[i] = GameObject.Find( "LockedOverlay" + level );
			
			//Activate only Levels that has been played; the rest are locked
			if ( i < maxLevel )
			{
				ForgeTwoStateButton selectExtraButton = GameObject.Find( "SelectLevelButton" + level ).GetComponent<ForgeTwoStateButton>();
				// The press action carries the level number and the release action changes state,
				// so one full press-and-release does both.
				selectExtraButton.pressedAction = new ImageSelectionAction( level );
				selectExtraButton.releasedAction = new ForgeFsmTransitionAction( parent, tShowImage );
				sceneWrapper.AddGuiElement( selectExtraButton );
			}
		}
	
		ForgeTwoStateButton backButton = GameObject.Find( "BackButton" ).GetComponent<ForgeTwoStateButton>();
		backButton.releasedAction = new ForgeFsmTransitionAction( parent, tBack );
		sceneWrapper.AddGuiElement( backButton );
		
		//reset level to main menu when first reach this menu
		SelraVanFSM.appFSM.currentLevel = 0;
		
		timer = 0;
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		timer += Time.deltaTime;
		
		// Fades are staggered by 0.1 s per slot. Slot 3 starts at 0.3 s, and at timer 0.5 its
		// alpha is 1 - 0.2 * 2 = 0.6. Once the timer passes start + FADE_TIME, the overlay is
		// forced fully transparent.
		for ( int i = 0; i < maxLevel; i++ )
		{
			float start = i * 0.1f;
			float end = start + AppSettings.FADE_TIME;
			
			ForgeSprite mySprite = overlay[i].GetComponent<ForgeSprite>();
			if ( timer > end )
				mySprite.color = new Color( 1, 1, 1, 0 );			
			else if ( timer > start )
				mySprite.color = new Color( 1, 1, 1, 1 - ( timer - start ) * 2 );
		}
	}
	
	public override void OnExit()
	{
		base.OnExit();
		
		Debug.Log( "Selected Image = " + SelraVanFSM.appFSM.currentLevel );
	}
}
