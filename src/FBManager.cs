using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityApp.Foundation;

/// <summary>
/// Talks to the Facebook SDK and reports every outcome as an FB_EVENTS through FBActionHandler.
/// </summary>
public class FBManager
{
	private static FBManager instance;

	public static FBManager Instance
	{
		get { return instance ?? (instance = new FBManager()); }
	}

	public bool IsLoggedIn { get; set; }

	public string ID
	{
		get { return AccessToken.CurrentAccessToken == null ? null : AccessToken.CurrentAccessToken.UserId; }
	}

	public List<object> scoresList;
	public List<object> friendList;
	public List<object> invitableFriendList;

	public void InitFB(string appId)
	{
		if (!FB.IsInitialized)
		{
			FB.Init(appId, () => IsLoggedIn = FB.IsLoggedIn);
		}
	}

	/// <summary>
	/// Reading the friends needs the read permissions; sending scores needs publish_actions too.
	/// </summary>
	public void LogInFB()
	{
		FB.LogInWithReadPermissions(new[] { "public_profile", "user_friends" }, delegate (ILoginResult result) {
			if (result.Error != null || result.Cancelled)
			{
				IsLoggedIn = false;
				FBActionHandler.FireFBEvent(FB_EVENTS.LOGIN_FAILED);
				return;
			}
			FB.LogInWithPublishPermissions(new[] { "publish_actions" }, delegate (ILoginResult publishResult) {
				IsLoggedIn = FB.IsLoggedIn;
				FBActionHandler.FireFBEvent(IsLoggedIn ? FB_EVENTS.LOGIN_SUCCESS : FB_EVENTS.LOGIN_FAILED);
			});
		});
	}

	/// <summary>
	/// The scores of the player and the friends, then the friends themselves.
	/// </summary>
	public void QueryScores()
	{
		FB.API("/app/scores?fields=score,user.limit(30)", HttpMethod.GET, delegate (IGraphResult result) {
			if (result.Error != null)
			{
				scoresList = new List<object>();
				FBActionHandler.FireFBEvent(FB_EVENTS.FRIEND_SCORE_FAILED);
			}
			else
			{
				scoresList = (List<object>)result.ResultDictionary["data"];
			}
			GetFriends();
		});
	}

	public void GetFriends()
	{
		FB.API("/me/friends?fields=id,name", HttpMethod.GET, delegate (IGraphResult result) {
			if (result.Error != null)
			{
				friendList = new List<object>();
				FBActionHandler.FireFBEvent(FB_EVENTS.FRIEND_LIST_FAILED);
			}
			else
			{
				friendList = (List<object>)result.ResultDictionary["data"];
				FBActionHandler.FireFBEvent(FB_EVENTS.FRIEND_LIST_SUCCESS);
			}
		});
	}

	public void SendScore(int score)
	{
		var formData = new Dictionary<string, string> { { "score", score.ToString() } };
		FB.API("/me/scores", HttpMethod.POST, delegate (IGraphResult result) {
			FBActionHandler.FireFBEvent(result.Error == null ? FB_EVENTS.SCORE_SEND_SUCCESS : FB_EVENTS.SCORE_SEND_FAILED);
		}, formData);
	}

	public void ShareScoreOnFB(Action<bool> callback, int score)
	{
		FB.ShareLink(new Uri(FBActionHandler.Instance.appLinkId),
			LocaleManager.Translate(LocaleKey.shared_title),
			LocaleManager.Translate(LocaleKey.just_managed_a_score, score.ToString()),
			new Uri(FBActionHandler.Instance.fbShareImageLink),
			delegate (IShareResult result) {
				bool success = result.Error == null && !result.Cancelled;
				if (!success)
				{
					FBActionHandler.FireFBEvent(FB_EVENTS.SHARE_FAILED);
				}
				callback(success);
			});
	}

	public void InviteAppUsers()
	{
		Invite(new object[] { "app_users" });
	}

	public void InviteNonAppUsers()
	{
		Invite(new object[] { "app_non_users" });
	}

	private void Invite(object[] filters)
	{
		FB.AppRequest(LocaleManager.Translate(LocaleKey.download_this_amazing_game), null, filters, null, null, null,
			LocaleManager.Translate(LocaleKey.shared_title), delegate (IAppRequestResult result) {
				FBActionHandler.FireFBEvent(result.Error == null && !result.Cancelled ? FB_EVENTS.INVITE_SUCCESS : FB_EVENTS.INVITE_FAILED);
			});
	}

	/// <summary>
	/// With no recipients the player chooses them in the request dialog.
	/// </summary>
	public void RequestChallenge(List<string> to, int score)
	{
		FB.AppRequest(LocaleManager.Translate(LocaleKey.just_managed_a_score, score.ToString()), to, null, null, null, null,
			LocaleManager.Translate(LocaleKey.shared_title), delegate (IAppRequestResult result) {
				FBActionHandler.FireFBEvent(result.Error == null && !result.Cancelled ? FB_EVENTS.CHALLENGE_SUCCESS : FB_EVENTS.CHALLENGE_FAILED);
			});
	}

	public void CheckNetConnection()
	{
		if (!Helper.IsConnectedToInternet())
		{
			FBActionHandler.FireFBEvent(FB_EVENTS.CONNECTION_FAILURE);
		}
	}
}
