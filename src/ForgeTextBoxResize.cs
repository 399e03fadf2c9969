/*
 * Measures the text laid out in a very wide box. It then restores the starting width and scale, or
 * widens the box 5% past the text and shrinks the object uniformly by the overflow ratio. It sizes
 * itself on its first Update, and ForgeTextBase also calls UpdateSize after text changes.
 */
using UnityEngine;

/// <summary>
/// Shrinks the whole object so the text fits the box width it had at Start, and restores the
/// starting scale when the text fits.
/// </summary>
[RequireComponent(typeof(CCText),typeof(ForgeTextBase))]
public class ForgeTextBoxResize : MonoBehaviour
{
	
	private float _startingScale;
	private float _startingBoxWidth;
	private CCText _text;
	private bool shouldUpdate = true;
	
	private void Start()
	{
		_startingScale = transform.localScale.x;
		_text = GetComponent<CCText>();
		_startingBoxWidth = _text.Width;
	}
	
	private void Update()
	{
		if (shouldUpdate) 
		{
			UpdateSize();
			shouldUpdate = false;
		}
	}

	public void UpdateSize()
	{
		// UpdateSize can be called before Start, so the starting scale and width are captured here
		// when they are still missing.
		if(_text == null)
		{
			_startingScale = transform.localScale.x;
			_text = GetComponent<CCText>();
			_startingBoxWidth = _text.Width;
		}
		_text.Width = 100000;
		float minx = _text.vertices[0].x;
		float maxx = _text.vertices[0].x;
		foreach (Vector3 vertex in _text.vertices)
		{
			if (vertex.x < minx) 
			{ 
				minx = vertex.x; 
			}
			if (vertex.x > maxx) 
			{ 
				maxx = vertex.x; 
			}
		}
		
		float textWidth = maxx - minx;
		// Example: text spanning 300 in a box that started at 200 gives a ratio of 1.5. The box
		// becomes 315 wide and the scale becomes startingScale/1.5.
		float ratio = textWidth / _startingBoxWidth;
		
		if (ratio < 1) 
		{
			_text.Width = _startingBoxWidth;
			transform.localScale = new Vector3(_startingScale, _startingScale, 1);
		}
		else
		{
			_text.Width = (textWidth * 1.05f);
			transform.localScale = new Vector3(_startingScale / ratio, _startingScale / ratio, 1);
		}
	}
}
