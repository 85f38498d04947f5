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
