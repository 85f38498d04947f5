using System.Collections.Generic;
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

public class Row : MonoBehaviour
{
	public List<Cell> cells;
}

/// <summary>
/// The symbols and backgrounds cells are drawn from.
/// </summary>
public class CellInfoManager : MonoBehaviour
{
	public static CellInfoManager Instance;

	public List<CellInfo> cellInfos;
	public List<Sprite> cellSprites;
	public Sprite markedSprite;

	void Awake()
	{
		Instance = this;
	}

	public Sprite GetRandomCellSprite()
	{
		return cellSprites[Random.Range(0, cellSprites.Count)];
	}

	/// <summary>
	/// Any symbol but the one given; with null, any symbol.
	/// </summary>
	public CellInfo GetRandomCellInfo(CellInfo except)
	{
		List<CellInfo> candidates = cellInfos.FindAll(c => except == null || c.cellNo != except.cellNo);
		return candidates[Random.Range(0, candidates.Count)];
	}
}

/// <summary>
/// The fixed row at the top, showing the target of the round.
/// </summary>
public class FixedRow : MonoBehaviour
{
	public static Cell currentSelectedCell;

	public Cell cell;

	private static FixedRow self;

	void Awake()
	{
		self = this;
	}

	public static void SelectRandomCell()
	{
		CellInfoManager manager = CellInfoManager.Instance;
		self.cell.SetInfo(manager.GetRandomCellInfo(null), manager.GetRandomCellSprite());
		currentSelectedCell = self.cell;
	}
}
