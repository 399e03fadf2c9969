using UnityEngine;

/// <summary>
/// Plays a named ForgeAnimationManager animation on the object's ForgeSprite: each frame shows until
/// its endTime, and at the duration the animation starts again or, if it doesn't loop, stops on its
/// last frame.
/// </summary>
public class ForgeAnimation2d : MonoBehaviour
{
    private ForgeAnimationInfo currentAnimation;
    private bool looping;
    private bool playing;
    private float time;
    private int shownFrame;

    public void PlayAnimation(string name, bool loop)
    {
        currentAnimation = ForgeAnimationManager.GetAnimation(name);
        looping = loop;
        time = 0;
        shownFrame = -1;
        playing = currentAnimation != null;
        if (!playing)
        {
            Utils.LogError("Animation \"{0}\" not found for \"{1}\"", name, gameObject.name);
            return;
        }
        ShowFrame();
    }

    public bool IsPlaying()
    {
        return playing;
    }

    void Update()
    {
        if (!playing)
        {
            return;
        }
        time += Time.deltaTime;
        if (time >= currentAnimation.duration)
        {
            if (!looping)
            {
                playing = false;
                return;
            }
            time = currentAnimation.duration > 0 ? time % currentAnimation.duration : 0;
        }
        ShowFrame();
    }

    private void ShowFrame()
    {
        int index = 0;
        while (index < currentAnimation.frames.Length - 1 && time >= currentAnimation.frames[index].endTime)
        {
            index++;
        }
        if (index == shownFrame)
        {
            return;
        }
        shownFrame = index;

        ForgeAnimationFrame frame = currentAnimation.frames[index];
        ForgeSprite sprite = GetComponent<ForgeSprite>();
        sprite.textureName = frame.texture;
        sprite.materialType = frame.materialType;
        sprite.pivot = frame.pivot;
        sprite.spriteScale = frame.scale;
        sprite.color = frame.color;
        sprite.ccwRotation = frame.ccwRotation;
    }
}
