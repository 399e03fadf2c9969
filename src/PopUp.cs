/*
 * Plays a one-shot pop-up animation on the child "PopUpAnimation". While its Animation plays, the
 * sprite is marked dirty and forced to refresh every frame. Once the animation stops, the sprite's
 * renderer is hidden and the state stays HIDE, doing nothing further.
 */
using UnityEngine;

public class PopUp : MonoBehaviour
{
	private PopUpState state;
	private ForgeSprite popUpSprite;
	private Animation popUpAnimation;
	
	void Start()
	{
		state = PopUpState.POP;
		
		GameObject popUpAnimationObject = transform.FindChild( "PopUpAnimation" ).gameObject;
		popUpSprite = popUpAnimationObject.GetComponent<ForgeSprite>();
		popUpAnimation = popUpAnimationObject.animation;
	}
	
	void Update()
	{
		switch ( state )
		{
			case PopUpState.POP:
				if( popUpAnimation.isPlaying )
				{
					popUpSprite.SetDirty( true );
					popUpSprite.ForcedUpdate();
				}
					
				else
				{
					popUpSprite.renderer.enabled = false;
					state = PopUpState.HIDE;
				}
				break;
				
			case PopUpState.HIDE:
				break;
		}
	}
}
