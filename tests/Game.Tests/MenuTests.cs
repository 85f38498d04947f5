/*
 * Tests the main menu and its screens by restarting the game with Start, sending commands through
 * Run and matching the returned screen text. Scores are set through ScoreManager before a restart
 * to check what the menu reads back, and static flags such as SettingsButton.isOn and
 * ModalManager.isOpen are checked alongside the text.
 */
using UnityApp.Foundation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartShowsTheTranslatedMenuAndWhatsNewOnlyOnTheFirstStart()
    {
        Start();
        string screen = Run("wait 0.5");
        Assert.Contains("== Menu ==", screen);
        Assert.Contains("ScoreLabel: Score", screen);
        Assert.Contains("BestLabel: Best", screen);
        Assert.Contains("more-games label: More Games", screen);
        Assert.Contains("newUpdateText: New Update", screen);
        // What's New shows on the first start and disappears once its close button is pressed.
        Assert.DoesNotContain("whats-new-close", Run("press whats-new-close", "wait 0.5"));

        // Flush and SaveScores are called before the restart so that the next Start reads the
        // score as saved.
        ScoreManager.AddScore(4);
        ScoreManager.Flush();
        ScoreManager.SaveScores();
        Start();
        screen = Run("wait 0.5");
        Assert.Contains("Score: 4", screen);
        Assert.Contains("Best: 4", screen);
        Assert.DoesNotContain("New Update", screen);
    }

    [Fact]
    public void BackClosesWhatsNewThenSettingsThenAsksToQuit()
    {
        Start();
        Run("press settings", "wait 0.5");
        // The first back closes What's New, which opened on this first start, so settings stay
        // open.
        Assert.Contains("settings-close", Run("back", "wait 0.5"));
        Assert.DoesNotContain("settings-close", Run("back", "wait 0.5"));

        // With nothing left open, back asks to quit.
        string screen = Run("back", "wait 0.5");
        Assert.Contains("DialogTitle: Exit", screen);
        Assert.Contains("dialog-positive label: Yes", screen);
        Assert.DoesNotContain("dialog open", Run("press dialog-negative", "wait 0.5"));

        ScoreManager.AddScore(9);
        // Quitting through the positive button saves scores: the unsaved 9 becomes the best score
        // after the restart.
        Run("back", "wait 0.5", "press dialog-positive");
        Assert.True(Application.hasQuit);
        Start();
        Assert.Equal(9, ScoreManager.GetBestScore());
    }

    [Fact]
    public void SoundOffAndOnMovesTheMusicAndTheButtonAndIsKept()
    {
        Start();
        Run("press settings", "wait 0.5");
        string screen = Run("press sound");
        Assert.Contains("music: off", screen);
        // After sound is turned off, the button shows the sound-on sprite, and the other way
        // round.
        Assert.Equal("sound-on", GameObject.Find("sound").GetComponent<Image>().sprite.name);

        Start();
        // The sound setting survives a restart.
        Assert.Contains("music: off", Run("wait 0.5"));
        Run("press settings", "wait 0.5");
        Assert.Contains("music: on", Run("press sound"));
        Assert.Equal("sound-off", GameObject.Find("sound").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void SettingsPanelOpensAndCloses()
    {
        Start();
        string screen = Run("press settings", "wait 0.5");
        Assert.Contains("rate", screen);
        Assert.True(SettingsButton.isOn);
        screen = Run("press settings-close", "wait 0.5");
        Assert.DoesNotContain("rate", screen);
        Assert.False(SettingsButton.isOn);
    }

    [Fact]
    public void StatisticsShowTheScoresAndGoBack()
    {
        Start();
        ScoreManager.AddScore(12);
        ScoreManager.AddTotalPlayed(3);
        ScoreManager.AddTotalTimeSpent(3725);
        string screen = Run("press stats", "wait 0.5");
        Assert.Contains("== Stats ==", screen);
        Assert.Contains("Title: Statistics", screen);
        Assert.Contains("bestSocreTitle: Best Score", screen);
        Assert.Contains("bestSocreValue: 12", screen);
        Assert.Contains("gamePlayedValue: 3", screen);
        Assert.Contains("totalScoreValue: 12", screen);
        // Average is total score over games played: 12 / 3 = 4.
        Assert.Contains("averageValue: 4", screen);
        // 3725 seconds is 3600 + 120 + 5, shown as 1h 2m 5s.
        Assert.Contains("timeSpentValue: 1h 2m 5s", screen);
        Assert.Contains("== Menu ==", Run("press stats-back", "wait 0.5"));
        // The back key leaves Stats the same way the stats-back button does.
        Assert.Contains("== Menu ==", Run("press stats", "wait 0.5", "back", "wait 0.5"));
    }

    [Fact]
    public void LanguageScreenShowsItsTitleAndGoesBack()
    {
        Start();
        string screen = Run("press language", "wait 0.5");
        Assert.Contains("== Language ==", screen);
        Assert.Contains("Title: Language", screen);
        Assert.Contains("== Menu ==", Run("press language-back", "wait 0.5"));
    }

    [Fact]
    public void TheLoaderAnimatesItsText()
    {
        Start();
        Assert.Contains("LoaderText: LOADING", Run("press loader"));
        // After about a second, dots have been added to the loader text, and the loader counts as
        // an open modal.
        Assert.Contains("LoaderText: LOADING..", Run("wait 1.1"));
        Assert.True(ModalManager.isOpen);
    }
}
