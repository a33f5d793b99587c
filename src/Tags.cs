/// <summary>
/// Keeps the main camera tag as a shared static string.
/// </summary>
public class Tags
{
	public Tags ()
	{
	}
	public static string MainCamera = "MainCamera";
}
