/*
 * Loads and stores the player's progress and sound setting as one serialized string. Web player
 * builds keep it in a browser cookie and other builds keep it in PlayerPrefs. Start waits for
 * CookieManager to load, then either builds default data or deserializes the stored string. It
 * then sets loaded and pushes the values into GameManager's statics through ReadPreferences. Save
 * goes the other way, copying GameManager's ratings into the record before writing it out.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PrefsManager : MonoBehaviour
{
	public static PrefsManager _instance;
	
	public bool loaded = false;
	public bool firstTime = false;
	/// <summary>
	/// When true, Start ignores any stored data and writes defaults.
	/// </summary>
	public bool overrideFirstTime = false;
	
	public Serialization.Save save;
	string cookieName;
	
	public PrefsManager()
	{
		cookieName = "puccasave";
	}
	
	public IEnumerator Start()
	{
		DontDestroyOnLoad(gameObject);
		
		while (!CookieManager.loaded)
			yield return null;
		
		string cookieValue = null;
		
		if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
			cookieValue = (string)CookieManager.GetCookie(cookieName);
		else
			cookieValue = PlayerPrefs.GetString(cookieName, string.Empty);
		
		// A missing or empty value counts as a first run.
		if (cookieValue == null || cookieValue.Length < 1 || overrideFirstTime)
		{
			firstTime = true;
			NewSave();
			Debugx.Log("Detected first time playing.  Writing default preferences.");
		}
		else
			TryToLoadSave(cookieValue);
		
		loaded = true;
		ReadPreferences();
		// Writes back only on a first run or after a corrupt read, so a good save is not rewritten
		// at startup.
		if (firstTime) Save();
	}
	
	public void ReadPreferences()
	{
		GameManager.sound = save.sound;
		AudioListener.volume = (save.sound == false ? 0 : 1);
		
		GameManager.race1QualifierRating = (Rating)save.race1QualifierRating;
		GameManager.race1ChampionshipRating = (Rating)save.race1ChampionshipRating;
		GameManager.race2QualifierRating = (Rating)save.race2QualifierRating;
		GameManager.race2ChampionshipRating = (Rating)save.race2ChampionshipRating;
		GameManager.race3QualifierRating = (Rating)save.race3QualifierRating;
		GameManager.race3ChampionshipRating = (Rating)save.race3ChampionshipRating;
	}
	
	public void TryToLoadSave(string cookieValue)
	{
		bool failed = false;
		
		try
		{
			// Any exception from deserializing, not just a format error, falls back to defaults
			// and flags a first run.
			save = Serialization.DeserializeFromString(cookieValue);
		}
		catch (System.Exception)
		{
			failed = true;
		}
		
		if (failed)
		{
			NewSave();
			firstTime = true;
			Debug.LogWarning("Corrupted preferences.  Writing default preferences.");
		}
		else
		{
			Debugx.Log("Read preferences successfully.");
			firstTime = false;
		}
	}
	
	public void NewSave()
	{
		save = new Serialization.Save();
		save.music = true;
		save.sound = true;
		// Only the first qualifier rating is set; the other ratings keep whatever a new record
		// holds.
		save.race1QualifierRating = 1;
	}
	
	/// <summary>
	/// Parses the leading run of digits, so "42abc" gives 42. A string that starts with a non-digit
	/// yields an empty substring, which Convert.ToInt32 rejects with a FormatException.
	/// </summary>
	public int FetchBeginningNumber(string s)
	{
		int len = 0;
		while (len < s.Length)
		{
			if (char.IsDigit(s[len]) == false)
				break;
			
			len = len + 1;
		}
		
		string sub = s.Substring(0, len);
		return System.Convert.ToInt32(sub);
	}
	
	public void Save()
	{
		save.race1QualifierRating = (int)GameManager.race1QualifierRating;
		save.race1ChampionshipRating = (int)GameManager.race1ChampionshipRating;
		save.race2QualifierRating = (int)GameManager.race2QualifierRating;
		save.race2ChampionshipRating = (int)GameManager.race2ChampionshipRating;
		save.race3QualifierRating = (int)GameManager.race3QualifierRating;
		save.race3ChampionshipRating = (int)GameManager.race3ChampionshipRating;
		
		string str = Serialization.SerializeToString(save);
		
		if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
			CookieManager.SetCookie(cookieName, str, 365);
		else
			PlayerPrefs.SetString(cookieName, str);
	}

	public static PrefsManager Instance()
	{
		if (!_instance)
		{
			_instance = (PrefsManager)FindObjectOfType(typeof(PrefsManager));
			if (!_instance)
				Debug.LogError("There must be one PrefsManager script in the scene.");
		}
		
		return _instance;
	}

	public void OnApplicationQuit()
	{
		_instance = null;
	}

}
