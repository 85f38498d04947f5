/// <summary>
/// The item groups, RemoveAd alone, and an item known by its id.
/// </summary>
public enum InventoryItemGroupName
{
	RemoveAd
}

[System.Serializable]
public class InventoryItem
{
	public string id;
}
