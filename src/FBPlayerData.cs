/*
 * Plain serializable record for one leaderboard entry, plus a static rank shared by all entries.
 */
using UnityEngine;

[System.Serializable]
public class FBPlayerData
{
    [SerializeField]
    public string score;

    [SerializeField]
    public string id;

    [SerializeField]
    public string name;

    [SerializeField]
    public Sprite profilePic;

    /// <summary>
    /// Static and shared; -1 until LoadScorePanel finds the player in the score list.
    /// </summary>
    public static int userRank = -1;

    public FBPlayerData()
    {
        profilePic = new Sprite();
    }
}
