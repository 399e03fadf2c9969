/*
 * A horizontal slider knob driven by the first touch: pressing on its collider selects it,
 * dragging moves it along local x within a range and updates a 0 to 100 percentage, and releasing
 * deselects it. Each stage can run a ForgeAction, and pressing and releasing also swap texture and
 * colour and play a sound. The range starts at the knob's x after resolution adaptation and
 * extends by sliderLength, scaled the same way as the position.
 */
using UnityEngine;

public class ForgeSliderButton : ForgeGuiElement
{
    // the current values of the resource ids for the atlasses
    [HideInInspector]
    public int _normalAtlasIndex;
    [HideInInspector]
    public int _normalTextureIndex;
    [HideInInspector]
    public int _pressedAtlasIndex;
    [HideInInspector]
    public int _pressedTextureIndex;

    public string normalTexture;
    public string pressedTexture;

    public Color normalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color pressedColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    public AudioClip onPressedSound;
    public AudioClip onReleasedSound;

    protected ForgeSprite sprite;
    protected AudioSource audioSource;
    protected bool selected = false;

    public ForgeAction pressedAction = null;
    public ForgeAction movedAction = null;
    public ForgeAction releasedAction = null;

    public float sliderLength;
    protected float maxHorizontalPosition;
    protected float minHorizontalPosition;

    protected float _percentage = 0.0f;

	/// <summary>
	/// The setter clamps to 0..100 but leaves the knob where it is; SetPositionToPercentage is what
	/// moves it.
	/// </summary>
	public float percentage {
		get {
			return _percentage;	
		}
		set {
			_percentage = value;
			if(_percentage < 0.0f)
				_percentage = 0.0f;
			if(_percentage > 100.0f)
				_percentage = 100.0f;
		}
	}

    protected override void adaptResolution()
    {
        // The base adapts the position first, so the range starts from the already adapted x.
        base.adaptResolution();        

        float originalAspectRatio = GetOriginalAspectRatio();

        // This aspect comes from the Screen size rather than the camera; wFactor scales the slider
        // length the way the base scales positions.
        float currAspectRatio = (float)Screen.width / (float)Screen.height;
        float wFactor = currAspectRatio / originalAspectRatio;

        // update position...
        if (adaptPosition)
        {
            minHorizontalPosition = transform.localPosition.x;
            maxHorizontalPosition = transform.localPosition.x;

            ForgeGuiElement parentElem = null;
            ForgeGuiBackground parentBg = null;
            if (gameObject.transform.parent)
            {
                parentElem = gameObject.transform.parent.gameObject.GetComponent<ForgeGuiElement>();
                parentBg = gameObject.transform.parent.gameObject.GetComponent<ForgeGuiBackground>();
            }

            if (parentElem == null && parentBg == null)
            {
                maxHorizontalPosition += sliderLength * wFactor;
            }
            else if (parentElem != null)
            {
                if (parentElem.adaptSize)
                {
                    if (parentElem.keepAspectRatio)
                    {
                        // This matches the base's minimum rule with a height factor of 1: a wider
                        // screen keeps the length and a narrower one shortens it. Example: on 4:3
                        // against 1.5, a sliderLength of 2 becomes about 1.78.
                        wFactor = wFactor <= 1 ? wFactor : 1;
                    }
                    maxHorizontalPosition += sliderLength * wFactor;
                }
                else
                {
                    maxHorizontalPosition += sliderLength;
                }
            }
            else if (parentBg != null)
            {
                Vector2 bgScale = parentBg.GetBackgroundScale();
                maxHorizontalPosition += sliderLength * bgScale.x;
            }
        }
        else
        {
            // Unadapted, the knob travels sliderLength from where it stands.
            minHorizontalPosition = transform.localPosition.x;
            maxHorizontalPosition = minHorizontalPosition + sliderLength;
        }
    }

    void Awake()
    {
        sprite = gameObject.GetComponent<ForgeSprite>();
        audioSource = gameObject.GetComponent<AudioSource>();
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        selected = false;
        ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
        if (sprite)
        {
            sprite.textureName = normalTexture;
        }
        audioSource = gameObject.GetComponent<AudioSource>();
    }

