using UnityEngine;
using AppFSM;

/// <summary>
/// The menu screen after unlocking: a tap leads to the main menu.
/// </summary>
public class AfterUnlock : GuiSceneState
{
	private AppFSM.Transition tMainMenu;
	
	public AfterUnlock( string name )
		: base( name, null )
	{
		sceneWrapper = new MenuSceneWrapper( "AfterUnlock", OnInit );
		tMainMenu = new AppFSM.Transition( name, "MainMenu", AppFSM.TransitionType.TAILCALL );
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
			parent.AddTransition( tMainMenu );
		}
	}
}
