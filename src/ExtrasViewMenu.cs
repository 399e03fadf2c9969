/*
 * Shows one gallery image at a time and slides between images on swipes. A small state machine
 * drives the frame. Loading puts the chosen level's background texture and counter into the frame
 * and places it off screen. Enter eases it to x = 0, and Wait then idles. LeftExit and RightExit
 * ease it off one side before returning to Loading. The first image comes from
 * SelraVanFSM.appFSM.currentLevel.
 */
using UnityEngine;

public class ExtrasViewMenu : AppFSM.GuiSceneState
{
	private enum InternalState
	{
		LeftExit,
		RightExit,
		Enter,
		Loading,
		Wait
	};
	
	private InternalState mState;
	private AppFSM.Transition tBack;
	
	private float currentImagePivot;
	private float oldPivot;
	
	private int currentImageNumber;
	private int totalImage;
	
	private GameObject imageRoot;
	private float imageDelta;
	private bool inputEnabled;
	
	private bool guiInited;
	
	private float timer;
	
	public ExtrasViewMenu( string name ) : base( name, null )
	{
		sceneWrapper = new MenuSceneWrapper( "GuiExtrasView", OnInit );
		tBack = new AppFSM.Transition( name, "MainMenu", AppFSM.TransitionType.TAILCALL );
	}
			
