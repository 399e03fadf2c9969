using UnityEngine;
using AppFSM;

/// <summary>
/// The in-game screen after unlocking: a tap turns the game camera back on and returns to the game,
/// which goes on to level 4.
/// </summary>
public class AfterUnlockFromGame : GuiSceneState
{
	private AppFSM.Transition tReturn;
	
	public AfterUnlockFromGame( string name )
		: base( name, null )
	{
		sceneWrapper = new IngameMenuSceneWrapper( "AfterUnlock", OnInit, false );
		tReturn = new AppFSM.Transition( name, null, AppFSM.TransitionType.RETURN );
	}
	
	public override void OnInit()
	{
		base.OnInit();
		
		sceneWrapper.SetSceneRoot( GameObject.Find( "AfterUnlockRoot" ) );
	}
	
	public override void OnUpdate()
	{
		if( Input.GetButton( "Fire1" ) )
		{
			// LoadingFromGame turned the game camera off on its way here.
			GameFSM.getGameCamera().camera.enabled = true;
			GameFSM.gamePaused = false;
			parent.AddTransition( tReturn );
		}
	}
}
