/// <summary>
/// Animation kinds: None is zero, four side directions take one to four, and Action stands apart at
/// ten.
/// </summary>
public enum AnimationType {
	None = 0,
	Bottom = 1,
	Top = 2,
	Right = 3,
	Left = 4,
	Action = 10,
}