    public override bool OnConsumeInput(AppFSM.InputEvent e)
    {
        if (e is AppFSM.TouchEvent)
        {
            AppFSM.TouchEvent te = (AppFSM.TouchEvent)e;
            // Only finger 0 drives the slider; other touches are never consumed.
            if (te.fingerId != 0)
                return false;

            // Stationary and cancelled phases fall through and are not consumed.
            switch (te.phase)
            {
                case TouchPhase.Began:
                    if (IsTouchInside(te))
                    {
                        FingerDown();
                        return true;
                    }
                    break;

                // Drags are reported as not consumed even while the knob moves.
                case TouchPhase.Moved:
                    if (selected)
                    {
                        FingerMoved(te);
                    }
                    break;

                case TouchPhase.Ended:
                    if (selected)
                    {
                        FingerUp();
                        return true;
                    }
                    break;
            }
        }
        return false;
    }

    /// <summary>
    /// Marks the knob selected so that later Moved and Ended touches act on it, then runs the
    /// pressed action, plays the pressed sound if both the clip and the AudioSource exist, and
    /// shows the pressed look.
    /// </summary>
    private void FingerDown()
    {
        selected = true;

        if (pressedAction != null)
        {
            pressedAction.PerformAction();
        }

        if (onPressedSound != null && audioSource != null)
        {
            audioSource.clip = onPressedSound;
            audioSource.Play();
        }

        ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
        if (sprite)
        {
            sprite.textureName = pressedTexture;
            sprite.color = pressedColor;
        }
    }

    /// <summary>
    /// The normal look is always restored; the released action and sound run only if a press was in
    /// progress.
    /// </summary>
    private void FingerUp()
    {
        ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
        if (sprite)
        {
            sprite.textureName = normalTexture;
            sprite.color = normalColor;
        }

        if (selected)
        {
            selected = false;

            if (releasedAction != null)
            {
                releasedAction.PerformAction();
            }
            if (onReleasedSound != null && audioSource != null)
            {
                audioSource.clip = onReleasedSound;
                audioSource.Play();
            }
        }
    }

    /// <summary>
    /// Keeps x within the min and max set by adaptResolution.
    /// </summary>
    private float ClampPosition(float xPos)
    {
        if (xPos < minHorizontalPosition)
        {
            xPos = minHorizontalPosition;
        }

        if (xPos > maxHorizontalPosition)
        {
            xPos = maxHorizontalPosition;
        }

        return xPos;
    }

    /// <summary>
    /// Maps 0..100 linearly onto the range without clamping and without updating the stored
    /// percentage. Example: min 0, max 2 and 50 give x 1.
    /// </summary>
    public void SetPositionToPercentage(float perc)
    {
        Vector3 newpos = transform.localPosition;
        newpos.x = minHorizontalPosition + perc * 0.01f * (maxHorizontalPosition - minHorizontalPosition);

        transform.localPosition = newpos;
    }

    /// <summary>
    /// This is the inverse of SetPositionToPercentage; x 1.5 in a range of 0..2 gives 75.
    /// </summary>
    private void SetPercentageToPosition(float xPos)
    {
        // Divides by the range width, which adaptResolution sets on Start.
        _percentage = (xPos - minHorizontalPosition) * 100.0f / (maxHorizontalPosition - minHorizontalPosition);
    }

    private void FingerMoved(AppFSM.TouchEvent te)
    {
        if (selected)
        {
            Vector3 newpos = transform.localPosition;

            // Gives world units per screen pixel for an orthographic camera. Example: orthographic
            // size 5 on a screen 640 pixels high gives 0.015625, so a 32-pixel drag moves the knob
            // 0.5.
            float unit = (2 * Camera.mainCamera.orthographicSize) / Camera.mainCamera.GetScreenHeight();

            // The pixel delta is rescaled by this frame's time over the touch's own delta time.
            newpos.x += unit * (te.deltaPosition.x * (Time.deltaTime / te.deltaTime));

            newpos.x = ClampPosition(newpos.x);

            // The percentage comes from the clamped x, so for a non-zero range it stays within
            // 0..100.
            SetPercentageToPosition(newpos.x);

            transform.localPosition = newpos;

            if (movedAction != null)
            {
                movedAction.PerformAction();
            }
        }
    }
    
    void Update()
    {
    }
}
