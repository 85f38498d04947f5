/// <summary>
/// The sounds SoundManager plays by name.
/// </summary>
public enum SoundName
{
	Button
}

public enum LevelKey
{
	Normal
}

public enum ModalIconName
{
	None,
	Paused,
	Failed
}

public enum InventoryItemGroupName
{
	RemoveAd
}

[System.Serializable]
public class ModalIcon
{
	public ModalIconName name;
	public UnityEngine.Sprite sprite;
}

[System.Serializable]
public class InventoryItem
{
	public string id;
}

/// <summary>
/// Met once the value reaches its threshold; used stops it matching again until Reset.
/// </summary>
[System.Serializable]
public class Condition
{
	public int value;
	public bool used;

	public Condition IsMeetFor(int score)
	{
		return !used && score >= value ? this : null;
	}

	public void Reset()
	{
		used = false;
	}
}

public struct FeaturedAdInfo
{
	public UnityEngine.Texture2D texture;
	public bool isBroken;
}

public struct Url
{
	public string android;
	public string ios;
}
