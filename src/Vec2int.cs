/// <summary>
/// Integer 2D pair whose ToString renders x=3, y=4 as {3, 4}.
/// </summary>
public struct Vec2int
{
	public int x;
	public int y;
	
	public Vec2int(int nx, int ny)
	{
		x = nx;
		y = ny;
	}
	
	public override string ToString ()
	{
		return "{" + x + ", " + y + "}";
	}
}
