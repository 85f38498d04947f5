/*
 * Plays whole games through the player's commands: right taps that score, a wrong tap or an
 * expired countdown that ends the game, the Christmas theme, the tutorial, pausing, and the HUD
 * best-score progress. It also covers score reports to game services and Facebook, god mode, and
 * the grid chosen by score. Time moves only through wait commands.
 */
using System.Linq;
using UnityApp.Foundation;
using UnityEngine;
using Xunit;

public class GameplayTests : GameTest
{
    [Fact]
    public void ANormalGameScoresRightTapsEndsOnAWrongTapAndKeepsTheBest()
    {
        Start();
        string screen = PlayAndLand();
        Assert.Contains("== Hud ==", screen);
        Assert.Contains("target: symbol", screen);
        Assert.DoesNotContain("grid falling", screen);
        // At score 0 the grid is 3 by 3, matching the first row of the difficulty theory below.
        Assert.Equal(9, GridCells().Length);
        Assert.Contains("HudScore: 1", Tap(RightCells()[0]));

        // Waiting 1.5 s brings in a fresh grid with no cell marked tapped.
        screen = Run("wait 1.5");
        Assert.DoesNotContain("(tapped)", screen);
        Cell wrong = WrongCell();
        Tap(wrong);
        Assert.True(GameManager.isEnd);
        // The wrong cell is not marked used. 0.2 s later, every right cell has grown past a scale
        // of 1.05.
        Assert.False(wrong.used);
        Run("wait 0.2");
        Assert.All(RightCells(), c => Assert.True(c.transform.localScale.x > 1.05f));
        screen = Run("wait 3");
        Assert.Contains("== Menu ==", screen);
        Assert.Contains("Score: 1", screen);
        Assert.Contains("Best: 1", screen);
        // The best score rose from 0 to 1, so the celebration is on. After the restart, the stats
        // screen reads the saved totals.
        Assert.True(GameObject.Find("BestScoreCelebration").activeSelf);

        Start();
        screen = Run("press stats", "wait 0.5");
        Assert.Contains("bestSocreValue: 1", screen);
        Assert.Contains("gamePlayedValue: 1", screen);
        Assert.Contains("totalScoreValue: 1", screen);
        // Time spent depends on the waits, so only its form is checked.
        Assert.Matches("timeSpentValue: [0-9]+s", screen);
    }

    [Fact]
    public void TheChristmasGameShowsItsThemeOnTheHud()
    {
        Start();
        PlayAndLand("christmas");
        Assert.Equal(GameManager.Mode.Christmas, GameManager.GetCurrentMode());
        Assert.True(GameObject.Find("ChristmasTheme").activeInHierarchy);
        Assert.Contains("HudScore: 1", Tap(RightCells()[0]));
        Run("wait 1.7");
        Lose();
        PlayAndLand();
        Assert.Null(GameObject.Find("ChristmasTheme"));
    }

    [Fact]
    public void TheTutorialHintsRunsWithoutTimeOutAndEndsIntoTheGame()
    {
        Start(tutorialPlayed: false);
        string screen = PlayAndLand();
        Assert.True(GameManager.isTutorial);
        Assert.Contains("TutorialText: Tap every cell", screen);
        var hands = Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "Hand").ToArray();
        // One hand sprite sits 0.5 below each right cell. Both sides are sorted, so their order
        // does not matter.
        Assert.Equal(RightCells().Select(c => c.transform.position.y - 0.5f).OrderBy(y => y), hands.Select(h => h.transform.position.y).OrderBy(y => y));

        // After 5 s the tutorial is still on the HUD rather than timing out. A tap then moves to a
        // fresh grid whose right cells are unused.
        Assert.Contains("== Hud ==", Run("wait 5"));
        Tap(RightCells()[0]);
        Assert.True(Run("wait 1.5").Contains("target:") && RightCells().All(c => !c.used));

        screen = Run("press tutorial-ok", "wait 1.5");
        Assert.True(GameManager.isPlay);
        Assert.False(GameManager.isTutorial);
        Assert.DoesNotContain("tutorial-ok", screen);
        // Once the tutorial is done, the next game goes straight to play. The tutorial can be
        // replayed from settings, and back leaves it into play.
        Lose();
        PlayAndLand();
        Assert.True(GameManager.isPlay);

