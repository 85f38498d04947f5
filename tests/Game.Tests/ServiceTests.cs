using System.IO;
using Facebook.Unity;
using GooglePlayGames;
using UnityApp.Foundation;
using UnityEngine;
using Xunit;

public class ShareTests : GameTest
{
    [Fact]
    public void SharingFromTheMenuAndTheStatisticsCarriesTheTextAndTheScreenshot()
    {
        Start();
        string output = Run("press settings", "wait 0.5", "press share", "wait 1");
        // The screenshot must be at least one byte; the pattern rejects a leading zero and so
        // rejects 0 bytes.
        Assert.Matches(@"\[android share\] Find the symbol! \| Download this amazing game! \| image [1-9][0-9]* bytes", output);
        // After sharing, clicks are allowed again.
        Assert.True(UiManager.eligibleForClick);

        ScoreManager.AddScore(5);
        output = Run("press stats", "wait 0.5", "press stats-share", "wait 0.1");
        // The statistics share text carries the current score.
        Assert.Matches(@"\[android share\] Find the symbol! \| I just managed a score of 5! Can you beat it\? \| image [1-9][0-9]* bytes", output);
        Assert.True(UiManager.eligibleForClick);
    }

    [Fact]
    public void ADeniedPermissionAsksAgainOrSharesWithoutThePicture()
    {
        Start();
        AndroidDevice.denyPermissions = true;
        string output = Run("press settings", "wait 0.5", "press share", "wait 0.2");
        // With storage permission denied, sharing stops at a dialog with Accept and Share Anyway,
        // and clicks stay enabled.
        Assert.Contains("[android dialog] Access Permission: Sharing the screenshot needs permission to write to storage. [Accept] [Share Anyway]", output);
        Assert.True(UiManager.eligibleForClick);
        // Accept asks for the permission again, which is denied again, so the dialog returns.
        Assert.Contains("[android dialog] Access Permission", Run("press android-positive"));
        // Share Anyway shares without the screenshot.
        Assert.Contains("image 0 bytes", Run("press android-negative", "wait 0.5"));
        Assert.True(UiManager.eligibleForClick);
    }

    [Fact]
    public void RateAndLikeOpenTheirLinks()
    {
        Start();
        Run("press settings", "wait 0.5");
        Assert.Contains("[open url] https://play.example/store/apps/details?id=com.example.puzzle", Run("press rate", "wait 0.2"));
        Assert.Contains("[open url] https://www.facebook.example/studio", Run("press fb-like", "wait 0.2"));
    }
}

public class FacebookTests : GameTest
{
    /// <summary>Starts with the service's file holding a friend and, when given, the player's posted score.</summary>
    void Connect(string playerScore = "10")
    {
        Directory.CreateDirectory(dataPath);
        File.WriteAllText(Path.Combine(dataPath, "facebook.json"),
            "{\"playerScore\": " + playerScore + ", \"friends\": [{\"id\": \"2\", \"name\": \"Ann\", \"score\": 5}]}");
        Start();
    }

    [Fact]
    public void ConnectingShowsTheFriendsScoresWithThePlayersRowPostedBeforeARestart()
    {
        // With no posted score the list holds only Ann, ranked first.
        Connect("null");
        string screen = Run("press fb-connect", "wait 1.5");
        Assert.Contains("Rank: 1\n  Name: Ann", screen);
        Assert.DoesNotContain("Name: You", screen);
        // Posting 10 is expected to be kept by the service, so the next start lists the player.
        FBActionHandler.Instance.SendScore(10);

        Start();
        screen = Run("press fb-connect", "wait 1.5");
        // Rows are ranked by score: the player's 10 comes before Ann's 5.
        Assert.Contains("Rank: 1\n  Name: You\n  FriendScore: Score    10", screen);
        Assert.Contains("Rank: 2\n  Name: Ann\n  FriendScore: Score    5", screen);
        // Once connected, the connect button is replaced by invite, logout and challenge.
        Assert.DoesNotContain("fb-connect", screen);
        Assert.Contains("fb-invite fb-logout fb-challenge", screen);
        Assert.Equal(246, FBUI.Instance.container.transform.localPosition.x);
        Assert.True(FBActionHandler.Instance.isFightAvailable() == false);
    }

    [Fact]
    public void ShareInviteAndChallengeReachFacebookAndAFailureShowsTheErrorDialog()
    {
        Connect();
        Run("press fb-connect", "wait 1.5");
        // No score was added, so the shared text carries 0.
        Assert.Contains("[facebook] share: Find the symbol! | I just managed a score of 0!", Run("press fb-share", "wait 0.2"));
        // An invite is sent with the app_non_users filter.
        Assert.Contains("app_non_users", Run("press fb-invite"));
        // A challenge is sent to the friend with id 2.
        Assert.Contains("to 2 |", Run("press fb-challenge"));
        // From here on, service requests fail, and a failed challenge shows the network error
        // dialog.
        FacebookService.requestsFail = true;
        string screen = Run("press fb-challenge", "wait 0.5");
        Assert.Contains("DialogTitle: Oops!", screen);
        Assert.Contains("DialogBody: There was a problem connecting to the network.", screen);
        Assert.DoesNotContain("dialog open", Run("press dialog-positive", "wait 0.5"));
    }

