/*
 * Moves one enemy around the game area each frame and runs its life cycle. While moving, it
 * reflects off non-empty cells, flees from the crayon while scared, or steers toward the crayon
 * depending on its behavior. It dies when its own cell becomes inner area, and it taunts when its
 * next step would hit an open line. A dying enemy shows a popup after half a second and is then
 * moved to z 1. Trigger callbacks swap velocities between two enemies that meet. setup must run
 * before update, because it caches the game area, the game state, the crayon and the components.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// The states run Moving to Laughing on an open line, or Moving to Dying to PopUpOut to Dead
    /// once the enemy is enclosed. Only resumeAfterDeath leaves Laughing.
    /// </summary>
    private enum InternalState
    {
        Moving,
        Laughing,
        Dying,
        PopUpOut,
        Dead
    };

    public enum EnemyBehavior
    {
        Simple,
        Smart_Bounce,
        Rush
    };
	
	public EnemyType enemyType;

    public GameObject popUpPrefab;
    public EnemyBehavior behavior;

    /// <summary>
    /// isCollided marks a velocity swap already made this frame, so the partner's own trigger
    /// callback does not swap the velocities back. update clears it after moving.
    /// </summary>
    public bool isCollided;
    /// <summary>
    /// While this is set, update skips the position change. OnTriggerStay sets it on this enemy and
    /// clears it on the other enemy.
    /// </summary>
    public bool isOverlapped;

    public float baseSpeed = 1.0f;
    public float halfSize = 0.5f;
    /// <summary>
    /// The starting heading is drawn from this range in degrees. Because deltaX uses the sine, the
    /// angle is measured from the vertical axis.
    /// </summary>
    public float minAngle = 15.0f;
    public float maxAngle = 75.0f;

    /// <summary>
    /// Setting isScared to true restarts currentScaredTime from this many seconds.
    /// </summary>
    public float scaredTime = 3;
    public bool _isScared;
    /// <summary>
    /// While this is positive, update moves the enemy away from the crayon.
    /// </summary>
    float currentScaredTime;
	
    private InternalState mState;
    private string animationIdle;
    private string animationTaunt;
    private ForgeAnimation2d animationHandler;
	private ForgeSprite spriteHandler;
    /// <summary>
    /// Seconds spent in Dying. The popup appears after 0.5.
    /// </summary>
    private float timer;
    private bool dead;

    /// <summary>
    /// setup stores radians here, but update stores the degrees returned by GetAngle and converts
    /// them with Deg2Rad.
    /// </summary>
    private float moveAngle;
    public float deltaX;
    public float deltaY;

    // structures
    private GameAreaHandler gameAreaReference;
    private GamePlay gameStateReference;
    // audio
    AudioClip sfxEnemyKilled_0;
    AudioClip sfxEnemyKilled_1;
    AudioClip sfxTaunt;
    
    Crayon crayon;

    /// <summary>
    /// This is true from the frame the enemy is enclosed, before its death sequence has finished.
    /// </summary>
    public bool isDead()
    {
        return dead;
    }

    public bool isScared
    {
        get {
            return _isScared;
        }
        set { 
            _isScared = value;
            // Setting false leaves the countdown untouched. update sets the flag false only after
            // the countdown has run out.
            if (value)
                currentScaredTime = scaredTime;
        }
    }

    /// <summary>
    /// Picks a random heading and a random position with x in −4..4 and y in −5..5, chooses the
    /// animation names for enemyType, and starts the idle loop.
    /// </summary>
    public void setup(GameAreaHandler gameAreaRef, GamePlay gameStateRef)
    {
		spriteHandler = this.GetComponent<ForgeSprite>();
		crayon = GameFSM.gamePlayState.player;
		
		gameAreaReference = gameAreaRef;
        gameStateReference = gameStateRef;

        mState = InternalState.Moving;

        // For example, 30° with baseSpeed 1 gives deltaX 0.5 and deltaY about 0.866. Each sign
        // then flips with probability one half.
        moveAngle = Random.Range(minAngle, maxAngle) * Mathf.Deg2Rad;
        deltaX = baseSpeed * Mathf.Sin(moveAngle);
        deltaY = baseSpeed * Mathf.Cos(moveAngle);
		spriteHandler.horizontalFlip = false;
        // A fish is flipped only when deltaX stays positive, which matches the later rule
        // horizontalFlip = deltaX > 0.
        if (Random.value < 0.5)
        {
            deltaX = -deltaX;
        }
		else
			if (enemyType == EnemyType.Fish)
				spriteHandler.horizontalFlip = true;
        if (Random.value < 0.5)
        {
            deltaY = -deltaY;
        }
        transform.position = new Vector3(Random.Range(-4f, 4f), Random.Range(-5.0f, 5.0f), -0.5f);

        switch (enemyType)
        {
            case EnemyType.Ink:
                animationIdle = "black_idle";
                animationTaunt = "black_taunt";
                break;
            case EnemyType.Fish:
                animationIdle = "fish_idle";
                animationTaunt = "fish_taunt";
                break;
            case EnemyType.Octopus:
                animationIdle = "octopus_idle";
                animationTaunt = "octopus_taunt";
                break;
            case EnemyType.Hearth:
                animationIdle = "heart_idle";
                animationTaunt = "heart_taunt";
                break;
            case EnemyType.Star:
                animationIdle = "star_idle";
                animationTaunt = "star_taunt";
                break;
            // An unlisted type gets the animation name "ERROR".
            default:
                animationIdle = "ERROR";
                animationTaunt = "ERROR";
                break;
        }
        animationHandler = this.GetComponent<ForgeAnimation2d>();
        animationHandler.PlayAnimation(animationIdle, true);

        // audio
        sfxEnemyKilled_0 = (AudioClip)Resources.Load(AppSettings.SFX_ENEMY_KILLED_0);
        sfxEnemyKilled_1 = (AudioClip)Resources.Load(AppSettings.SFX_ENEMY_KILLED_1);
        sfxTaunt = (AudioClip)Resources.Load(AppSettings.SFX_TAUNT);

        dead = false;
    }

    /// <summary>
    /// Puts a living enemy back into Moving with its idle loop. An enclosed enemy keeps going
    /// through its death sequence.
    /// </summary>
    public void resumeAfterDeath()
    {
        if (!dead)
        {
            animationHandler.PlayAnimation(animationIdle, true);
            mState = InternalState.Moving;
        }
    }

    /// <summary>
    /// The other collider's Enemy component is used directly, so these triggers are expected only
    /// between enemies.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (!isCollided)
        {
            isOverlapped = true;
            other.gameObject.GetComponent<Enemy>().isOverlapped = false;

        }
    }
    void OnTriggerExit(Collider other)
    {
        isOverlapped = false;
    }
    /// <summary>
    /// Two enemies that meet exchange velocities. For example, (1,0) and (0,-1) become (0,-1) and
    /// (1,0).
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (!isCollided)
        {
            isCollided = true;
            other.gameObject.GetComponent<Enemy>().isCollided = true;
            float oldDx = deltaX, oldDy = deltaY;
            deltaX = other.gameObject.GetComponent<Enemy>().deltaX;
            deltaY = other.gameObject.GetComponent<Enemy>().deltaY;
            other.gameObject.GetComponent<Enemy>().deltaX = oldDx;
            other.gameObject.GetComponent<Enemy>().deltaY = oldDy;
        }
    }
    public void update()
    {
        float speedMultiplier = (SelraVanFSM.appFSM.enemySpeedBonusTimer > 0) ? SelraVanFSM.appFSM.enemySpeedBonusModifier : 1f;

        switch (mState)
        {
            case InternalState.Moving:
                // This is the candidate step for the frame. The branches below may reverse or
                // replace it before it is applied.
                float tryMoveX = deltaX * Time.deltaTime * speedMultiplier, tryMoveY = deltaY * Time.deltaTime * speedMultiplier;
                // The enemy's current cell is checked before moving. InnerArea means the crayon
                // has enclosed it.
                PointType pointForEnemy = gameAreaReference.getContentAt(this.transform.position.x, this.transform.position.y);
                if (pointForEnemy == PointType.InnerArea)
                {
                    dead = true;
                    mState = InternalState.Dying;
                    SelraVanFSM.appFSM.gameKilledEnemies++;
                    SelraVanFSM.appFSM.levelKilledEnemies++;
                    // bonus ricezione
                    gameStateReference.sendBonusSignal(enemyType);
                    animationHandler.PlayAnimation("death_explosion", false);
                    // audio
                    if (Random.Range(0,100) > 50) {
                        Debug.Log("###sfxEnemyKilled[0]");
                        audio.clip = sfxEnemyKilled_0;
                    } else {
                        Debug.Log("###sfxEnemyKilled[1]");
                        audio.clip = sfxEnemyKilled_1;
                    }
                    audio.Play();
                    // Resetting timer makes Dying count its half second from this frame.
                    timer = 0;
                }
                else
                {
                    if (pointForEnemy != PointType.Empty) Debug.Log("--> Enemy Unexpected Behaviour: " + transform.position + ", cell content = " + pointForEnemy);
                    // for debug only
                    if (SelraVanFSM.appFSM.gameTimer < -100) {
                        // With gameTimer below −100 the enemy taunts without sending the death
                        // signal.
                        mState = InternalState.Laughing;
                        animationHandler.PlayAnimation(animationTaunt, true);
                    } else if (gameAreaReference.checkCollisionWithOpenLineInRect(transform.position.x + tryMoveX, transform.position.y + tryMoveY, halfSize, halfSize))
                    {
                        // The check uses the position after this frame's step and a square of
                        // halfSize, so the enemy reacts before it reaches the line.
                        mState = InternalState.Laughing;
                        gameStateReference.sendDeathSignal(transform);
                        animationHandler.PlayAnimation(animationTaunt, true);
                        audio.clip = sfxTaunt;
                        audio.Play();
                    }
                    else
                    {
                        if (currentScaredTime > 0) { // state = Scared
                            currentScaredTime -= Time.deltaTime;
                            // GetAngle from the crayon to the enemy points away from the crayon.
                            // The flee step is taken only if its target cell is empty. Otherwise
                            // the current heading is reflected as in Simple.
                            moveAngle = GetAngle(crayon.gameObject.transform.position, transform.position);
                            float newDeltaX = baseSpeed * Mathf.Cos(moveAngle * Mathf.Deg2Rad), newDeltaY = baseSpeed * Mathf.Sin(moveAngle * Mathf.Deg2Rad);
                            float tryScaredX = newDeltaX * Time.deltaTime * speedMultiplier, tryScaredY = newDeltaY * Time.deltaTime * speedMultiplier;
                            if (gameAreaReference.getContentAt( transform.position.x + tryScaredX, transform.position.y + tryScaredY) == PointType.Empty) {
                                tryMoveX = tryScaredX;
                                tryMoveY = tryScaredY;
                                deltaX = newDeltaX;
                                deltaY = newDeltaY;
                            } else {
                                 pointForEnemy = gameAreaReference.getContentAt(transform.position.x + tryMoveX, transform.position.y + tryMoveY);
                                if (pointForEnemy != PointType.Empty) {

                                    // Each axis is tested on its own. A blocked x move reverses
                                    // deltaX, a blocked y move reverses deltaY, and a corner
                                    // reverses both.
                                    PointType reverseXPointForEnemy = gameAreaReference.getContentAt(transform.position.x + tryMoveX, transform.position.y);
                                    if (reverseXPointForEnemy != PointType.Empty)
                                    {
                                        deltaX = -deltaX;
                                        tryMoveX = -tryMoveX;
										if (enemyType == EnemyType.Fish)
											spriteHandler.horizontalFlip = (deltaX > 0);
                                    }
                                    PointType reverseYPointForEnemy = gameAreaReference.getContentAt(transform.position.x, transform.position.y + tryMoveY);
                                    if (reverseYPointForEnemy != PointType.Empty)
                                    {
                                        deltaY = -deltaY;
                                        tryMoveY = -tryMoveY;
                                    }
                                }
                            }
                        }
                        else { // state = Normal
                            // Clears the flag once the scared countdown has run out.
                            isScared = false;
                            switch (behavior)
                            {
                                case EnemyBehavior.Simple:
                                    pointForEnemy = gameAreaReference.getContentAt(transform.position.x + tryMoveX, transform.position.y + tryMoveY);
                                    if (pointForEnemy != PointType.Empty) {

                                        PointType reverseXPointForEnemy = gameAreaReference.getContentAt(transform.position.x + tryMoveX, transform.position.y);
                                        if (reverseXPointForEnemy != PointType.Empty)
                                        {
                                            deltaX = -deltaX;
                                            tryMoveX = -tryMoveX;
											if (enemyType == EnemyType.Fish)
												spriteHandler.horizontalFlip = (deltaX > 0);
                                        }
                                        PointType reverseYPointForEnemy = gameAreaReference.getContentAt(transform.position.x, transform.position.y + tryMoveY);
                                        if (reverseYPointForEnemy != PointType.Empty)
                                        {
                                            deltaY = -deltaY;
                                            tryMoveY = -tryMoveY;
                                        }
                                    }
                                    break;
                                case EnemyBehavior.Smart_Bounce:
                                    pointForEnemy = gameAreaReference.getContentAt(transform.position.x + tryMoveX, transform.position.y + tryMoveY);
                                    // When the next cell is blocked, Smart_Bounce steers toward
                                    // the crayon instead of reflecting. It falls back to the
                                    // Simple reflection if that step is blocked too. isCollided
                                    // skips the steering, so a velocity swap made this frame is
                                    // kept.
                                    if (pointForEnemy != PointType.Empty && !isCollided) {
                                        moveAngle = GetAngle(transform.position, crayon.gameObject.transform.position);
                                        float newDeltaX = baseSpeed * Mathf.Cos(moveAngle * Mathf.Deg2Rad), newDeltaY = baseSpeed * Mathf.Sin(moveAngle * Mathf.Deg2Rad);
                                        float tryBounceX = newDeltaX * Time.deltaTime * speedMultiplier, tryBounceY = newDeltaY * Time.deltaTime * speedMultiplier;
                                        if (gameAreaReference.getContentAt(transform.position.x + tryBounceX, transform.position.y + tryBounceY) == PointType.Empty) {
                                            tryMoveX = tryBounceX;
                                            tryMoveY = tryBounceY;
                                            deltaX = newDeltaX;
                                            deltaY = newDeltaY;
                                        } else goto case EnemyBehavior.Simple;
                                    }
                                    break;
                                case EnemyBehavior.Rush:
                                    // Rush chases the crayon only while it is drawing a line.
                                    // Otherwise, or when the chase step is blocked, it behaves
                                    // like Simple.
                                    if (crayon.moveState == Crayon.MoveState.DrawLine && !isCollided) {
                                        moveAngle = GetAngle(transform.position, crayon.gameObject.transform.position);
                                        float newDeltaX = baseSpeed * Mathf.Cos(moveAngle * Mathf.Deg2Rad), newDeltaY = baseSpeed * Mathf.Sin(moveAngle * Mathf.Deg2Rad);
                                        float tryRushX = newDeltaX * Time.deltaTime * speedMultiplier, tryRushY = newDeltaY * Time.deltaTime * speedMultiplier;
                                        if (gameAreaReference.getContentAt(transform.position.x + tryRushX, transform.position.y + tryRushY) == PointType.Empty) {
                                            tryMoveX = tryRushX;
                                            tryMoveY = tryRushY;
                                            deltaX = newDeltaX;
                                            deltaY = newDeltaY;
                                        } else goto case EnemyBehavior.Simple;
                                    } else goto case EnemyBehavior.Simple;
                                    break;
                            }
                        }
                        // An overlapped enemy stays still for this frame. isCollided is then
                        // cleared so that the next trigger enter can swap velocities again.
                        if (!isOverlapped) transform.position = new Vector3(transform.position.x + tryMoveX, transform.position.y + tryMoveY, -0.5f);
                        isCollided = false;
                    }
                }
                break;
            case InternalState.Laughing:
                break;
            case InternalState.Dying:
                timer += Time.deltaTime;
                if (timer > 0.5f)
                {
                    // The popup is requested once, as the state moves on to PopUpOut.
                    gameStateReference.showPopUp(enemyType);
                    mState = InternalState.PopUpOut;
                }
                break;
            case InternalState.PopUpOut:
                // Waits for the non-looping death_explosion animation to finish, then moves the
                // enemy to z 1.
                if (!animationHandler.IsPlaying())
                {
                    transform.position = new Vector3(transform.position.x, transform.position.y, 1.0f);
                    mState = InternalState.Dead;
                }
                break;
            case InternalState.Dead:
                break;
        }
    }
	
	// gli angoli partono da destra in senso antiorario
	private float GetAngle(Vector2 pos1, Vector2 pos2)
	{
		// For relativePos (0,1), Angle gives 90 and the cross product with (1,0,0) has z = −1, so
		// the result stays 90. For (0,−1), z = +1 and the result is 270. Results are in degrees
		// from 0 up to 360.
		Vector2 relativePos = pos2 - pos1;
		Vector2 referenceAxis = new Vector2(1,0);
		float theta = Vector2.Angle(relativePos, referenceAxis);
	 
		if (Vector3.Cross(relativePos, referenceAxis).z > 0)
		    theta = 360f - theta;
	 
		return theta;
	}

}
