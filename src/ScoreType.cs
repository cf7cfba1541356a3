/// <summary>
/// Lists the two score kinds, trick (0) and zombie (1).
/// </summary>
public enum ScoreType
{
	trick,
	zombie
}
