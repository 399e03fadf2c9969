/*
 * Fits an element laid out at the GUI's reference resolution to the current camera aspect once at
 * Start, scaling its local position and its ForgeSprite scale by the change in aspect ratio
 * against the nearest ForgeGuiRoot ancestor. How the position scales depends on the parent: a
 * parent element passes on its own size settings, and a ForgeGuiBackground parent passes on its
 * background scale. Subclasses override adaptResolution and OnConsumeInput, and use IsTouchInside
 * for hit testing.
 */
using UnityEngine;

public class ForgeGuiElement : MonoBehaviour
{
    protected ForgeSprite guiElementSprite;

    public bool adaptPosition = true;
    public bool adaptSize = true;
    public bool keepAspectRatio = true;

    public virtual void Start()
    {
        adaptResolution();
    }

    /// <summary>
    /// Reads or writes the anchor on this object's ForgeSprite and caches the lookup; with no
    /// sprite, the getter reports Centre and the setter does nothing.
    /// </summary>
    public ForgeSprite.AnchorType anchorType
    {
        get
        {
            if (guiElementSprite == null)
            {
                guiElementSprite = GetComponent<ForgeSprite>();

                if (guiElementSprite == null)
                {
                    return ForgeSprite.AnchorType.Centre;
                }
            }

            return guiElementSprite.anchorType;
        }

        set
        {
            if (guiElementSprite == null)
            {
                guiElementSprite = GetComponent<ForgeSprite>();
            }

            if (guiElementSprite != null)
            {
                guiElementSprite.anchorType = value;
            }
        }
    }

    /// <summary>
    /// Walks up the parents, starting above this object, until it finds a ForgeGuiRoot; if there is
    /// none, it logs and falls back to 1.
    /// </summary>
    protected float GetOriginalAspectRatio()
    {
        GameObject currgo = transform.parent != null ? transform.parent.gameObject : null;
        while (currgo != null)
        {
            ForgeGuiRoot gr = currgo.GetComponent<ForgeGuiRoot>();
            if (gr != null)
            {
                return gr.referenceWidth / gr.referenceHeight;
            }
            currgo = currgo.transform.parent != null ? currgo.transform.parent.gameObject : null;
        }

        Utils.Log("Original aspect ratio of element \"{0}\" cannot be found", gameObject.name);
        return 1;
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
 
    protected virtual void adaptResolution()
    {
        float originalAspectRatio = GetOriginalAspectRatio();


        float currAspectRatio = Camera.mainCamera.aspect;

        float wFactor = 1;
        float hFactor = 1;

        // hFactor stays 1, so only width follows the aspect change. Example: reference 960x640
        // (1.5) on a 16:9 camera gives wFactor about 1.185, and on 4:3 about 0.889.
        wFactor = currAspectRatio / originalAspectRatio;

        // update position...
        if (adaptPosition)
        {
            float waux = wFactor;
            float haux = hFactor;         

            ForgeGuiElement parentElem = null;
            ForgeGuiBackground parentBg = null;
            if (gameObject.transform.parent)
            {
                parentElem = gameObject.transform.parent.gameObject.GetComponent<ForgeGuiElement>();
                parentBg = gameObject.transform.parent.gameObject.GetComponent<ForgeGuiBackground>();
            }

            Vector3 orig = transform.localPosition;
            // With no element or background parent only x is scaled; a parent element that does
            // not adapt its size leaves the position unchanged.
            if (parentElem == null && parentBg == null)
            {
                orig.x *= waux;
            }
            else if (parentElem != null)
            {
                if (parentElem.adaptSize)
                {
                    // Keeping the aspect applies the smaller factor to both axes, so with hFactor
                    // at 1 positions never grow.
                    if (parentElem.keepAspectRatio)
                    {
                        float min = waux <= haux ? waux : haux;
                        waux = min;
                        haux = min;
                    }
                    orig.x *= waux;
                    orig.y *= haux;
                }
            } else if (parentBg != null)
            {
                Vector2 bgScale = parentBg.GetBackgroundScale();
                orig.x *= bgScale.x;
                orig.y *= bgScale.y;
            }


            transform.localPosition = orig;
        }

        // update size...
        if (adaptSize)
        {
            ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
            if (sprite != null)
            {
                // The same minimum rule applies here: on 16:9 the sprite keeps its scale, and on
                // 4:3 both axes shrink by about 0.889.
                if (keepAspectRatio)
                {
                    float min = wFactor <= hFactor ? wFactor : hFactor;
                    wFactor = min;
                    hFactor = min;
                }
                Vector2 ss = sprite.spriteScale;
                ss.x *= wFactor;
                ss.y *= hFactor;
                sprite.spriteScale = ss;
            }
        }
    }

    /// <summary>
    /// Returns whether the event was consumed; the base consumes none.
    /// </summary>
    public virtual bool OnConsumeInput(AppFSM.InputEvent e)
    {
        return false;
    }

    /// <summary>
    /// Casts a ray from the touch's screen point through the main camera and tests it against the
    /// world-space bounds of this object's BoxCollider, so the object needs one.
    /// </summary>
    protected virtual bool IsTouchInside(AppFSM.TouchEvent te)
    {
        BoxCollider col = gameObject.GetComponent<BoxCollider>();
        Ray ray = Camera.mainCamera.ScreenPointToRay(new Vector3(te.position.x, te.position.y, 0.0f));
        return col.bounds.IntersectRay(ray);
    }
}
