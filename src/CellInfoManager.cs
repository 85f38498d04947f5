using System.Collections.Generic;
using UnityEngine;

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
