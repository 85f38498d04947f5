using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game in this process as the player does; a restart forgets every object and static
/// and keeps the data folder, as a new process would.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    readonly StringWriter output = new StringWriter();
    readonly TextWriter stdout = Console.Out;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
        Console.SetOut(output);
    }

    /// <summary>The game's statics as a new process has them.</summary>
    static readonly Dictionary<FieldInfo, object> pristine = typeof(App).Assembly.GetTypes()
        .Where(t => !t.ContainsGenericParameters)
        .Select(t => { RuntimeHelpers.RunClassConstructor(t.TypeHandle); return t; })
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .ToDictionary(f => f, f => f.GetValue(null));

    protected void Start(bool tutorialPlayed = true)
    {
        Engine.Reset();
        foreach (var pair in pristine)
            pair.Key.SetValue(null, pair.Value is UnityEngine.Object ? null
                : pair.Value == null || pair.Value is string || pair.Value is Delegate || pair.Key.FieldType.IsValueType ? pair.Value
                : Activator.CreateInstance(pair.Value.GetType(), true));
        if (tutorialPlayed) PlayerPrefs.SetInt("tutorial_played", 1);
        UnityEngine.Random.InitState(7);
        Player.Start();
    }

    /// <summary>Runs the commands; gives what they printed and the screen after them.</summary>
    protected string Run(params string[] commands)
    {
        int mark = output.GetStringBuilder().Length;
        foreach (string command in commands) Player.Execute(command);
        return output.ToString().Substring(mark) + Player.Screen();
    }

    protected static Cell[] GridCells()
    {
        return UnityEngine.Object.FindObjectsOfType<Rows>().Single().rows.SelectMany(r => r.cells).ToArray();
    }

    protected static Cell[] RightCells()
    {
        return GridCells().Where(c => c.Equals(FixedRow.currentSelectedCell)).ToArray();
    }

    protected static Cell WrongCell()
    {
        return GridCells().First(c => !c.Equals(FixedRow.currentSelectedCell));
    }

    protected string Tap(Cell cell)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(cell.transform.position);
        return Run("tap " + (int)p.x + " " + (int)p.y);
    }

    /// <summary>From the menu: play, and wait for the grid to land.</summary>
    protected string PlayAndLand(string button = "play")
    {
        return Run("press " + button, "wait 1.5");
    }

    /// <summary>Ends the game with a wrong tap and waits for the menu.</summary>
    protected string Lose()
    {
        Tap(WrongCell());
        return Run("wait 3");
    }

    public virtual void Dispose()
    {
        Console.SetOut(stdout);
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
        Assert.Empty(Engine.exceptions);
    }
}
