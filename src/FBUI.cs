/*
 * Fills the friends' panel from FBActionHandler: ShowFriends has the handler clear old data and
 * load the score panel and friends, then builds a row for each playerDataList entry. Awake stores
 * the instance that the static IsOpen and CloseFBUI use.
 */
using UnityApp.Foundation;
using UnityEngine;

/// <summary>
/// The friends' scores list of the menu: one DataFB row a player, centred on the player's row.
/// </summary>
public class FBUI : MonoBehaviour
{
	public static FBUI Instance;

	public GameObject panel;
	public GameObject connectButton;
	public GameObject loadingIcon;
	public GameObject container;
	public DataFB rowPrefab;

	void Awake()
	{
		Instance = this;
	}

	public static bool IsOpen()
	{
		return Instance != null && Instance.panel.activeSelf;
	}

	public static void CloseFBUI()
	{
		Instance.panel.SetActive(false);
	}

	public void ShowFriends()
	{
		FBActionHandler handler = FBActionHandler.Instance;
		handler.DeleteInfo();
		handler.LoadScorePanel();
		handler.LoadFriends();

		for (int i = 0; i < handler.playerDataList.Count; i++)
		{
			FBPlayerData player = handler.playerDataList[i];
			// The player's own row, matched on FBManager's ID, gets invite and logout instead of
			// challenge.
			bool isMe = player.id == FBManager.Instance.ID;
			DataFB row = Instantiate(rowPrefab);
			row.transform.SetParent(container.transform);
			row.ID = player.id;
			row.score = player.score;
			// Rank is list position plus one, so the entry at index 2 shows 3.
			row.rank.text = (i + 1).ToString();
			row.userName.text = isMe ? LocaleManager.Translate("you") : player.name;
			row.scoreText.text = LocaleManager.Translate("score") + "    " + player.score;
			row.userPic.sprite = player.profilePic;
			row.challengeButton.SetActive(!isMe);
			row.inviteButton.SetActive(isMe);
			row.logoutButton.SetActive(isMe);
			row.sendGiftButton.SetActive(false);
		}

		loadingIcon.SetActive(false);
		panel.SetActive(true);
		handler.RepositionFriendList();
	}
}
