/*
 * Toggles this object's renderer from a serialized flag; setting visible reapplies it immediately
 * through UpdateEffects.
 */
using UnityEngine;

public class ForgeTextEffect : MonoBehaviour
{
	[SerializeField] bool 			_visible = true;
	
	public bool visible 
	{ 
		get{ return _visible;}
		set { _visible = value; UpdateEffects(); } 
	}
	
	public void UpdateEffects(){
		renderer.enabled = visible;
	}
	
}
