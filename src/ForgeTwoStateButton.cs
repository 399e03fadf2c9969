/*
 * Touch button that switches its ForgeSprite between a normal and a pressed texture and colour,
 * plays optional sounds and runs ForgeActions. OnConsumeInput handles only the touch with finger
 * id 0. A Began inside selects the button and fires pressedAction. Moved events while selected
 * swap the graphic as the finger leaves or re-enters. Ended deselects the button and fires
 * releasedAction if the finger is still inside. With autoRelease off, a release inside keeps the
 * pressed graphic and swallows later touches until ForceRelease is called.
 */
using AppFSM;
using UnityEngine;


public class ForgeTwoStateButton : ForgeGuiElement {
	
	[HideInInspector]
	public int _normalAtlasIndex;
	[HideInInspector]
	public int _normalTextureIndex;
	public string normalTexture;
	
	public Color normalColor = new Color(1,1,1,1);
	
	[HideInInspector]
	public int _pressedAtlasIndex;
	[HideInInspector]
	public int _pressedTextureIndex;
	public string pressedTexture;
	
	public Color pressedColor = new Color(1,1,1,1);
	
	public AudioClip onPressedSound;
	public AudioClip onReleasedSound;
	
	public bool autoRelease = true;
	
	/// <summary>
	/// Set when a button without autoRelease is released inside. While it is true, every finger-0
	/// touch is consumed with no effect.
	/// </summary>
	bool holdInput;
	
	protected ForgeSprite sprite;
	protected AudioSource audioSource;
	protected bool selected;
	/// <summary>
	/// Records whether the selected touch is currently inside, so the enter and exit graphics
	/// change only when the finger crosses the edge.
	/// </summary>
	protected bool fingerIn;

	public ForgeAction pressedAction;
	public ForgeAction exitAction;
	public ForgeAction releasedAction;

	void Awake()
	{
		sprite = gameObject.GetComponent<ForgeSprite>();
		audioSource = gameObject.GetComponent<AudioSource>();
	}

	// Use this for initialization
	public override void Start () {
		base.Start();
		selected = false;
		
		holdInput = false; //For when autorelease is false
		
		ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
		if(sprite) {
			sprite.textureName = normalTexture;
		}
		audioSource = gameObject.GetComponent<AudioSource>();		
	}
	
	public override bool OnConsumeInput (InputEvent e) {
		if(e is TouchEvent) {
			TouchEvent te = (TouchEvent)e;
			if(te.fingerId != 0) {
				//If it was sent to a button, the client must be already centralizing multitouch
				return false;
			}
			
			//If autorelease button isn't released, keep holding
			if(holdInput)
			{	
				return true;
			}
			
			switch(te.phase) {
			case TouchPhase.Began:
				if(IsTouchInside(te)) {
					fingerIn = true;
					FingerDown(te);
					return true;
				}
				break;
			case TouchPhase.Moved:
				if(selected){
					//If we've been operating the button, carry on.
					if(!IsTouchInside(te) && fingerIn)
					{
						fingerIn = false;
						FingerExit();
					}
					else if(IsTouchInside(te) && !fingerIn)
					{
						fingerIn = true;
						FingerEnter();
					}
					// Moves are consumed while the button is selected, even when no crossing
					// happens.
					return true;
				}
				break;
			case TouchPhase.Ended:
				if(selected){
					fingerIn = false;
					FingerUp(te);
					return true;
				}
				break;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Clears the hold and shows the normal texture and colour again.
	/// </summary>
	public void ForceRelease()
	{
		holdInput = false;
		
		ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
		if(sprite) {
			sprite.textureName = normalTexture;
			sprite.color = normalColor;
		}
	}

	protected virtual void FingerDown(TouchEvent te) {
		selected = true;
		
		if(pressedAction != null)
		{
			pressedAction.PerformAction();
		}
		
		if(onPressedSound != null && audioSource != null){
			audioSource.clip = onPressedSound;
			audioSource.Play();
		}
		
		ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
		if(sprite) {
			sprite.textureName = pressedTexture;
			sprite.color = pressedColor;
		}
		
	}

	protected virtual void FingerUp(TouchEvent te) {
		selected = false;
		
		bool releaseGraphic = true;
		// A release outside the button cancels it: no action runs, no sound plays, and the normal
		// graphic returns.
		if(IsTouchInside(te)) {
			if(!autoRelease)
			{
				releaseGraphic = false;
				holdInput = true;
			}
			if(releasedAction != null)
			{
				releasedAction.PerformAction();
			}
			
			if(onReleasedSound != null && audioSource != null){
				audioSource.clip = onReleasedSound;
				audioSource.Play();
			}
		} 
		
		if(releaseGraphic)
		{
			ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
			if(sprite) {
				sprite.textureName = normalTexture;
				sprite.color = normalColor;
			}
		}
	}
	
	void FingerExit() {
		ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
		if(sprite) {
			sprite.textureName = normalTexture;
			sprite.color = normalColor;
		}
	}
	
	void FingerEnter()
	{
		ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
		if(sprite) {
			sprite.textureName = pressedTexture;
			sprite.color = pressedColor;
		}
	}
	
	/// <summary>
	/// Disabling clears the selection so later Moved or Ended events are not handled as this
	/// button's touch. holdInput and the sprite graphic are left unchanged.
	/// </summary>
	void OnDisable() {
		selected = false;
		fingerIn = false;
	}
	
	void Update()
	{
	}
}
