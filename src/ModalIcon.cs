/// <summary>
/// Names of modal icons, and a serializable pairing of a name with its sprite.
/// </summary>
public enum ModalIconName
{
	None,
	Paused,
	Failed
}

[System.Serializable]
public class ModalIcon
{
	public ModalIconName name;
	public UnityEngine.Sprite sprite;
}
