using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the scene the start builds, with the player's typed commands, on its own
/// GAME_DATA_DIR; Restart quits (and so saves) and starts again on the same folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "village-test-" + Guid.NewGuid().ToString("N"));
    protected Commands Game;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Start();
    }

    protected void Start()
    {
        Engine.Reset();
        Commands.Capture(() =>
        {
            SceneBuilder.Build();
            Engine.Frame(Commands.FrameTime);
        });
        Game = new Commands();
    }

    protected void Restart()
    {
        Run("quit");
        Start();
    }

    /// <summary>Runs the lines as typed and returns all that they printed.</summary>
    protected string Run(params string[] lines)
    {
        var output = "";
        foreach (var line in lines) output += Game.Run(line);
        Assert.Empty(Engine.Errors);
        return output;
    }

    /// <summary>Closes the daily bonus and builds a barracks where its ghost first stands.</summary>
    protected string BuildBarracks()
    {
        return Run("tap Canvas/DailyBonusPanel/CloseButton", "tap Canvas/BottomPanel/BuildButton",
            "tap Canvas/BuildPanel/ScrollView/Content/BarracksButton", "tap BarracksBuild(Clone)/BuildButton", "wait 3");
    }

    /// <summary>The saved profile, changed as a player's time away would change it.</summary>
    protected void EditProfile(Action<BaseProfile> edit)
    {
        var path = Path.Combine(DataDir, "Profile.xml");
        var serializer = new XmlSerializer(typeof(BaseProfile));
        BaseProfile profile;
        using (var stream = File.OpenRead(path)) profile = (BaseProfile)serializer.Deserialize(stream);
        edit(profile);
        using (var stream = File.Create(path)) serializer.Serialize(stream, profile);
    }

    /// <summary>Quits, moves the saved clock back by the time away, and starts again.</summary>
    protected void ReturnAfter(TimeSpan away)
    {
        Run("quit");
        EditProfile(p =>
        {
            p.lastExitTime -= away.Ticks;
            p.lastBonusEnterTime -= away.Ticks;
        });
        Start();
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
    }
}