        Lose();
        Run("press settings", "wait 0.5", "press tutorial", "wait 1.5");
        Assert.True(GameManager.isTutorial);
        Run("back", "wait 1.5");
        Assert.True(GameManager.isPlay);
    }

    [Fact]
    public void PauseStopsTheGridTheCountdownAndTheTimerUntilResume()
    {
        Start();
        Run("press play", "wait 0.45");
        var grid = Object.FindObjectsOfType<Rows>().Single();
        // The back press comes 0.45 s into the drop, while the grid is still above its resting y
        // of 0.
        string screen = Run("back", "wait 0.3");
        Assert.Contains("DialogTitle: Paused", screen);
        float y = grid.transform.position.y;
        Assert.True(y > 0);
        // The conditional only makes the 2 s wait run before y is read again.
        Assert.Equal(y, Run("wait 2") != null ? grid.transform.position.y : 0);

        Run("press dialog-positive", "wait 1.5");
        Assert.Equal(0, grid.transform.position.y);
        Run("wait 1");
        var timer = Object.FindObjectOfType<SimpleTimer>();
        Run("back", "wait 0.3");
        // Fill and elapsed time are sampled while paused and must stay the same over 5 s.
        float fill = Gameplay.hud.progressBar.GetProgressAmount();
        float elapsed = timer.elapsedTime;
        Run("wait 5");
        Assert.True(GameManager.isPlay);
        Assert.Equal(fill, Gameplay.hud.progressBar.GetProgressAmount());
        Assert.Equal(elapsed, timer.elapsedTime);

        Run("back", "wait 0.5");
        Assert.True(Gameplay.hud.progressBar.GetProgressAmount() < fill);
        Tap(RightCells()[0]);
        // The pause command opens the same dialog. The tap's score of 1 is found as the best after
        // the restart, even though the game never ended.
        screen = Run("pause");
        Assert.Contains("DialogTitle: Paused", screen);
        Start();
        Assert.Equal(1, ScoreManager.GetBestScore());
    }

    [Fact]
    public void TheHudShowsTheBestScoreProgressAndTheNewRecord()
    {
        Start();
        ScoreManager.AddScore(20);
        ScoreManager.Flush();
        PlayAndLand();
        Assert.True(GameObject.Find("BestScoreProgress").activeSelf);
        // Starting from a best of 20, 21 right taps pass the record. Each tap is followed by time
        // for the next grid to land.
        for (int i = 1; i <= 21; i++)
        {
            Assert.Contains("HudScore: " + i, Tap(RightCells()[0]));
            Run("wait 1.7");
        }
        Assert.Equal(-45, Gameplay.hud.newRecordRect.anchoredPosition.y);
        Assert.Contains("BestScoreText: 21 Best", Run("show"));
    }

    [Fact]
    public void AfterAGameTheScoresGoToTheGameServicesAndFacebookAndTheFeaturedAdIsAsked()
    {
        Start();
        // The played count starts at 17, so this game is the 18th. Facebook is connected and its
        // screen closed before play.
        ScoreManager.AddTotalPlayed(17);
        Run("press fb-connect", "wait 1.5", "back", "wait 0.5");
        PlayAndLand();
        for (int i = 0; i < 10; i++)
        {
            Tap(RightCells()[0]);
            Run("wait 1.7");
        }
        Lose();
        var playGames = GooglePlayGames.PlayGamesPlatform.Instance;
        // Ten right taps give 10 on the best-score leaderboard, 100 for the 10-point achievement
        // and a Facebook score of 10.
        Assert.Equal(10, playGames.scores["leaderboard_best_score"]);
        Assert.Equal(100, playGames.achievements["achievement_score_10"]);
        Assert.Equal(10, Facebook.Unity.FacebookService.playerScore);
        Assert.Contains("featured ad open", Run("wait 1"));
    }

    [Fact]
    public void GodModeLetsWrongTapsPassAndAUsedCellDoesNotScoreTwice()
    {
        Start();
        PlayAndLand();
        Gameplay.hud.godMode.isOn = true;
        Cell right = RightCells()[0];
        // The second tap on the same cell adds nothing because that cell is used, and the wrong
        // tap is let through.
        Tap(right);
        Tap(right);
        Tap(WrongCell());
        Assert.Equal(1, ScoreManager.GetCurrentScore());
        Assert.True(GameManager.isPlay);

        Gameplay.hud.godMode.isOn = false;
        Run("wait 1.5");
        // Without god mode the wrong tap ends the game, so the right tap after it no longer
        // scores.
        Tap(WrongCell());
        Tap(RightCells()[0]);
        Assert.True(GameManager.isEnd);
        Assert.Equal(1, ScoreManager.GetCurrentScore());
    }

    [Fact]
    public void LettingTheCountdownRunOutEndsTheGame()
    {
        Start();
        PlayAndLand();
        Assert.True(GameManager.isPlay);
        // With no taps, the countdown ends the game within 6 s, and the game counts as played.
        Assert.Contains("== Menu ==", Run("wait 6"));
        Assert.Equal(1, ScoreManager.GetTotalPlayed());
    }

    [Theory]
    [InlineData(0, TileName.Tile3x3, 3)]
    [InlineData(5, TileName.Tile3x4, 2)]
    [InlineData(15, TileName.Tile4x4, 2)]
    [InlineData(30, TileName.Tile4x5, 1)]
    public void TheDifficultyGrowsWithTheScore(int score, TileName tile, int rightCells)
    {
        // The first argument stays 0. Each row pairs a score with the expected grid and number of
        // right cells, for example 15 giving a 4 by 4 grid with 2.
        Difficulties.GetDifficulty(0, score, out TileName tileName, out int rightOptions);
        Assert.Equal(tile, tileName);
        Assert.Equal(rightCells, rightOptions);
    }
}
