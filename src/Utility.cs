public class Utility
{
	/// <summary>
	/// Minutes, seconds and hundredths: 83.456 gives "1:23.45".
	/// </summary>
	public static string GetTimeString(float seconds)
	{
		int minutes = (int)(seconds / 60);
		int wholeSeconds = (int)(seconds % 60);
		int hundredths = (int)(seconds * 100 % 100);
		return string.Format("{0}:{1:00}.{2:00}", minutes, wholeSeconds, hundredths);
	}
}
