/*
 * Serialized configuration tying one LevelKey to its leaderboard and its achievement list.
 * GetAchievementId walks the achievements in list order and returns the id of the first one that
 * Achievement.IsCompleted reports as not done for the given score.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GameCenterInfo 
{
    [SerializeField]
    private LevelKey levelKey;

    [SerializeField]
    private Leaderboard leaderboard = new Leaderboard ();

    [SerializeField]
    private List<Achievement> achievements = new List<Achievement>();

    public bool expanded;
    public bool isLeaderboardExpanded;
    public bool isAchievementExpanded;

    public LevelKey GetLevelKey ()
    {
        return levelKey;
    }

    public void SetLevelKey (LevelKey levelKey)
    {
        this.levelKey = levelKey;
    }

    public Leaderboard GetLeaderboard ()
    {
        return leaderboard;
    }

    public void SetLeaderboard (Leaderboard leaderboard)
    {
        this.leaderboard = leaderboard;
    }

    public List<Achievement> GetAchievements ()
    {
        return achievements;
    }

    public void SetAchievement (Achievement achievement)
    {
        achievements.Add (achievement);
    }

    /// <summary>
    /// Example: milestones 10 and 20, score 20, neither flagged. Entry 10 reports done because its
    /// milestone differs, so entry 20's id is returned. Returns null when nothing matches.
    /// </summary>
    public string GetAchievementId (int score)
    {
        for (int i = achievements.Count, j = 0; j < i; j++)
        {
            if (!achievements [j].IsCompleted(score))
                return achievements [j].GetId ();
        }
        return null;
    }

    public string GetLeaderboardId ()
    {
        return leaderboard.GetId ();
    }
}
