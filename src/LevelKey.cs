/// <summary>
/// The level keys; Normal is the only one, with value zero.
/// </summary>
public enum LevelKey
{
	Normal
}
