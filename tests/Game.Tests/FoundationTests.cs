/*
 * Checks foundation services through GameTest's in-process game. Score totals written before a
 * restart must be read back after it. An OK modal scales in, runs its action from the positive
 * button and closes. The button sound calls back when it ends, or at once when sound is off, and
 * SimpleJSON reads a house-ad document.
 */
using SimpleJSON;
using UnityApp.Foundation;
using UnityEngine;
using Xunit;

public class FoundationTests : GameTest
{
    [Fact]
    public void ScoresAreSavedAndReadBackAfterARestart()
    {
        Start();
        ScoreManager.AddScore(7);
        ScoreManager.AddTotalPlayed(1);
        ScoreManager.AddTotalTimeSpent(65.8f);
        ScoreManager.Flush();
        ScoreManager.SaveScores();

        Start();
        Assert.Equal(7, ScoreManager.GetBestScore());
        Assert.Equal(7, ScoreManager.GetLastScore());
        Assert.Equal(1, ScoreManager.GetTotalPlayed());
        // 65.8 seconds comes back as 1m 5s, so the 0.8 s fraction does not round the seconds up.
        Assert.Equal("1m 5s ", ScoreManager.GetFormattedTotalTimeSpent());
    }

    [Fact]
    public void ADialogOpensAcrossFramesAndItsButtonRunsTheActionAndClosesIt()
    {
        Start();
        bool ran = false;
        ModalManager.DisplayOKModal("OK", "Title", "Body", ModalIconName.Failed, () => ran = true);
        Assert.Contains("dialog-positive", Run("wait 0.2"));
        Assert.Equal(Vector3.one, GameObject.Find("ModalBox").transform.localScale);

        string screen = Run("press dialog-positive", "wait 0.3");
        Assert.True(ran);
        Assert.False(ModalManager.isOpen);
        Assert.DoesNotContain("dialog-positive", screen);

        // A second modal opened after the first, with the loader hidden in between, must show its
        // own title.
        ModalManager.DisplayOKModal("OK", "First", "Body", ModalIconName.Failed);
        Run("wait 0.2");
        ModalManager.DisplayLoader(false);
        ModalManager.DisplayOKModal("OK", "Second", "Body", ModalIconName.None);
        Assert.Contains("DialogTitle: Second", Run("wait 0.2"));
    }

    [Fact]
    public void TheButtonSoundCallsBackWhenItEndsAndAtOnceWhenSoundIsOff()
    {
        Start();
        bool done = false;
        SoundManager.Play(SoundName.Button, () => done = true);
        Assert.False(done);
        Run("wait 0.2");
        Assert.True(done);

        // With sound off, Play runs the callback before it returns.
        SoundManager.Toggle();
        done = false;
        SoundManager.Play(SoundName.Button, () => done = true);
        Assert.True(done);
    }

    [Fact]
    public void SimpleJsonReadsAHouseAdDocument()
    {
        var node = JSON.Parse("{\"success\": true, \"games\": [ {\"buildId\": \"a\\\"b\\u00e9\", \"ios\": \"i\", \"android\": \"x\", "
            + "\"image\": \"h\", \"featuredImage\": \"f\", \"featured\": false, \"updated\": 42}, "
            + "[\"c\", \"i\", \"y\", \"h\", \"f\", true, -3] ] }");

        Assert.True(node[0].AsBool);
        Assert.Equal(2, HouseAd.GetTotalHouseAd(node));
        Assert.Equal("a\"b\u00e9", HouseAd.GetBuildId(node, 0));
        Assert.Equal(42, HouseAd.GetUpdateEpoch(node, 0));
        Assert.Equal("y", HouseAd.GetAndroidImageUrl(node, 1));
        Assert.Equal(-3, HouseAd.GetUpdateEpoch(node, 1));
        Assert.Equal(1, HouseAd.GetTotalFeaturedAd(node));
        Assert.Null((string)node["missing"]);
        Assert.Null(JSON.Parse("{\"a\": }"));
    }
}
