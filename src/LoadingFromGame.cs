/*
 * Loading scene shown when coming from the game. It uses the in-game scene wrapper and waits 1.5 s
 * of smoothed frame time before adding the transition to Unlock on every later update. On exit it
 * turns off the game camera.
 */
using UnityEngine;
using AppFSM;

public class LoadingFromGame : GuiSceneState
{
	private AppFSM.Transition tUnlock;
	
	public LoadingFromGame( string name )
		: base( name, null )
	{
		sceneWrapper = new IngameMenuSceneWrapper( "LoadingScene", OnInit, false );
		tUnlock = new AppFSM.Transition( name, "Unlock", AppFSM.TransitionType.TAILCALL );
	}
	
	public override void OnInit()
	{
		base.OnInit();
		
		sceneWrapper.SetSceneRoot( GameObject.Find( "LoadingRoot" ) );
		time = 0f;
	}
	
	private float time = 0f;
	
	public override void OnUpdate()
	{
		if( time > 1.5f )
		{
			parent.AddTransition( tUnlock );
		}
		else
		{
			time += Time.smoothDeltaTime;
		}
		
	}
	
	public override void OnExit()
	{
		base.OnExit();
		
		// Turned off only once this state is left, so the camera stays on behind the loading
		// screen.
		GameFSM.getGameCamera().camera.enabled = false;
	}
}
