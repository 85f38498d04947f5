/*
 * Component for one row of the friend leaderboard. It holds that row's UI references plus the
 * friend's id and raw score, and its button handlers pass the id or score on to FBManager and
 * FBActionHandler.
 */
using System.Collections.Generic;
using UnityApp.Foundation;
using UnityEngine;
using UnityEngine.UI;

public class DataFB : MonoBehaviour
{
    public Text userName;
    public Text scoreText;
    public Text rank;
    public Image userPic;
    public GameObject sendGiftButton;
    public GameObject challengeButton;
    public GameObject inviteButton;
    public GameObject logoutButton;

    /// <summary>
    /// Raw score text kept apart from scoreText, so UpdateScoreLocalization can rebuild the label
    /// in a new language.
    /// </summary>
    [HideInInspector]
    public string score;

    /// <summary>
    /// Friend id used for challenges. UpdateScoreLocalization compares it with FBManager's id to
    /// mark the player's own row.
    /// </summary>
    [HideInInspector]
    public string ID = string.Empty;

    private void Start()
    {
    }

    public void ChallengeThisUser()
    {
        // RequestChallenge takes a list of recipients, so this one id is wrapped in a single-item
        // list. The player's best score goes with it.
        List<string> selectedIDs = new List<string>();
        selectedIDs.Add(ID);

        FBManager.Instance.RequestChallenge(selectedIDs, ScoreManager.GetBestScore());
    }

    public void SendGiftToThisUser()
    {
    }

    public void SendInvites()
    {
        FBManager.Instance.InviteNonAppUsers();
    }

    public void Logout()
    {
        FBActionHandler.Instance.FBLogout();
    }
}
