/// <summary>
/// The unlock screen's back button: Unlock reads and clears prevPressed.
/// </summary>
public class test
{
	public static bool prevPressed = false;
}
