/// <summary>
/// The sounds SoundManager plays by name.
/// </summary>
public enum SoundName
{
	Button
}
