/// <summary>
/// Character identifiers, with None as the zero, default value.
/// </summary>
[System.SerializableAttribute]
public enum CharacterType {
	None,
	Pucca,
	Garu,
	Abyo,
	Tobe
}