	public override void OnInit()
	{
		base.OnInit();		
		sceneWrapper.SetSceneRoot( GameObject.Find( "GuiExtrasViewRoot" ) );
		
		ForgeTwoStateButton backButton = GameObject.Find( "BackButton" ).GetComponent<ForgeTwoStateButton>();
		backButton.releasedAction = new ForgeFsmTransitionAction( parent, tBack );
		sceneWrapper.AddGuiElement( backButton );
		
		//Set the position of the picture as an offset to the origin
		imageRoot = GameObject.Find( "ImageBorder" );
		// The two off-screen positions are +imageDelta and -imageDelta. With the frame placed at x
		// = 10 in the scene, imageDelta is -10, so LeftExit ends at -10 and RightExit ends at 10.
		imageDelta = -( imageRoot.transform.position.x );
		totalImage = 9;
		currentImageNumber = SelraVanFSM.appFSM.currentLevel;
		currentImagePivot = -imageDelta;
		mState = InternalState.Loading;
		
		inputEnabled = false;
		
		guiInited = false;
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		
		timer += Time.deltaTime;
		
		// Runs once, on the first update after init. On screens narrower than 2:3, the image is
		// scaled on x and y by aspect / 0.666666, so an aspect of 0.5 shrinks it to about 0.75 of
		// its size.
		if( !guiInited )
		{
			Transform item = imageRoot.transform.FindChild( "Image" );
			
			float aspect = Camera.mainCamera.GetScreenWidth() / Camera.mainCamera.GetScreenHeight();
			if( aspect < 0.666666f )
			{
				//The current screen is narrower than 2:3
				float delta = aspect / 0.666666f;
				float newX = item.transform.localScale.x * delta;
				float newY = item.transform.localScale.y * delta;
				Vector3 scale = item.transform.localScale;
				scale.x = newX;
				scale.y = newY;
				item.transform.localScale = scale;
			}
			
			guiInited = true;
		}
		
		switch( mState )
		{
		case InternalState.Enter:
			oldPivot = currentImagePivot;
			currentImagePivot = Mathf.Lerp( oldPivot, 0f, 0.15f );
			// Each frame moves 15% of the remaining distance to 0. Once a step is under 0.001, the
			// frame snaps to 0 and input is flagged enabled again.
			if( Mathf.Abs( currentImagePivot - oldPivot ) < 0.001f )
			{
				currentImagePivot = 0;
				mState = InternalState.Wait;
				inputEnabled = true;
			}
			imageRoot.transform.position = new Vector3( currentImagePivot, 
					imageRoot.transform.position.y, imageRoot.transform.position.z );
			break;
		case InternalState.Wait:
			break;
		case InternalState.RightExit:
			oldPivot = currentImagePivot;
			currentImagePivot = Mathf.Lerp( oldPivot, -imageDelta, 0.15f );
			// Exits use a looser 0.1 threshold, so the frame snaps to the edge sooner before the
			// next image loads.
			if( Mathf.Abs( currentImagePivot - oldPivot ) < 0.1f )
			{
				currentImagePivot = -imageDelta;
				mState = InternalState.Loading;
			}
			imageRoot.transform.position = new Vector3( currentImagePivot, 
					imageRoot.transform.position.y, imageRoot.transform.position.z );
			break;
		case InternalState.LeftExit:
			oldPivot = currentImagePivot;
			currentImagePivot = Mathf.Lerp( oldPivot, imageDelta, 0.15f );
			if( Mathf.Abs( currentImagePivot - oldPivot ) < 0.1f )
			{
				currentImagePivot = imageDelta;
				mState = InternalState.Loading;
			}
			imageRoot.transform.position = new Vector3( currentImagePivot, 
					imageRoot.transform.position.y, imageRoot.transform.position.z );
			break;
		case InternalState.Loading:
			//PROCESS :: Attach the image to the frame, update images counter, enter
			GameObject imgH = GameObject.Find( "Image" );
			GameObject imgL = GameObject.Find( "Lock" );
			if( imgH == null )
				Debug.Log( "ERROR in Menu Gallery; Image holder object not found!" ) ;
			else
			{
				Debug.Log( "Load Image: " + currentImageNumber );
				
				CCText myText = GameObject.Find( "Numbers" ).GetComponent<CCText>();
				// Image 3 gives "03/09"; the fixed leading zero suits the single-digit range 1 to
				// 9.
				myText.Text = "0" + currentImageNumber.ToString() + "/09";
				
				GameObject levelConfig = (GameObject)Resources.Load( AppSettings.GAMELEVEL_PREFAB + currentImageNumber );
				LevelConfiguration config = levelConfig.GetComponent<LevelConfiguration>();
				imgH.renderer.material.SetTexture( "_MainTex", config.getBackgroundImageTexture() );
				
				// The lock is hidden only for images 1 up to the highest level unlocked. Image 0,
				// or any image while nothing is unlocked, stays covered.
				if( currentImageNumber > 0 && currentImageNumber <= SelraVanFSM.gameState.getMaxLevelUnlocked()
					&& 0 != SelraVanFSM.gameState.getMaxLevelUnlocked() )
				{
					imgL.renderer.enabled = false;
				}
				else
				{
					imgL.renderer.enabled = true;
				}
				Debug.Log( "Load Image: " + SelraVanFSM.gameState.getMaxLevelUnlocked() );
				// Mirroring x makes the new image enter from the side opposite the exit. After
				// LeftExit ends at -10, the next image starts at 10 and slides left to 0.
				currentImagePivot = -imageRoot.transform.position.x;
				imageRoot.transform.position = new Vector3( currentImagePivot, imageRoot.transform.position.y, imageRoot.transform.position.z );
				mState = InternalState.Enter;
			}
			break;
		}
	}
	
	public override bool OnConsumeInput( AppFSM.InputEvent e )
	{
		// Swipes are taken only 0.5 s after the last one past this gate. The timer restarts even
		// for a swipe refused at image 1 or 9, which then returns false so the event stays
		// unconsumed.
		if( timer > 0.5f && e is AppFSM.SwipeEvent )
		{
			timer = 0;
			
			AppFSM.SwipeEvent swipe = (AppFSM.SwipeEvent)e;
			// A right swipe steps back and slides the frame off to the right; a left swipe steps
			// forward and slides it off to the left.
			if( swipe.direction == AppFSM.SwipeDirection.Right )
			{
				if( currentImageNumber > 1 )
				{
					currentImageNumber--;
					mState = InternalState.RightExit;
					inputEnabled = false;
					return true;
				}
			}
			else if( swipe.direction == AppFSM.SwipeDirection.Left )
			{
				if( currentImageNumber < totalImage )
				{
					currentImageNumber++;
					mState = InternalState.LeftExit;
					inputEnabled = false;
					return true;
				}
			}
			return false;
		}
		
		return base.OnConsumeInput( e );
	}
}
