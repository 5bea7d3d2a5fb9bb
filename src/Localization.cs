/*
 * Downloads a text file at start and parses it into the static strings table, then sets loaded so
 * callers can tell when lookups are ready.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Localization : MonoBehaviour
{
	static public Hashtable strings;
	public static bool loaded = false;
	static string entrySeparator = "@";
	static string keyValueSeparator = ":";
	// Use this for initialization
	public IEnumerator Start () 
	{
		string url = "http://www.localization-host.example/test/Spanish.txt";
		
		WWW www = new WWW(url);
		yield return www;
		
		strings = new Hashtable();
		
		// Entries split on '@', and each entry splits at its first ':'. For example, " title
		// :Hola" gives key "title" and value "Hola". Values are not trimmed, an entry without ':'
		// becomes its own value, and a repeated key keeps the later value.
		string[] entries = www.data.Split(entrySeparator[0]);
		foreach (string s in entries)
		{
			string key = s.Split(keyValueSeparator[0])[0];
			string value = s.Substring(s.IndexOf(keyValueSeparator) + 1);
			key = key.Trim();
			
			if (key.Length > 0)
				strings[key] = value;
		}
		
		loaded = true;
	}
	
	public static Localization _instance;
	public static Localization Instance()
	{
		if (!_instance)
		{
			_instance = (Localization)FindObjectOfType(typeof(Localization));
			if (!_instance)
				Debug.LogError("There must be one Localization script in the scene.");
		}
		
		return _instance;
	}

	public void OnApplicationQuit()
	{
		_instance = null;
		loaded = false;
	}
}
