// Helpers for the tests: a fresh session in a temporary persistent folder, driven by the host's
// own commands with game time only.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
    public readonly string Data;
    public readonly StringWriter Output = new StringWriter();
    public Session Session;

    public Play(string data = null)
    {
        Data = data ?? Path.Combine(Path.GetTempPath(), "radio-test-" + Guid.NewGuid().ToString("N"));
        Session = new Session(Data, Output);
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        int start = Output.GetStringBuilder().Length;
        foreach (string c in commands)
        {
            Session.Command(c);
        }
        return Output.ToString().Substring(start);
    }

    /// <summary>Quits and starts again on the same persistent folder.</summary>
    public void Restart()
    {
        Session.End();
        Session = new Session(Data, Output);
    }

    public static T Find<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    public void Dispose()
    {
        Session.End();
        Assert.Empty(Player.Errors);
    }
}