    [Fact]
    public void LoggingOutClearsTheListAndBackClosesIt()
    {
        Connect();
        Run("press fb-connect", "wait 1.5");
        // Logging out removes every rank row and brings back the connect button.
        string screen = Run("press fb-logout", "wait 0.1");
        Assert.DoesNotContain("Rank:", screen);
        Assert.Contains("fb-connect", screen);

        bool loaded = false;
        // The handler is added after the logout, so only the reconnect can set loaded.
        FBActionHandler.fbEventHandler += e => loaded |= e == FB_EVENTS.FRIENDLIST_LOADED;
        Run("press fb-connect", "wait 1.5");
        Assert.True(loaded);
        Assert.True(FBUI.IsOpen());
        // Back closes the Facebook list without opening a dialog.
        screen = Run("back", "wait 0.5");
        Assert.False(FBUI.IsOpen());
        Assert.DoesNotContain("dialog open", screen);
    }
}

public class StoreAndServiceTests : GameTest
{
    [Fact]
    public void RemovingAdsStaysUnpaidUntilTheStoreAnswersPaid()
    {
        Start();
        string screen = Run("press remove-ads", "wait 0.2");
        Assert.Contains("[store] purchase com.ralvetro.findit.removead: unpaid", screen);
        Assert.Contains("remove-ads", screen);
        Assert.DoesNotContain("banner hidden", screen);
        Assert.Contains("[store] restore: nothing", Run("press settings", "wait 0.5", "press restore"));

        // From now on the store answers paid, so the next purchase hides the banner and removes
        // the button.
        BillingStore.AnswerPaidForTest(true);
        screen = Run("press remove-ads", "wait 0.2");
        Assert.Contains("[ads] banner hidden", screen);
        Assert.DoesNotContain("remove-ads", screen);
        // The purchase survives a restart: no button and no banner shown.
        Start();
        screen = Run("wait 0.1");
        Assert.DoesNotContain("remove-ads", screen);
        Assert.DoesNotContain("banner shown", screen);
    }

    [Fact]
    public void InterstitialAndRewardVideoShowUntilAdsAreRemoved()
    {
        Start();
        Assert.Contains("[ads] interstitial shown", Run("press interstitial"));
        Assert.Contains("[ads] reward video shown", Run("press reward-video"));
        // After RemoveAd(true), neither kind of ad is shown.
        AdManager.RemoveAd(true);
        Assert.DoesNotContain("[ads]", Run("press interstitial", "press reward-video"));
    }

    [Fact]
    public void AcceptingTheRevivalRaisesItsEventAndClosingTheMenuDeniesIt()
    {
        Start();
        var menu = Object.FindObjectOfType<MenuUi>();
        // The revival button is turned on directly so that it can be pressed.
        menu.periodicRevivalButton.SetActive(true);
        Assert.Contains("[analytics] Periodic_Revival_Took_By_Video", Run("press revival"));

        Start();
        PlayAndLand();
        // After a game is played and lost, pressing revival raises no event whose name contains
        // Revival.
        Lose();
        menu = Object.FindObjectOfType<MenuUi>();
        menu.periodicRevivalButton.SetActive(true);
        Assert.DoesNotContain("Revival", Run("press revival"));
    }

    [Fact]
    public void APushShowsItsPopupAndBackHidesIt()
    {
        Start();
        // The push command delivers a notification whose title becomes the popup title.
        string screen = Run("push Daily bonus");
        Assert.Contains("notification open", screen);
        Assert.Contains("NotificationTitle: Daily bonus", screen);
        // Back hides the popup without opening a dialog.
        screen = Run("back", "wait 0.5");
        Assert.DoesNotContain("notification open", screen);
        Assert.DoesNotContain("dialog open", screen);
    }

    [Fact]
    public void GameServiceScreensShowWhatWasReportedSigningInFirst()
    {
        Start();
        // The game starts signed in to the game service.
        Assert.True(Social.localUser.authenticated);
        bool busy = false;
        // busy records the last value OnBusy reported; it is false after the leaderboard opens.
        GameCenterManager.OnBusy += b => busy = b;
        Social.ReportScore(12, "leaderboard_best_score", null);
        Assert.Contains("leaderboard_best_score: 12", Run("press leaderboard", "wait 0.2"));
        Assert.False(busy);
        // Pressing achievements while signed out signs in first and then shows the list.
        PlayGamesPlatform.Instance.SignOut();
        string output = Run("press achievements", "wait 0.2");
        Assert.Contains("[play games] sign-in succeeded", output);
        Assert.Contains("[play games] achievements: none", output);

        // With auto_auth set to No, the next start does not sign in.
        PlayerPrefs.SetInt("auto_auth", (int)AutoAuth.No);
        Start();
        Assert.False(Social.localUser.authenticated);
    }
}
