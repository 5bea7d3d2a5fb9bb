/// <summary>
/// Powerup kinds, with None as the zero, default value.
/// </summary>
[System.SerializableAttribute]
public enum PowerupType {
	None,
	Attack,
	Defend,
	Boost
}
