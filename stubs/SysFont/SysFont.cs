// Stand-in for the SysFont plugin (text drawn with the device's system fonts): its text alignment.
// The native text rendering is not rebuilt.
public class SysFont
{
	public enum Alignment
	{
		Left = 0,
		Center = 1,
		Right = 2,
	}
}
