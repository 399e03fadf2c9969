/*
 * Shows a localized string, looked up by numeric id from ForgeTextManager, on this object's
 * CCText; at play time it first swaps in the localized font and material, and the base update runs
 * afterwards.
 */
using UnityEngine;
using System;

public class ForgeText : ForgeTextBase
{
    public int _textId;

    public int textId
    {
        get
        {
            return _textId;
        }
        set
        {
            // Setting the id refreshes the text at once.
            _textId = value;
            UpdateText();
        }
    }

    public override void UpdateText()
    {
        CCText ccText = GetComponent<CCText>();

        if (Application.isPlaying)
        {
            // Fonts and materials live under the localized location: the font is loaded from
            // "font", and a material with the renderer's current material name is loaded from
            // "materials/", so every material used must exist in each localized folder.
            string assetsLocation = ForgeTextManager.GetFontLocalizedLocation();

            CCFont font = (CCFont)Resources.Load(assetsLocation + "font", typeof(CCFont));
            if (ccText != null) ccText.Font = font;
            MeshRenderer renderer = (MeshRenderer)this.renderer;
            String materialName = renderer.sharedMaterial.name;
            renderer.sharedMaterial = (Material)Resources.Load(assetsLocation + "materials/" + materialName, typeof(Material));

        }

        string fetchedText = ForgeTextManager.GetText(_textId);

        if (ccText != null)
        {
            if (fetchedText != null)
            {
                ccText.Text = fetchedText;
                ccText.UpdateText();
            }
            else
            {
                // An unknown id shows a placeholder instead of leaving stale text.
                ccText.Text = "-- Invalid text ID --";
                ccText.UpdateText();
            }
        }

        // Children with no ForgeText of their own receive the same string, or the same placeholder
        // for an invalid id.
        if (updateChildren)
        {
            int count = transform.GetChildCount();
            for (int i = 0; i < count; i++)
            {
                GameObject child = transform.GetChild(i).gameObject;
                CCText cText = child.GetComponent<CCText>();
                ForgeText fText = child.GetComponent<ForgeText>();

                if (fText != null)
                    continue;

                if (cText != null)
                {
                    cText.Text = fetchedText != null ? fetchedText : "-- Invalid text ID --";
                }
            }
        }

        // The base update runs last, after the text of this object and of its children has been
        // set.
        base.UpdateText();
    }
}
