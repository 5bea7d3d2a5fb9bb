/// <summary>
/// Sound effects play only while on; RaceManager turns it off for the title screen's demo race.
/// </summary>
public class SoundFX
{
	public static bool on = true;
}
