/// <summary>
/// Plain data: an ad texture with a broken flag, and one string per platform.
/// </summary>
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
