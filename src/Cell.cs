using UnityEngine;

[System.Serializable]
public class CellInfo
{
	public int cellNo;
	public Sprite sprite;
}

/// <summary>
/// One tile: child 0 draws its background, child 1's child 0 its symbol. Cells are equal when
/// they show the same symbol.
/// </summary>
public class Cell : MonoBehaviour
{
	public CellInfo cellInfo;
	public bool used;
	public SpriteRenderer background;
	public SpriteRenderer symbol;

	public void SetInfo(CellInfo info, Sprite backgroundSprite)
	{
		cellInfo = info;
		used = false;
		symbol.sprite = info.sprite;
		background.sprite = backgroundSprite;
	}

	public void MarkAsRight(CellInfoManager manager, System.Action callback)
	{
		used = true;
		background.sprite = manager.markedSprite;
		if (callback != null)
		{
			callback();
		}
	}

	public override bool Equals(object other)
	{
		Cell cell = other as Cell;
		return !ReferenceEquals(cell, null) && cell.cellInfo != null && cellInfo != null && cell.cellInfo.cellNo == cellInfo.cellNo;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
}
