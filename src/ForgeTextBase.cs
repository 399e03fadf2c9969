/*
 * Adapts Forge GUI text objects to the current screen aspect ratio and keeps an attached
 * ForgeTextBoxResize in step with text changes. Start rescales position and, where needed, size
 * once, calls UpdateText, and marks the text dirty so Update runs UpdateText again on the first
 * frame. adaptResolution uses GetOriginalAspectRatio and GetParentGuiElements, which both walk up
 * the parent chain. Assigning textString writes into the CCText on the same object and calls
 * UpdateText at once.
 */
using UnityEngine;

public class ForgeTextBase : MonoBehaviour {
	
	public bool _updateChildren;
 	protected bool _isDirty;
	protected CCText _cctext;
	
	public bool updateChildren {
		get{
			return _updateChildren;
		}
		set{
			_updateChildren = value;
			UpdateText();
		}
	}

	public string textString{
		set {
			// The CCText is fetched on first assignment and cached, so setting text does not
			// depend on Start having run.
			if (_cctext == null) 
			{
				_cctext = GetComponent<CCText>();
				if (_cctext == null)
				{
					Utils.LogError("CCText not found on game object \"" + gameObject.name + "\"");
				}
			}
			
			_cctext.Text = value;
			UpdateText();
		}
	}
	
	protected float GetOriginalAspectRatio()
	{
		// Ancestors are checked nearest first, and the first ForgeGuiRoot's reference width over
		// height is used. With no such ancestor the original ratio is taken as 1.
		GameObject objAux = this.transform.parent != null ? this.transform.parent.gameObject : null;
		while (objAux != null)
		{
			ForgeGuiRoot guiOrig = objAux.GetComponent<ForgeGuiRoot>();
			if(guiOrig != null)
			{
				return guiOrig.referenceWidth / guiOrig.referenceHeight;
			}
			objAux = objAux.transform.parent != null ? objAux.transform.parent.gameObject : null;
		}
		return 1.0f;
	}
	
	protected void GetParentGuiElements(ref ForgeGuiElement parentAdapt, ref ForgeGuiBackground parentBackgroundAdapt)
	{
		if(this.gameObject.transform.parent)
		{
			parentAdapt = this.gameObject.transform.parent.gameObject.GetComponent<ForgeGuiElement>();
			parentBackgroundAdapt = this.gameObject.transform.parent.gameObject.GetComponent<ForgeGuiBackground>();
			
			ForgeTextBase comp = this.gameObject.transform.parent.gameObject.GetComponent<ForgeTextBase>();
			if(comp != null)
			{
				// When the parent is also a text, the recursion overwrites both references with
				// what that parent finds. The result therefore comes from the parent of the
				// topmost run of nested texts.
				comp.GetParentGuiElements(ref parentAdapt, ref parentBackgroundAdapt);
			}
		}
	}
	
	protected void adaptResolution()
	{
		float originalAspectRatio = GetOriginalAspectRatio();
		float newAspectRatio = (float)Screen.width / (float)Screen.height;
		float ratio = 1f;
		float ratioY = 1f;
		
		// Example: a 1024x768 reference (1.333) on a 1280x720 screen (1.778) gives a ratio of
		// 1.333. ratioY stays 1, so under a keepAspectRatio parent both axes use 1.
		ratio = newAspectRatio / originalAspectRatio;
		float ratioAux = ratio;
		float ratioAuxY = ratioY;
		
		ForgeGuiElement parentAdapt  = null;
		ForgeGuiBackground parentBackgroundAdapt  = null;
		GetParentGuiElements(ref parentAdapt, ref parentBackgroundAdapt);
		Vector3 newPos = transform.localPosition;
		
		if(parentAdapt == null && parentBackgroundAdapt == null)
		{	
			//No parent: no background, no parent: just adapt position
			newPos.x = newPos.x * ratioAux;
		}
			//Rescale text and adapt positions when text is within a adaptToFit gui
		else if(parentAdapt != null)
		{
			if(parentAdapt.adaptSize)
			{
				if(parentAdapt.keepAspectRatio == true)
				{
					float ratioMin = ratioAux <= ratioAuxY ? ratioAux : ratioAuxY;
					ratioAux = ratioAuxY = ratioMin;
				}
				newPos.x = newPos.x * ratioAux;
				newPos.y = newPos.y * ratioAuxY;
				
				// ratioY is 1 here, so the scale factor is at most 1 and text under an adapting
				// parent is never enlarged.
				float scaleFactor = ratio <= ratioY ? ratio : ratioY;
				Vector3 scaleAux = transform.localScale;
				scaleAux.x = scaleAux.x * scaleFactor;
				scaleAux.y = scaleAux.y * scaleFactor;
				transform.localScale = scaleAux;
			}
		}
		//Adapt pos just to match text within a gui background
		else if(parentBackgroundAdapt != null)
		{
			Vector2 absoluteScale = parentBackgroundAdapt.GetBackgroundScale();
			
			newPos.x = newPos.x * absoluteScale.x;
			newPos.y = newPos.y * absoluteScale.y;
			TextMesh textMesh = gameObject.GetComponent<TextMesh>();
			if(textMesh != null)
			{
				// The smaller background axis is used so the text keeps its proportions.
				float textScaleFactor = absoluteScale.x <= absoluteScale.y ? absoluteScale.x : absoluteScale.y;
				Vector3 scaleAux = transform.localScale;
				scaleAux.x = scaleAux.x * textScaleFactor;
				scaleAux.y = scaleAux.y * textScaleFactor;
				transform.localScale = scaleAux;
			}
		}
		transform.localPosition = newPos;
	}

	public virtual void Start ()
	{
		adaptResolution();
		UpdateText();
		_isDirty = true;
	}

	public virtual void Update ()
	{
		if (_isDirty)
		{
			UpdateText(); 
			_isDirty = false;
		}
	}

	public virtual void UpdateText()
	{
		ForgeTextBoxResize resizer = this.GetComponent<ForgeTextBoxResize>();
		// Resizing happens only in play mode.
		if (resizer != null && Application.isPlaying)
		{
			resizer.UpdateSize();
		}
	}
	
	public void ForceUpdateChildren()
	{
	}
}
