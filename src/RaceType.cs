/// <summary>
/// Race identifiers, with None as the zero, default value.
/// </summary>
[System.SerializableAttribute]
public enum RaceType {
	None,
	Race1,
	Race2,
	Race3
}
