/// <summary>
/// Ratings from Locked up to Gold; Locked is the default.
/// </summary>
[System.SerializableAttribute]
public enum Rating {
	Locked,
	Unlocked,
	Bronze,
	Silver,
	Gold
}
