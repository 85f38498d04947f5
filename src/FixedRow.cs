using UnityEngine;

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
