using System.Collections;
using System.Reflection;

/// <summary>
/// The saved game as a string: "Save" then name=value for each field, split by ';'.
/// </summary>
public class Serialization
{
	[System.Serializable]
	public class Save
	{
		public bool music;
		public bool sound;
		public int race1QualifierRating;
		public int race1ChampionshipRating;
		public int race2QualifierRating;
		public int race2ChampionshipRating;
		public int race3QualifierRating;
		public int race3ChampionshipRating;
	}

	public static string SerializeToString(Save save)
	{
		string s = "Save";
		foreach (FieldInfo field in typeof(Save).GetFields())
			s += ";" + field.Name + "=" + field.GetValue(save);
		return s;
	}

	/// <summary>
	/// Throws when the string is no Save: another start, a missing field or a value that doesn't
	/// parse.
	/// </summary>
	public static Save DeserializeFromString(string s)
	{
		string[] parts = s.Split(';');
		if (parts[0] != "Save")
			throw new System.FormatException("Not a saved game.");

		Hashtable values = new Hashtable();
		for (int i = 1; i < parts.Length; i++) {
			int equals = parts[i].IndexOf('=');
			if (equals < 1)
				throw new System.FormatException("Bad entry \"" + parts[i] + "\".");
			values[parts[i].Substring(0, equals)] = parts[i].Substring(equals + 1);
		}

		Save save = new Save();
		foreach (FieldInfo field in typeof(Save).GetFields()) {
			if (!values.ContainsKey(field.Name))
				throw new System.FormatException("Missing " + field.Name + ".");
			string value = (string)values[field.Name];
			if (field.FieldType == typeof(bool))
				field.SetValue(save, bool.Parse(value));
			else
				field.SetValue(save, int.Parse(value));
		}
		return save;
	}
}
