/*
 * Drives the player's crayon. Each frame, update either walks it along the border of the game area
 * or draws a new line across it, depending on moveState, and then moves the transform to the
 * cursor position returned by GameAreaHandler. Swipes reach move, which either starts a line
 * perpendicular to the current heading or reverses the border walk. A double tap calls Scream,
 * which scares every enemy and starts a cooldown that only counts down while the crayon is moving.
 * setup must run before update or move, because it stores the game area reference and the
 * animation component that they use.
 */
using UnityEngine;

public class Crayon : MonoBehaviour
{
    private const float zPos = -0.75f; // cursor e pennarello sono allo stesso livello di profondita'
    public float Speed = 1.0f;
    /// <summary>
    /// This field is public so that Enemy's Rush behavior can check whether the crayon is drawing a
    /// line.
    /// </summary>
    public MoveState moveState;
    /// <summary>
    /// This is the state to go back to when the scream animation ends. Scream saves it.
    /// </summary>
    private MoveState lastMoveState;
    /// <summary>
    /// This is the amount returned by the last moveAlongBorders or moveDrawingLines call. It is
    /// added to the next frame's requested distance.
    /// </summary>
    private float remainingMove;
    private bool moveCounterClockwise;
    /// <summary>
    /// During FollowBorders this is read back from the game area every frame. During DrawLine only
    /// move changes it.
    /// </summary>
    private MoveDirection currentDirection;
    private bool imDead;
    private ForgeAnimation2d animationHandler;
	/// <summary>
	/// A scream starts a cooldown of this many seconds. coolStep is the number of steps that
	/// GetCoolDown maps the cooldown onto.
	/// </summary>
	private float screamCoolDown = 10;
	public int coolStep = 6;
	
    public enum MoveState
    {
        FollowBorders,
        DrawLine,
        StayDead,
		Scream
    };

    // structures
    private GameAreaHandler gameAreaReference;
    // audio
    AudioClip sfxAreaColored;
    AudioClip sfxCrayonKilled;
    AudioClip sfxScream;
    
    private float lastTapTime;
	private float lastScreamTime;
    /// <summary>
    /// This holds the seconds left before another scream is allowed. Exactly zero means the scream
    /// is ready.
    /// </summary>
    private float coolDownTime;

    /// <summary>
    /// Puts the crayon on the border walk, heading Up and clockwise, at the cursor's screen
    /// position. It also starts the idle loop and loads the sound clips.
    /// </summary>
    public void setup(GameAreaHandler gameAreaRef)
    {
	
        gameAreaReference = gameAreaRef;

        moveState = MoveState.FollowBorders;
        moveCounterClockwise = false;
        currentDirection = MoveDirection.Up;
        this.transform.position = gameAreaReference.getCursorScreenPosition(zPos);

        remainingMove = 0;

        imDead = false;
        animationHandler = this.GetComponent<ForgeAnimation2d>();
        animationHandler.PlayAnimation("crayon_idle", true);

        // audio
        sfxAreaColored = (AudioClip)Resources.Load(AppSettings.SFX_AREA_COLORED);
        sfxCrayonKilled = (AudioClip)Resources.Load(AppSettings.SFX_CRAYON_KILLED);
        sfxScream = (AudioClip)Resources.Load(AppSettings.SFX_CRAYON_SCREAM);
        
		coolDownTime = 0;
    }
	
	public int GetCoolDown() {
		// With screamCoolDown 10 and coolStep 6: just after a scream the result is floor(0/10*6) =
		// 0; with 5 seconds left it is floor(0.5*6) = 3; when ready it is 6. The clamp keeps the
		// result at most coolStep.
		int cooldown = Mathf.FloorToInt((screamCoolDown-coolDownTime)/screamCoolDown*coolStep);
		return cooldown > coolStep ? coolStep : cooldown;
	}
	
	public void Scream()
	{
		// The exact comparison with zero works because update clamps the countdown to 0 instead of
		// letting it go negative.
		if (coolDownTime == 0){
			animationHandler.PlayAnimation("crayon_scream", false);
	        // This is remembered so that update can go back to the border walk or the line drawing
	        // once the non-looping scream animation has finished.
	        lastMoveState = moveState;
	        moveState = MoveState.Scream;
	        audio.clip = sfxScream;
	        audio.Play();
			// Shakes the main camera for one second.
			iTween.ShakePosition(Camera.mainCamera.gameObject,new Vector3(.2f,.2f,0),1);
			coolDownTime = screamCoolDown;
			lastScreamTime = Time.time;
			// Setting isScared to true on each enemy also restarts that enemy's scared timer at
			// its full scaredTime.
			foreach (Enemy e in GameFSM.gamePlayState.enemies) {
				e.isScared = true;
			}
		} else
			audio.PlayOneShot((AudioClip)Resources.Load(AppSettings.SFX_ABILITY_NOT_READY));

	}

