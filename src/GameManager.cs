/*
 * Keeps game-wide state in static fields: the chosen character and race, whether the run is a
 * qualifier, the rating and score thresholds for each race, and the sound flag. LoadRace and
 * ServerNameForSelectedRace both branch on raceChoice, and the server name also depends on
 * isQualifier. The sound accessors rely on PrefsManager, whose loaded flag must be true before
 * sound can be read or changed. The component survives scene loads, and Instance finds it lazily.
 */
using UnityEngine;

[System.Serializable]
public class GameManager : MonoBehaviour
{	
	public GUIText genericTextSwooper;
	
	public static CharacterType characterChoice = CharacterType.Pucca;
	public static RaceType raceChoice = RaceType.Race3;
	public static bool isQualifier = false;
	
	/// <summary>
	/// Only the first qualifier starts unlocked here; PrefsManager.ReadPreferences overwrites all
	/// six ratings from the save once prefs load.
	/// </summary>
	public static Rating race1QualifierRating = Rating.Unlocked;
	public static Rating race1ChampionshipRating = Rating.Locked;
	public static Rating race2QualifierRating = Rating.Locked;
	public static Rating race2ChampionshipRating = Rating.Locked;
	public static Rating race3QualifierRating = Rating.Locked;
	public static Rating race3ChampionshipRating = Rating.Locked;
	
	public static float race1QualifyingTime = 360;
	public static float race2QualifyingTime = 360;
	public static float race3QualifyingTime = 360;
	
	public static int race1QualifierSilver = 10000;
	public static int race1QualifierGold = 15000;
	public static int race1ChampionshipSilver = 10000;
	public static int race1ChampionshipGold = 15000;
	
	public static int race2QualifierSilver = 10000;
	public static int race2QualifierGold = 15000;
	public static int race2ChampionshipSilver = 10000;
	public static int race2ChampionshipGold = 15000;
	
	public static int race3QualifierSilver = 10000;
	public static int race3QualifierGold = 15000;
	public static int race3ChampionshipSilver = 10000;
	public static int race3ChampionshipGold = 15000;
	
	public static bool sound = true;
	
	public static void LoadRace()
	{
		// A raceChoice outside the three cases loads no scene.
		switch (raceChoice)
		{
			case RaceType.Race1:
				Application.LoadLevel("Terrain 001");
				break;
			case RaceType.Race2:
				Application.LoadLevel("Terrain 002");
				break;
			case RaceType.Race3:
				Application.LoadLevel("Terrain 003");
				break;
		}
	}
	
	public static bool IsSoundOn()
	{
		// Before prefs load, this returns true without reading the sound field.
		if (!PrefsManager.Instance().loaded)
		{
			Debug.LogWarning("Prefs not loaded yet but sound variable attempted to be accessed.  Wait a frame.");
			return true;
		}
		
		return sound;
	}
	
	public static void SetSoundOn(bool on)
	{
		// Changes requested before prefs load are dropped, not queued.
		if (!PrefsManager.Instance().loaded)
		{
			Debug.LogWarning("Prefs not loaded yet but sound variable attempted to be set.  Wait a frame.");
			return;
		}	
	
		sound = on;
		// Mirrors the flag into the save record, mutes or unmutes all audio, then persists the
		// change so it outlives the session.
		PrefsManager.Instance().save.sound = on;
		AudioListener.volume = (on == false ? 0 : 1);

		PrefsManager.Instance().Save();
	}
	
	public static string ServerNameForSelectedRace()
	{
		switch (raceChoice)
		{
		case RaceType.Race1:
			if (isQualifier)
				return "obsavia_pucca_smsr1";
			return "obsavia_pucca_smsr2";
		case RaceType.Race2:
			if (isQualifier)
				return "obsavia_pucca_smsr3";
			return "obsavia_pucca_smsr4";
		case RaceType.Race3:
			if (isQualifier)
				return "obsavia_pucca_smsr5";
			return "obsavia_pucca_smsr6";
		}
		
		// Fallback for a raceChoice outside the three cases, giving the same name as a Race1
		// qualifier.
		return "obsavia_pucca_smsr1";
		
	}

	public void Awake()
	{
		// Keeps this object and its static state alive across the scene loads done by LoadRace.
		DontDestroyOnLoad(gameObject);
	}

	public static GameManager _instance;
	public static GameManager Instance()
	{
		if (!_instance)
		{
			_instance = (GameManager)FindObjectOfType(typeof(GameManager));
			if (!_instance)
				Debug.LogError("There must be one GameManager script in the scene.");
		}
		
		return _instance;
	}

	public void OnApplicationQuit()
	{
		_instance = null;
	}
}
