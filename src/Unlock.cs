/*
 * Holds the unlock screen. Each update it moves on to AfterUnlock once gameState.isUnlocked is
 * true. When test.prevPressed is set, it clears that flag, logs the parent's name and adds a
 * transition to MainMenu.
 */
using UnityEngine;
using AppFSM;

public class Unlock : GuiSceneState
{
	private AppFSM.Transition tAfterUnlock;
	
	public Unlock( string name )
		: base( name, null )
	{
		sceneWrapper = new MenuSceneWrapper( "Unlock", OnInit );
		tAfterUnlock = new AppFSM.Transition( name, "AfterUnlock", AppFSM.TransitionType.TAILCALL );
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
			Debug.Log( parent.GetName() );
			test.prevPressed = false;
			parent.AddTransition( new AppFSM.Transition( name, "MainMenu", AppFSM.TransitionType.TAILCALL ) );
		}
	}
}
