using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from a clean engine and clean saved data, and drives the host's scenes with the
/// host's own commands.
/// </summary>
static class Harness
{
    [ModuleInitializer]
    internal static void UseTemporaryPrefs()
    {
        string path = Path.Combine(Path.GetTempPath(), "td-tests-" + Environment.ProcessId + ".txt");
        Environment.SetEnvironmentVariable("PLAYER_PREFS", path);
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => File.Delete(path);
    }

    /// <summary>
    /// A clean engine, no saved data, repeatable random numbers and the game's statics as at launch.
    /// </summary>
    public static void Fresh()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        typeof(GameData).GetField("TotalStarsSavedValue", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, -1);
        UnityEngine.Random.InitState(1);
        GameController.SelectedLevel = 1;
        MainMenuController.s_ShouldOpenLevelSelect = false;
        Constants.FingerOffset = new Vector3(0, 1, 0);
        GameScene.DragMode = false;
    }

    /// <summary>
    /// Launches the host (the menu) after the given saved data.
    /// </summary>
    public static void Menu(params (DataKey key, int value)[] saved)
    {
        Fresh();
        foreach (var (key, value) in saved)
        {
            GameData.SetData(key, value);
        }
        Host.Start();
    }

    /// <summary>
    /// Launches the host and loads the game scene on the level.
    /// </summary>
    public static void Game(int level, bool drag = false)
    {
        Menu();
        Run(drag ? "buildmode drag" : "buildmode click", "scene Game " + level);
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Execute(command);
        }
    }

    /// <summary>
    /// The text of the active label with the object name, or null when none is shown.
    /// </summary>
    public static string Text(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.gameObject.name == name)?.text;
    }

    public static T Find<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public static object Get(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }
}
