/// <summary>
/// Pairs an array of animation frames with a duration value.
/// </summary>
public class ForgeAnimationInfo
{
	public ForgeAnimationFrame[] frames;
	public float duration;
	
}
