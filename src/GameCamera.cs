/*
 * Drives an orthographic camera through a small state machine. Start fits the size to the screen.
 * onDeath begins a pan and zoom toward the player, zoomOnEnemy then moves on to the enemy, and
 * reset returns to the resting view. Update advances only the current state and drops back to STAY
 * when a zoom completes. With progressiveLerp on, each frame closes a fixed fraction of the
 * remaining gap; otherwise values are interpolated linearly over the configured durations.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour {
	public float gameOverZoom;
	public float onPlayerZoomTime;
	public float onEnemyZoomTime;
	public bool progressiveLerp;
	public float progressiveLerpSpeed;
	
	private CameraState state;
	
	private Vector3 playerTarget;
	private Vector3 enemyTarget;
	private float timer;
	
	/// <summary>
	/// Resting orthographic size from Start; reset restores it, and the linear player zoom starts
	/// from it.
	/// </summary>
	private float cameraSize;
	
	void Start () {
		
		state = CameraState.STAY;
		
		float screenRatio = camera.GetScreenWidth() / camera.GetScreenHeight();
		// Screens narrower than 2:3 get a larger size so the half-width stays near 5.33 units: a
		// ratio of 0.5 gives 5.333 / 0.5 ≈ 10.67, while wider screens keep 8.
		if (screenRatio < 0.666666f)
		{
			float availableHalfWidth = 8.0f * 0.666666f;
			cameraSize = availableHalfWidth / screenRatio;
		}
		else
		{
			cameraSize = 8.0f;	// standard value
		}
		
		camera.orthographicSize = cameraSize;	// set camera orthographicSize
		
	}
	
	public void onDeath( Vector3 _playerTarget, Vector3 _enemyTarget )
	{
		this.playerTarget = _playerTarget;
		this.enemyTarget = _enemyTarget;
		this.state = CameraState.ZOOMING_ON_PLAYER;
		
		Vector3 p = transform.position;
		p.z = -10f;
		transform.position = p;
		
		timer = 0f;
	}	
	
	public void reset()
	{
		state = CameraState.STAY;
		timer = 0f;
		
		camera.orthographicSize = cameraSize;
		
		Vector3 p = transform.position;
		p.x = 0;
		p.y = 0;
		p.z = -5f;
		transform.position = p;
	}
	
	public void zoomOnEnemy()
	{
		// The timer is not cleared here; the player zoom zeroes it on finishing, so the enemy pan
		// is timed from that point.
		state = CameraState.ZOOMING_ON_ENEMY;
	}
	
	void Update () {
		switch (state)
		{
			case CameraState.STAY:
				return;
			case CameraState.ZOOMING_ON_PLAYER:
				timer += Time.deltaTime;
				if (progressiveLerp)
				{
					// In progressive mode the player zoom stops after one second, whether or not
					// the target was reached.
					if (timer > 1)
					{
						timer = 0f;
						state = CameraState.STAY;
						return;
					}
					
					Vector3 p = transform.position;
					// Lerping by a fixed fraction per frame moves a share of the remaining gap, so
					// the approach slows as it closes and its pace depends on frame rate.
					p.x = Mathf.Lerp(p.x, playerTarget.x, progressiveLerpSpeed);
					p.y = Mathf.Lerp(p.y, playerTarget.y, progressiveLerpSpeed);
					transform.position = p;
					camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, gameOverZoom, progressiveLerpSpeed);
				}
				else
				{
					if (timer > onPlayerZoomTime)
					{
						Vector3 p = transform.position;
						p.x = playerTarget.x;
						p.y = playerTarget.y;
						transform.position = p;
						camera.orthographicSize = gameOverZoom;
						timer = 0f;
						state = CameraState.STAY;
						return;
					}
					
					// f runs 0 to 1; at f = 0.5 the camera is midway between the origin, where
					// reset leaves it, and the player, with size midway to gameOverZoom.
					float f = timer / onPlayerZoomTime;
					float x = Mathf.Lerp(0, playerTarget.x, f);
					float y = Mathf.Lerp(0, playerTarget.y, f);
					float s = Mathf.Lerp(cameraSize, gameOverZoom, f);
					
					Vector3 pos = transform.position;
					pos.x = x;
					pos.y = y;
					transform.position = pos;
					
					camera.orthographicSize = s;
					
				}
				
				break;
			case CameraState.ZOOMING_ON_ENEMY:
				timer += Time.deltaTime;
				if (progressiveLerp)
				{
					Vector3 p = transform.position;
					// This progressive branch ends only when both axes are within 0.01 of the
					// enemy, not after a set time.
					if (Mathf.Abs(p.x - enemyTarget.x) < 0.01f && Mathf.Abs(p.y - enemyTarget.y) < 0.01f)
					{ 
						state = CameraState.STAY;
						return;
					}
					
					p.x = Mathf.Lerp(p.x, enemyTarget.x, progressiveLerpSpeed);
					p.y = Mathf.Lerp(p.y, enemyTarget.y, progressiveLerpSpeed);
					transform.position = p;
					camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, gameOverZoom, progressiveLerpSpeed);
				}
				else
				{
					if (timer > onEnemyZoomTime)
					{
						Vector3 p = transform.position;
						p.x = enemyTarget.x;
						p.y = enemyTarget.y;
						transform.position = p;
						camera.orthographicSize = gameOverZoom;
						state = CameraState.STAY;
						return;
					}
				
					float f = timer / onEnemyZoomTime;
					// The linear pan starts from the player target and leaves the size unchanged
					// until the final snap.
					float x = Mathf.Lerp(playerTarget.x, enemyTarget.x, f);
					float y = Mathf.Lerp(playerTarget.y, enemyTarget.y, f);
					
					Vector3 pos = transform.position;
					pos.x = x;
					pos.y = y;
					transform.position = pos;
				}
				
				break;
		}
	}
}
