// Helpers for the tests: a fresh session in a temporary persistent folder, driven by the host's
// own commands with game time only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
    public readonly string Data;
    public readonly StringWriter Output = new StringWriter();
    public Session Session;

    // The game's static fields as a new process has them, so that each session starts afresh.
    private static readonly Dictionary<FieldInfo, object> statics = typeof(SaveManager).Assembly.GetTypes()
        .Where(t => !t.IsGenericTypeDefinition)
        .SelectMany(t => { RuntimeHelpers.RunClassConstructor(t.TypeHandle); return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic); })
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .ToDictionary(f => f, f => f.GetValue(null));

    private readonly bool controller;

    public Play(string data = null, bool controller = false)
    {
        this.controller = controller;
        Data = data ?? Path.Combine(Path.GetTempPath(), "radio-test-" + Guid.NewGuid().ToString("N"));
        NewStart();
        Session = new Session(Data, Output, controller);
    }

    // Empty collections come back new, as their initializers made them.
    private static void NewStart()
    {
        foreach (KeyValuePair<FieldInfo, object> s in statics)
        {
            s.Key.SetValue(null, s.Value is ICollection c && c.Count == 0 && !(c is Array) ? Activator.CreateInstance(c.GetType()) : s.Value);
        }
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
        NewStart();
        Session = new Session(Data, Output, controller);
    }

    /// <summary>Opens the main menu through the satlink loader, as the game does after the briefing.</summary>
    public CommonViewManager EnterMain()
    {
        SceneManager.LoadScene("SceneLoadingSatlink");
        Run("wait 10");
        Assert.Equal("SceneMain", Player.SceneName);
        return Find<CommonViewManager>("CommonView");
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