    public void update()
    {
        // The bonus modifier applies only while SelraVanFSM.appFSM's player speed bonus timer is
        // positive. Otherwise the multiplier is 1.
        float speedMultiplier = (SelraVanFSM.appFSM.playerSpeedBonusTimer > 0) ? SelraVanFSM.appFSM.playerSpeedBonusModifier : 1f;
		
        switch (moveState)
        {
            case MoveState.FollowBorders:
                // The requested distance is this frame's step plus the carried amount. For
                // example, Speed 1, deltaTime 0.02, multiplier 1 and a carried 0.005 ask for
                // 0.025.
                remainingMove = gameAreaReference.moveAlongBorders(moveCounterClockwise, Speed * Time.deltaTime * speedMultiplier + remainingMove);
                this.transform.position = gameAreaReference.getCursorScreenPosition(zPos);
                // This keeps currentDirection matching the last border move, which is the
                // direction that move compares swipes against.
                currentDirection = gameAreaReference.getLastMoveDirection();
                break;
            case MoveState.DrawLine:
                DrawResult result;
                remainingMove = gameAreaReference.moveDrawingLines(currentDirection, Speed * Time.deltaTime * speedMultiplier + remainingMove, out result);
                // Closing an area sends the crayon back to the border walk. shouldReverseDirection
                // decides whether the walking direction flips.
                if (result == DrawResult.ClosedArea)
                {
                    moveState = MoveState.FollowBorders;
                    if (gameAreaReference.shouldReverseDirection(moveCounterClockwise))
                    {
                        moveCounterClockwise = !moveCounterClockwise;
						
                    }
                    audio.clip = sfxAreaColored;
                    audio.Play();
                }
                else if (result == DrawResult.TouchedLine)
                {
                    // Touching a line kills the crayon, and then the camera is told where the
                    // death happened.
                    this.die();
                    GameFSM.getGameCamera().onDeath(transform.position, transform.position);
                }
                // This runs on every DrawLine frame, whatever the draw result.
                gameAreaReference.copyDataToTextureFake();
                this.transform.position = gameAreaReference.getCursorScreenPosition(zPos);
                break;
            // Once the death animation has finished, the crayon is moved to z 1 and the camera
            // zooms on the enemy. Because the state never changes, this repeats every frame while
            // the crayon is dead.
            case MoveState.StayDead:                
                if (!animationHandler.IsPlaying())
                {
                    this.transform.position = new Vector3(0, 0, 1.0f);
                    GameFSM.getGameCamera().zoomOnEnemy();
                }
                break;
			case MoveState.Scream:
				// Movement and swipes stay frozen until the scream animation ends. Then the saved
				// state and the idle loop come back.
				if (!animationHandler.IsPlaying()) {
                    moveState = lastMoveState;
                    animationHandler.PlayAnimation("crayon_idle", true);
                }
				else {
					
				}
				break;
            default:
                Debug.Log("ERROR: Undefined Crayon Move State: " + moveState);
                break;
        }
		// evaluate screamCoolDown
		if (moveState == MoveState.DrawLine || moveState == MoveState.FollowBorders){
			
			// The cooldown and the double-tap check run only in the two moving states, so time
			// spent screaming or dead neither shortens the cooldown nor starts a new scream.
			coolDownTime -= Time.deltaTime;
			if (coolDownTime < 0)
				coolDownTime = 0;
				
			// rilevatore di doppio tap
	        if (Input.GetButtonDown("Fire1"))
	        {
	            // A second Fire1 press less than 0.2 seconds after the recorded tap triggers
	            // Scream. The tap that triggers it does not update lastTapTime. Requiring
	            // lastTapTime to be non-zero keeps the first tap of a session from counting as a
	            // double tap.
	            if (Time.time - lastTapTime < 0.2 && lastTapTime != 0)
	                Scream(); // trigger
	            else
	                lastTapTime = Time.time;
	        }
		}
    }

    /// <summary>
    /// The imDead guard makes a second call do nothing, so the death animation and sound are not
    /// restarted.
    /// </summary>
    public void die()
    {
        if (!imDead)
        {
            imDead = true;
            animationHandler.PlayAnimation("crayon_death", false);
            // audio
            audio.clip = sfxCrayonKilled;
            audio.Play();

            moveState = MoveState.StayDead;
        }
    }

    public bool isDead()
    {
        return imDead;
    }

