/*
 * Shows the loading scene for just over half a second, counted with Time.smoothDeltaTime and
 * logged each frame. It then adds the transition to Unlock on every update past that point.
 */
using UnityEngine;
using AppFSM;

public class Loading : GuiSceneState
{
	private AppFSM.Transition tUnlock;
	
	public Loading( string name )
		: base( name, null )
	{
		sceneWrapper = new MenuSceneWrapper( "LoadingScene", OnInit );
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
		if( time > 0.5f )
		{
			parent.AddTransition( tUnlock );
		}
		else
		{
			time += Time.smoothDeltaTime;
			Debug.Log( time );
		}
	}
}
