/*
 * Holds one animation frame's texture, pivot, scale, counterclockwise rotation, color and
 * material, plus an end time; defaults are zero pivot, unit scale, white.
 */
using UnityEngine;

public class ForgeAnimationFrame
{
		public string texture;
		public Vector2 pivot = new Vector2(0f,0f);
		public Vector2 scale = new Vector2(1f,1f);
		public float endTime;
		public float ccwRotation;
		public Color color = Color.white;
		public ForgeMaterialType materialType;
	
}