    /// <summary>
    /// Turns a swipe into one of three outcomes, judged against currentDirection. A swipe opposite
    /// to the heading reverses the border walk, and only while following borders. A perpendicular
    /// swipe starts or turns a drawn line, if the game area allows the turn. A swipe along the
    /// heading does nothing.
    /// </summary>
    public void move(AppFSM.SwipeEvent se)
    {
        // Swipes are ignored while the crayon is dead or screaming.
        if (moveState == MoveState.StayDead || moveState == MoveState.Scream)
            return;

        bool invertDirection = false;
        MoveDirection newMoveDirection = MoveDirection.Undefined;

        switch (se.direction)
        {
            case AppFSM.SwipeDirection.Right:
                switch (currentDirection)
                {
                    case MoveDirection.Right:
                        break;
                    case MoveDirection.Left:
                        if (moveState == MoveState.FollowBorders)
                        {
                            moveCounterClockwise = !moveCounterClockwise;
                            invertDirection = true;
                        }
                        break;
                    case MoveDirection.Up:
                        // Swiping right while heading up is a right turn, so canTurnRight is
                        // asked. The Down case below asks canTurnLeft because, while heading down,
                        // the same swipe is a left turn.
                        if (gameAreaReference.canTurnRight())
                        {
                            // holdPosition is called only when leaving the border. A turn made
                            // while already drawing only changes direction.
                            if (moveState == MoveState.FollowBorders)
                                gameAreaReference.holdPosition();
                            newMoveDirection = MoveDirection.Right;
                            moveState = MoveState.DrawLine;
                            invertDirection = true;
                        }
                        break;
                    case MoveDirection.Down:
                        if (gameAreaReference.canTurnLeft())
                        {
                            if (moveState == MoveState.FollowBorders)
                                gameAreaReference.holdPosition();
                            newMoveDirection = MoveDirection.Right;
                            moveState = MoveState.DrawLine;
                            invertDirection = true;
                        }
                        break;
                }
                break;
            case AppFSM.SwipeDirection.Left:
                switch (currentDirection)
                {
                    case MoveDirection.Right:
                        if (moveState == MoveState.FollowBorders)
                        {
                            moveCounterClockwise = !moveCounterClockwise;
                            invertDirection = true;
                        }
                        break;
                    case MoveDirection.Left:
                        break;
                    case MoveDirection.Up:
                        if (gameAreaReference.canTurnLeft())
                        {
                            if (moveState == MoveState.FollowBorders)
                                gameAreaReference.holdPosition();
                            newMoveDirection = MoveDirection.Left;
                            moveState = MoveState.DrawLine;
                            invertDirection = true;
                        }
                        break;
                    case MoveDirection.Down:
                        if (gameAreaReference.canTurnRight())
                        {
                            if (moveState == MoveState.FollowBorders)
                                gameAreaReference.holdPosition();
                            newMoveDirection = MoveDirection.Left;
                            moveState = MoveState.DrawLine;
                            invertDirection = true;
                        }
                        break;
                }
                break;
            case AppFSM.SwipeDirection.Down:
                switch (currentDirection)
                {
                    case MoveDirection.Right:
                        if (gameAreaReference.canTurnRight())
                        {
                            if (moveState == MoveState.FollowBorders)
                                gameAreaReference.holdPosition();
                            newMoveDirection = MoveDirection.Down;
                            moveState = MoveState.DrawLine;
                            invertDirection = true;
                        }
                        break;
                    case MoveDirection.Left:
                        if (gameAreaReference.canTurnLeft())
                        {
                            if (moveState == MoveState.FollowBorders)
                                gameAreaReference.holdPosition();
                            newMoveDirection = MoveDirection.Down;
                            moveState = MoveState.DrawLine;
                            invertDirection = true;
                        }
                        break;
                    case MoveDirection.Up:
                        if (moveState == MoveState.FollowBorders)
                        {
                            moveCounterClockwise = !moveCounterClockwise;
                            invertDirection = true;
                        }
                        break;
                    case MoveDirection.Down:
                        break;
                }
                break;
            case AppFSM.SwipeDirection.Up:
                switch (currentDirection)
                {
                    case MoveDirection.Right:
                        if (gameAreaReference.canTurnLeft())
                        {
                            if (moveState == MoveState.FollowBorders)
                                gameAreaReference.holdPosition();
                            newMoveDirection = MoveDirection.Up;
                            moveState = MoveState.DrawLine;
                            invertDirection = true;
                        }
                        break;
                    case MoveDirection.Left:
                        if (gameAreaReference.canTurnRight())
                        {
                            if (moveState == MoveState.FollowBorders)
                                gameAreaReference.holdPosition();
                            newMoveDirection = MoveDirection.Up;
                            moveState = MoveState.DrawLine;
                            invertDirection = true;
                        }
                        break;
                    case MoveDirection.Up:
                        break;
                    case MoveDirection.Down:
                        if (moveState == MoveState.FollowBorders)
                        {
                            moveCounterClockwise = !moveCounterClockwise;
                            invertDirection = true;
                        }
                        break;
                }
                break;
            case AppFSM.SwipeDirection.None:
                Debug.Log("ERROR: Swipe event with no direction received.");
                break;
        }

        // Undefined means no turn was accepted, so the heading stays as it was.
        if (newMoveDirection != MoveDirection.Undefined)
            currentDirection = newMoveDirection;
    }
}
