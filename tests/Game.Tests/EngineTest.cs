using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Each test starts from a fresh engine with the example's scenes registered, and reads
/// what the analytics stand-in prints.</summary>
public abstract class EngineTest
{
    protected readonly StringWriter Output = new StringWriter();

    protected EngineTest()
    {
        Engine.Reset();
        // A fresh launch also clears the play time mark that CeLevelManager keeps across scenes.
        typeof(CeLevelManager).GetField("lastPauseTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
        Scenes.Register();
        Console.SetOut(Output);
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Frame();
        Engine.Frame();
    }

    protected static GameObject Find(string path) => Program.Find(path);

    protected static T Find<T>(string path) => Find(path).GetComponent<T>();

    protected static void Click(string path)
    {
        Find<UnityEngine.UI.Button>(path).onClick.Invoke();
        Engine.Frame();
    }
}
