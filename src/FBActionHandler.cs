/*
 * Scene singleton that drives Facebook features through FBManager and the SDK's FB.API calls:
 * login, logout, sharing, invites, challenges, score posting and the friend leaderboard. LoadScore
 * clears FBManager's score and friend lists and queries scores. LoadScorePanel then turns
 * scoresList into FBPlayerData entries and sets the player's rank, and LoadFriends appends friends
 * not yet listed. Both fetch missing profile pictures, caching sprites by id, and raise
 * FRIENDLIST_LOADED through the static fbEventHandler once the count of settled pictures reaches
 * userCount. Other components subscribe to that event to react to login, logout and failures.
 */
using Facebook.Unity;
using FBIntegration;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityApp.Foundation;
using UnityEngine;
using UnityEngine.UI;

public class FBActionHandler : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake. Other scripts reach the handler through this field.
    /// </summary>
    public static FBActionHandler Instance;

    [SerializeField]
    public string fbAppId = "YOUR_FACEBOOK_APP_ID";

    [SerializeField]
    public string appLinkId = "https://fb.me/YOUR_APP_LINK_ID";

    public GameObject fbUIObj;

    public string fbShareImageLink = "https://www.studio.example/common/fb/findme.png";
    public delegate void FBEventHandler(FB_EVENTS events);
    /// <summary>
    /// Static, so receivers such as FBEventReceiver subscribe without holding a reference to the
    /// handler. FireFBEvent raises it.
    /// </summary>
    public static event FBEventHandler fbEventHandler;

    public delegate void TapInFightUI();
    public static event TapInFightUI tapInFightUI;

    private int userRank = 0;
    /// <summary>
    /// Score kept by PublishPermission so that PublishAuthCallBack can send it later.
    /// </summary>
    private int myScore = 0;
    /// <summary>
    /// Number of entries in playerDataList for the current load. RepositionFriendList uses it for
    /// centring, and it is the target that counter must reach.
    /// </summary>
    private int userCount = 0;
    private int friendLoadedCount;
    private Vector3 initPos;
    /// <summary>
    /// Counts pictures that have settled, whether downloaded, failed or taken from the cache.
    /// FRIENDLIST_LOADED fires when it equals userCount.
    /// </summary>
    private int counter;

    [NonSerialized]
    public List<FBPlayerData> playerDataList = null;

    /// <summary>
    /// Maps friend id to its entry for the current load. LoadFriends uses it to skip friends
    /// already added from the score list.
    /// </summary>
    private Dictionary<string, FBPlayerData> scorePresent = new Dictionary<string, FBPlayerData>();
    /// <summary>
    /// Sprite cache keyed by friend id. LoadScorePanel does not clear it, so pictures survive
    /// reloads and are not downloaded again.
    /// </summary>
    public Dictionary<string, Sprite> spriteList = new Dictionary<string, Sprite>();

    public bool IsLoggedIn
    {
        get
        {
            return FBManager.Instance.IsLoggedIn;
        }
    }

    public int UserCount
    {
        get
        {
            return userCount;
        }
    }

    public static void FireFBEvent(FB_EVENTS events)
    {
        // An event with no subscribers is null, so invoking it without this check would throw.
        if (fbEventHandler != null)
        {
            fbEventHandler(events);
        }
    }

    // Use this for initialization
    private void Start()
    {
        // Both load methods add to this list, so they can only run after Start has created it.
        playerDataList = new List<FBPlayerData>();
    }

    private void Awake()
    {
        // The first instance keeps the role and starts the SDK with fbAppId. Any later copy
        // destroys its whole GameObject, so a single handler and a single init remain.
        if (Instance == null)
        {
            Instance = this;
            FBManager.Instance.InitFB(fbAppId);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void StartPlay()
    {
        if (tapInFightUI != null)
        {
            tapInFightUI();
        }
    }

    public void GetFriends()
    {
        // Besides the manager's friend query, this also refreshes the invitable-friends list that
        // is stored on FBManager.
        FBManager.Instance.GetFriends();
        GetInvitableFriends();
    }

    public void GetRequests()
    {
    }

    public void CheckFBConnection()
    {
        FBManager.Instance.CheckNetConnection();
    }

    public void RequestResponse(IGraphResult result)
    {
        if (result.Error == null)
        {
            // The raw result is parsed here; its "data" list holds one dictionary per pending app
            // request, with "from", "to" and "id" entries.
            Dictionary<string, object> requestResponse = Util.DeserializeJSONRequest(result.RawResult);

            var requestObojects = requestResponse["data"] as List<object>;

            for (int i = 0; i < requestObojects.Count; i++)
            {
                var request = requestObojects[i] as Dictionary<string, object>;
                var sender = request["from"] as Dictionary<string, object>;
                var toUser = request["to"] as Dictionary<string, object>;
                var senderName = sender["name"] as string;
                var fromID = sender["id"] as string;
                var obID = request["id"] as string;
                string message;

                if (request.ContainsKey("message"))
                {
                    message = request["message"] as string;
                    Debug.Log("Sender message: " + message);
                }

                var toName = toUser["name"] as string;
                var toID = toUser["id"] as string;

                // For each request, asks again for its object and sender. The next step depends on
                // whether an object is attached.
                FB.API(obID + "?fields=object,from", HttpMethod.GET, delegate (IGraphResult graphResult) {
                    if (graphResult.ResultDictionary.ContainsKey("object"))
                    {
                        var achievement = graphResult.ResultDictionary["object"] as Dictionary<string, object>;
                        if (achievement.ContainsKey("type"))
                        {
                            // A request whose object has a "type" is deleted, and then the
                            // sender's picture is fetched.
                            FB.API(obID, HttpMethod.DELETE, delegate (IGraphResult myGraphresult) {
                                FB.API(Util.GetPictureURL(fromID.ToString()), HttpMethod.GET, delegate (IGraphResult pictureResult) {
                                    if (pictureResult.Error != null)
                                    {
                                        Debug.Log(pictureResult.Error);
                                    }
                                    else
                                    {
                                        // The sprite covers the texture area from (0,0) to 128 by
                                        // 128, with its pivot at the bottom-left corner.
                                        Sprite image = Sprite.Create(pictureResult.Texture, new Rect(0, 0, 128, 128), new Vector2(0, 0));
                                    }
                                });
                            });
                        }
                    }
                    else
                    {
                        // A request with no object is simply deleted, so it is not returned again.
                        FB.API(obID, HttpMethod.DELETE, delegate (IGraphResult myGraphresult) {
                        });
                    }
                });
            }
        }
    }

    public static void GetInvitableFriends()
    {
        // Asks for only the id and first name of each invitable friend.
        string fb_method = "/me/invitable_friends?fields=id,first_name";
        FB.API(fb_method, HttpMethod.GET, GetInvitableFriendsCallback);
    }

    private static void GetInvitableFriendsCallback(IGraphResult result)
    {
        Debug.Log("GetInvitableFriendsCallback");
        if (result.Error != null)
        {
            // On error FBManager.invitableFriendList is left untouched, so the previous list stays
            // in place.
            return;
        }

        object value;
        if (result.ResultDictionary.TryGetValue("data", out value))
        {
            var invitableFriendsData = (List<object>)value;

            FBManager.Instance.invitableFriendList = (List<object>)value;
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
        }
    }

    public void FBLogin()
    {
        FBUI.Instance.connectButton.SetActive(false);
        // Stores that the player pressed login, under the "FBLoginPressed" key, set to 1. The
        // connect button is hidden first so it cannot be pressed twice while login runs.
        PlayerPrefs.SetInt("FBLoginPressed", 1);
        FBManager.Instance.LogInFB();
    }

    public void FBLogout()
    {
        FB.LogOut();
        FBManager.Instance.IsLoggedIn = false;
        // Receivers respond to LOGOUT by showing the connect button and clearing the leaderboard
        // rows.
        FireFBEvent(FB_EVENTS.LOGOUT);
    }

    private bool checkPackageAppIsPresent(string package)
    {
        // Uses Android JNI to get the current activity's PackageManager and its list of installed
        // packages.
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject pm = currentActivity.Call<AndroidJavaObject>("getPackageManager");

        AndroidJavaObject installList = pm.Call<AndroidJavaObject>("getInstalledPackages", 0);
        int size = installList.Call<int>("size");
        for (int j = 0; j < size; j++)
        {
            AndroidJavaObject appInfo = installList.Call<AndroidJavaObject>("get", j);
            string AppPName = appInfo.Get<string>("packageName");

            // Returns true on the first package whose name compares equal to the argument, and
            // false only after the whole list has been checked.
            if (AppPName.CompareTo(package) == 0)
            {
                //Package's App Present return true
                return true;
            }
        }
        return false;
    }

    public void FBLike()
    {
        Application.OpenURL(LinkManager.GetLink(LinkName.CyravanFBPageLink));
    }

    public void ShareHighScoreOnFB()
    {
        FBManager.Instance.ShareScoreOnFB(delegate (bool success) {
            if (success)
            {
            }
        }, ScoreManager.GetBestScore());
    }

    public void ShareScoreOnFB(int score)
    {
        FBManager.Instance.ShareScoreOnFB(delegate (bool success) {
            if (success)
            {
            }
        }, score);
    }

    public void Invite()
    {
        Debug.Log("invite pressed");
        FBManager.Instance.InviteAppUsers();
    }

    public void InviteAppUsers()
    {
        FBManager.Instance.InviteAppUsers();
    }

    public void LoadScore()
    {
        // Nulling both lists lets WaitForLoadScorePanel detect when QueryScores has delivered
        // fresh data.
        FBManager.Instance.scoresList = null;
        FBManager.Instance.friendList = null;
        FBManager.Instance.QueryScores();
        GetInvitableFriends();
    }

    public void SendScore(int score)
    {
        PublishPermission(score);
    }

    private IEnumerator WaitForLoadScorePanel()
    {
        Debug.Log("wait for 1");
        // Coroutine that checks once per frame until scoresList is filled, then builds the panel.
        while (FBManager.Instance.scoresList == null)
        {
            yield return null;
        }
        Debug.Log("wait for 2");
        LoadScorePanel();
    }

    public bool isFightAvailable()
    {
        Debug.Log("user rank " + FBPlayerData.userRank);
        // A rank above 1 means someone is ahead of the player. The starting value of -1 (not on
        // the list) therefore also gives false.
        return FB.IsLoggedIn && FBPlayerData.userRank > 1;
    }

    public void ShowFightUI(bool value)
    {
    }

    public void ShowFriendListUI(bool value)
    {
        if (userCount > 0)
        {
        }
    }

    public void DeleteInfo()
    {
        // Destroy takes effect at the end of the frame, so childCount and the indexes stay stable
        // while this loop runs.
        for (int i = 0; i < FBUI.Instance.container.transform.childCount; i++)
        {
            Destroy(FBUI.Instance.container.transform.GetChild(i).gameObject);
        }
    }

    public void UpdateScoreLocalization()
    {
        FBUI.Instance.connectButton.transform.GetChild(0).GetComponent<Text>().text = LocaleManager.Translate("connect");

        for (int i = 0; i < FBUI.Instance.container.transform.childCount; i++)
        {
            var data = FBUI.Instance.container.transform.GetChild(i).GetComponent<DataFB>();
            // Only rows that already show a score get the translated label, which is the "score"
            // text, four spaces, then the raw score.
            if (data.scoreText.text.ToString() != string.Empty)
            {
                data.scoreText.text = LocaleManager.Translate("score") + "    " + data.score;
            }

            // The player's own row shows the translated "you" instead of their name.
            if (data.ID == FBManager.Instance.ID)
            {
                data.userName.text = LocaleManager.Translate("you");
            }
        }
    }

    public void RepositionFriendList()
    {
        // Centres the container on the player's row, at 492 units per row. Example: with 5 rows,
        // adjusted is 2; rank 1 gives 2×492 = 984, rank 3 gives 0 and rank 5 gives -984.
        float adjusted = (float)(userCount - 1) / 2;
        float value = (adjusted - (FBPlayerData.userRank - 1)) * 246f * 2;

        FBUI.Instance.container.transform.localPosition = new Vector3(value, FBUI.Instance.container.transform.localPosition.y, 0);
    }

    /// <summary>
    /// Has to run after LoadScorePanel, because it uses scorePresent, userCount and counter without
    /// resetting them. New friends are appended after the score entries with a score of "0".
    /// </summary>
    public void LoadFriends()
    {
        foreach (var data in FBManager.Instance.friendList)
        {
            Dictionary<string, object> dataInfo = (Dictionary<string, object>)data;
            string score = "0";
            string name = string.Empty;
            string myID = string.Empty;
            name = dataInfo["name"].ToString();
            myID = dataInfo["id"].ToString();
            // Friends who already came from the score list are skipped, so they appear only once
            // and add nothing to userCount or counter.
            if (scorePresent.ContainsKey(myID))
            {
                continue; // don't add and go to next data
            }

            userCount++;

            FBPlayerData tempPlayer = new FBPlayerData();
            tempPlayer.id = myID;
            tempPlayer.name = name;
            tempPlayer.score = score;
            playerDataList.Add(tempPlayer);
            scorePresent[myID] = tempPlayer;

            // Pictures are cached by id across reloads; a cached id reuses its sprite and counts at
            // once.
            if (!spriteList.ContainsKey(myID))
            {
                FB.API(Util.GetPictureURL(myID), Facebook.Unity.HttpMethod.GET, delegate (IGraphResult pictureResult) {
                    if (pictureResult.Error != null)
                    {
                    }
                    else
                    {
                        spriteList[myID] = Sprite.Create(pictureResult.Texture, new Rect(0, 0, 128, 128), new Vector2(0, 0));
                        tempPlayer.profilePic = spriteList[myID];
                    }

                    counter++;
                    // The last picture callback to finish raises the loaded event. Failed
                    // downloads count too, so a failure does not stop the event.
                    if (counter == UserCount)
                    {
                        FireFBEvent(FB_EVENTS.FRIENDLIST_LOADED);
                    }

                });
            }
            else
            {
                tempPlayer.profilePic = spriteList[myID];
                counter++;
            }
        }

        // With every picture cached, no download callback is left to raise the loaded event.
        if (counter == UserCount)
        {
            FireFBEvent(FB_EVENTS.FRIENDLIST_LOADED);
        }
    }

    /// <summary>
    /// Rebuilds the leaderboard from scoresList. It resets the counters and entry maps but keeps
    /// the sprite cache.
    /// </summary>
    public void LoadScorePanel()
    {
        userCount = 0;
        counter = 0;
        scorePresent.Clear();
        playerDataList.Clear();

        foreach (var data in FBManager.Instance.scoresList)
        {
            // Incremented before the entry is read, so userCount is the entry's 1-based position
            // in scoresList.
            userCount++;

            Dictionary<string, object> dataInfo = (Dictionary<string, object>)data;
            string score = string.Empty;
            string name = string.Empty;
            string myID = string.Empty;
            Dictionary<string, object> user = (Dictionary<string, object>)dataInfo["user"];
            score = dataInfo["score"].ToString();
            name = user["name"].ToString();
            myID = user["id"].ToString();

            FBPlayerData tempPlayer = new FBPlayerData();
            tempPlayer.id = myID;
            tempPlayer.name = name;
            tempPlayer.score = score;
            playerDataList.Add(tempPlayer);
            scorePresent[myID] = tempPlayer;

            // Only ids missing from the cache trigger a download. Cached ids get their sprite and
            // are counted at once.
            if (!spriteList.ContainsKey(myID))
            {
                FB.API(Util.GetPictureURL(myID), Facebook.Unity.HttpMethod.GET, delegate (IGraphResult pictureResult) {
                    if (pictureResult.Error != null)
                    {
                    }
                    else
                    {
                        spriteList[myID] = Sprite.Create(pictureResult.Texture, new Rect(0, 0, 128, 128), new Vector2(0, 0));
                        tempPlayer.profilePic = spriteList[myID];
                    }

                    counter++;
                    if (counter == UserCount)
                    {
                        FireFBEvent(FB_EVENTS.FRIENDLIST_LOADED);
                    }
                });
            }
            else
            {
                tempPlayer.profilePic = spriteList[myID];
                counter++;
            }

            // The player's rank is their position in scoresList order. Example: if the player's id
            // is the third entry, userRank becomes 3.
            if (myID == FBManager.Instance.ID)
            {
                FBPlayerData.userRank = userCount;
            }
        }
    }

    public void Challenges()
    {
        // Passes no recipients and a score of 0, leaving FBManager to handle a challenge with no
        // preset target.
        FBManager.Instance.RequestChallenge(null, 0);
    }

    public void PublishPermission(int score)
    {
        // Logged-out players and a score of 0 are ignored, so nothing is posted.
        if (!Instance.IsLoggedIn || score == 0)
        {
            return;
        }

        myScore = score;
        // The score is sent only when the current token already has publish_actions. Otherwise
        // this method does nothing.
        if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
        {
            FBManager.Instance.SendScore(score);
        }
    }

    private void PublishAuthCallBack(ILoginResult result)
    {
        Debug.Log("publish " + result);
        if (result.Error == null)
        {
            // After a successful permission login, sends the score saved earlier by
            // PublishPermission.
            FBManager.Instance.SendScore(myScore);
        }
    }
}
