using UnityEngine;
using AppFSM;

/// <summary>
/// Unlock's screen as an in-game overlay, so the level underneath survives: once unlocked it goes
/// on to AfterUnlock; its back button leaves the game for the main menu.
/// </summary>
public class UnlockFromGame : GuiSceneState
{
	private AppFSM.Transition tAfterUnlock;
	private AppFSM.Transition tMainMenu;
	
	public UnlockFromGame( string name )
		: base( name, null )
	{
		sceneWrapper = new IngameMenuSceneWrapper( "Unlock", OnInit, false );
		tAfterUnlock = new AppFSM.Transition( name, "AfterUnlock", AppFSM.TransitionType.TAILCALL );
		tMainMenu = new AppFSM.Transition( "GameFSM", "MenuFSM", AppFSM.TransitionType.TAILCALL );
	}
	
	public override void OnInit()
	{
		base.OnInit();
		
		sceneWrapper.SetSceneRoot( GameObject.Find( "UnlockRoot" ) );
	}
	
	public override void OnUpdate()
	{
		if( SelraVanFSM.gameState.isUnlocked )
		{
			parent.AddTransition( tAfterUnlock );
		}
		
		if( test.prevPressed )
		{
			test.prevPressed = false;
			MenuFSM.entryPoint = MenuEntryPoint.MainMenu;
			parent.GetParent().AddTransition( tMainMenu );
		}
	}
}
