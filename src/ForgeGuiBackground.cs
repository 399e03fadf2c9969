/*
 * Rescales its own ForgeSprite once at Start by how the current camera aspect changes the visible
 * width of the GUI's reference resolution, which it reads from the nearest ForgeGuiRoot ancestor.
 * GetBackgroundScale is public because child ForgeGuiElement objects call it to scale their
 * positions the same way.
 */
using UnityEngine;

public class ForgeGuiBackground : MonoBehaviour
{
    public enum GuiBackgroundAdaptType
    {
        Stretch,
        AddBorders
    }

    public GuiBackgroundAdaptType adaptTypeWhenSmaller;
    public GuiBackgroundAdaptType adaptTypeWhenLarger;
    public float minimumCroppedWidth = 960.0f;
    public float maximumCroppedWidth = 960.0f;

    void Start()
    {
        adaptResolution();
    }

    private void adaptResolution()
    {
        Vector2 bgScale = GetBackgroundScale();

        ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
        if (sprite != null)
        {
            Vector2 ss = sprite.spriteScale;
            ss.x *= bgScale.x;
            ss.y *= bgScale.y;
            sprite.spriteScale = ss;
        }
    }

    protected Vector2 GetOriginalSize()
    {
        GameObject currgo = transform.parent != null ? transform.parent.gameObject : null;
        while (currgo != null)
        {
            ForgeGuiRoot gr = currgo.GetComponent<ForgeGuiRoot>();
            if (gr != null)
            {
                return new Vector2(gr.referenceWidth, gr.referenceHeight);
            }
            currgo = currgo.transform.parent != null ? currgo.transform.parent.gameObject : null;
        }

        Utils.Log("Original aspect ratio of element \"{0}\" cannot be found", gameObject.name);
        return new Vector2();
    }

    public Vector2 GetBackgroundScale()
    {
        Vector2 original = GetOriginalSize();
        float originalAspectRatio = original.x / original.y;


        float currAspectRatio = Camera.mainCamera.aspect;

        float wFactor = 1;
        float hFactor = 1;

        wFactor = currAspectRatio / originalAspectRatio;

        float croppedWidth = original.x * wFactor;

        Vector2 scale = new Vector2(1, 1);

        // Above the maximum only Stretch changes the scale, widening x by croppedWidth over the
        // maximum; AddBorders leaves the scale at 1.
        if (croppedWidth > maximumCroppedWidth)
        {
            if (adaptTypeWhenLarger == GuiBackgroundAdaptType.Stretch)
            {
                scale.x = croppedWidth / maximumCroppedWidth;
            }
        }
        // Below the minimum, x always shrinks, and AddBorders also shrinks y so the image keeps
        // its proportions. Example: reference 960x640 (aspect 1.5) on a 4:3 camera gives wFactor
        // about 0.889 and croppedWidth about 853, so f is about 0.889.
        if (croppedWidth < minimumCroppedWidth)
        {
            float f = croppedWidth / minimumCroppedWidth;
            scale.x = f;
            if (adaptTypeWhenSmaller == GuiBackgroundAdaptType.AddBorders)
            {
                scale.y = f;
            }
        }

        return scale;
    }
}
