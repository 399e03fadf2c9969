/*
 * Shows the same four-screen tutorial, reached from the options menu, with Back and Next buttons
 * as well as swipes. OnUpdate eases the container toward currentScreenNumber * screenDelta, where
 * screenDelta is measured once from the first two screens. Back on the first screen, or Next on
 * the last, returns to OptionsMenu.
 */
using UnityEngine;

public class HowToPlayMenu : AppFSM.GuiSceneState
{
	private AppFSM.Transition tBack;
	
	private float currentScreenPivot;
	private int currentScreenNumber;
	
	private GameObject screenRoot;
	private float screenDelta;
	private bool isMovingPanel;
	
	private bool guiInited;
	
	private float timer;
	
	public HowToPlayMenu( string name ) : base( name, null )
	{
		sceneWrapper = new MenuSceneWrapper( "GuiHowToPlay", OnInit );
		tBack = new AppFSM.Transition( name, "OptionsMenu", AppFSM.TransitionType.TAILCALL );
	}
			
	public override void OnInit()
	{
		base.OnInit();
		sceneWrapper.SetSceneRoot( GameObject.Find( "GuiHowToPlayRoot" ) );

		ForgeTwoStateButton backButton = GameObject.Find( "BackButton" ).GetComponent<ForgeTwoStateButton>();
		backButton.releasedAction = new ForgeDelegateAction( OnPreviousPressed );
		sceneWrapper.AddGuiElement( backButton );
		
		ForgeTwoStateButton nextButton = GameObject.Find( "NextButton" ).GetComponent<ForgeTwoStateButton>();
		nextButton.releasedAction = new ForgeDelegateAction( OnNextPressed );
		sceneWrapper.AddGuiElement( nextButton );
		
		screenRoot = GameObject.Find( "HowToPlayContainer" );
		
		currentScreenNumber = 0;
		currentScreenPivot = 0;
		
		isMovingPanel = false;
		
		guiInited = false;
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		timer += Time.deltaTime;
		
		if( !guiInited )
		{
			screenDelta = GameObject.Find("HowToPlay1").transform.position.x - GameObject.Find("HowToPlay2").transform.position.x ;
			
			guiInited = true;
		}
		
		if( isMovingPanel )
		{
			//Smooth the movement
			float oldPivot = currentScreenPivot;
			// Easing from 0 toward -40 gives -6, then -11.1, then -15.4 and so on. The container
			// snaps to -40 once a step falls under 0.001.
			currentScreenPivot = Mathf.Lerp( oldPivot, currentScreenNumber * screenDelta, 0.15f );
			if( Mathf.Abs( currentScreenPivot - oldPivot ) < 0.001f )
			{
				currentScreenPivot = currentScreenNumber * screenDelta;
				isMovingPanel = false;
			}			
			screenRoot.transform.position = new Vector3( currentScreenPivot, screenRoot.transform.position.y, screenRoot.transform.position.z );
		}
	}
	
	public override bool OnConsumeInput( AppFSM.InputEvent e )
	{
		// Buttons and swipes share one timer, so any accepted action blocks the rest for 0.5 s. A
		// gated swipe resets the timer even when it cannot move, then returns false.
		if( timer > 0.5f && e is AppFSM.SwipeEvent )
		{
			timer = 0;
			
			AppFSM.SwipeEvent swipe = (AppFSM.SwipeEvent)e;
			if( swipe.direction == AppFSM.SwipeDirection.Right )
			{
				if( currentScreenNumber > 0 )
				{
					currentScreenNumber--;
					isMovingPanel = true;
					return true;
				}				
			}
			else if( swipe.direction == AppFSM.SwipeDirection.Left )
			{
				if( currentScreenNumber < 3 )
				{
					currentScreenNumber++;
					isMovingPanel = true;
					return true;
				}
			}
			return false;
		}
		
		return base.OnConsumeInput( e );
	}
	
	public void OnNextPressed()
	{
		if( timer > 0.5f )
		{
			timer = 0;
			
			// Unlike swipes, the buttons do not stop at the ends; they leave the tutorial instead.
			if( currentScreenNumber < 3 )
			{
				currentScreenNumber++;
				isMovingPanel = true;
			}
			else
				parent.AddTransition( tBack );
		}
	}
	
	public void OnPreviousPressed()
	{
		if( timer > 0.5f )
		{
			timer = 0;
			
			// Back on screen 0 leaves the tutorial the same way Next does on screen 3.
			if( currentScreenNumber > 0 )
			{
				currentScreenNumber--;
				isMovingPanel = true;
			}				
			else
				parent.AddTransition( tBack );
		}
	}
}
