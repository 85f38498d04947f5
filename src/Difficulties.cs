/// <summary>
/// RowManager's grids, one per name.
/// </summary>
public enum TileName
{
	Tile3x3,
	Tile3x4,
	Tile4x4,
	Tile4x5
}

/// <summary>
/// Grids grow and right cells get fewer as the score rises.
/// </summary>
public static class Difficulties
{
	public static void GetDifficulty(int bestScore, int currentScore, out TileName tileName, out int rightOptions)
	{
		if (currentScore < 5)
		{
			tileName = TileName.Tile3x3;
			rightOptions = 3;
		}
		else if (currentScore < 15)
		{
			tileName = TileName.Tile3x4;
			rightOptions = 2;
		}
		else if (currentScore < 30)
		{
			tileName = TileName.Tile4x4;
			rightOptions = 2;
		}
		else
		{
			tileName = TileName.Tile4x5;
			rightOptions = 1;
		}
	}
}
