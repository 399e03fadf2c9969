/*
 * Pages through four tutorial screens (0 to 3) on the first run by sliding one container
 * horizontally, then starts the game. Swipes and the Next button change currentScreenNumber and
 * set isMovingPanel. OnUpdate then eases the container toward that screen's offset. From the last
 * screen, Next hands control from MenuFSM to GameFSM.
 */
using UnityEngine;

public class HowToPlayFirstTimeMenu : AppFSM.GuiSceneState
{
	private AppFSM.Transition tFirstGameStart;
	
	private float currentScreenPivot;
	private int currentScreenNumber;
	
	private GameObject screenRoot;
	private GameObject buttonObject;
	private float screenDelta;
	private bool isMovingPanel;
	private bool isButtonAdded;
	
	private bool guiInited;
	
	private float timer;
	
	public HowToPlayFirstTimeMenu( string name ) : base( name, null )
	{
		sceneWrapper = new MenuSceneWrapper( "GuiHowToPlayFirstTime", OnInit );
		tFirstGameStart = new AppFSM.Transition( "MenuFSM", "GameFSM", AppFSM.TransitionType.TAILCALL );
	}
			
	public override void OnInit()
	{
		base.OnInit();
		sceneWrapper.SetSceneRoot( GameObject.Find( "GuiHowToPlayRoot" ) );

		buttonObject = GameObject.Find( "NextButton" );
		ForgeTwoStateButton nextButton = buttonObject.GetComponent<ForgeTwoStateButton>();
		nextButton.releasedAction = new ForgeDelegateAction( OnNextPressed );
		sceneWrapper.AddGuiElement( nextButton );
		
		screenRoot = GameObject.Find( "HowToPlayContainer" );
		
		currentScreenNumber = 0;
		currentScreenPivot = 0f;
		
		isMovingPanel = false;
		isButtonAdded = false;
		
		guiInited = false;
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		timer += Time.deltaTime;
		
		if( !guiInited )
		{
			// Measured once, on the first update, as the per-screen step. With HowToPlay1 at x 0
			// and HowToPlay2 at x 20, the step is -20, so screen 2 puts the container at -40.
			screenDelta = GameObject.Find("HowToPlay1").transform.position.x - GameObject.Find("HowToPlay2").transform.position.x ;
			
			guiInited = true;
		}
		
		if( isMovingPanel )
		{
			//Smooth the movement
			float oldPivot = currentScreenPivot;
			currentScreenPivot = Mathf.Lerp( oldPivot, currentScreenNumber * screenDelta, 0.15f );
			// Moves 15% of the remaining distance per frame and snaps to the exact offset once a
			// step is under 0.001.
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
		// Swipes and the Next button reset the same timer, so any accepted action blocks both for
		// 0.5 s. A swipe at either end still resets it and returns false.
		if( timer > 0.5 && e is AppFSM.SwipeEvent )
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
		if( timer > 0.5 )
		{
			timer = 0;
			
			// On the last screen, the MenuFSM-to-GameFSM transition is added to the parent's
			// parent rather than to the parent itself.
			if( currentScreenNumber < 3 )
			{
				currentScreenNumber++;
				isMovingPanel = true;
			}
			else
				parent.GetParent().AddTransition( tFirstGameStart );
		}
	}
}
