using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("CollectionsByName", "Tests")]

/// <summary>
/// Runs the collections by name, so the world, which a process may enter only once, comes last.
/// </summary>
public class CollectionsByName : ITestCollectionOrderer
{
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections) =>
        collections.OrderBy(collection => collection.DisplayName, StringComparer.Ordinal);
}

/// <summary>
/// The game as a player runs it: the server stand-in on this machine, the host's scenes and its
/// typed commands. Scene loads are recorded; GameWorld is only built where a test allows it.
/// </summary>
internal static class Game
{
    internal static readonly List<string> LoadedScenes = new List<string>();
    internal static bool BuildWorld;

    static Game()
    {
        CameraScript.IP = Server.Program.Address.ToString();
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "client-tests-" + Guid.NewGuid() + ".json");
        Commands.Out = TextWriter.Null;
        Server.Program.Start();
        Runner.Setup();
        SceneManager.SceneBuilder = name =>
        {
            LoadedScenes.Add(name);
            if (name != "GameWorld" || BuildWorld)
                Scenes.Build(name);
        };
    }

    internal static void Title()
    {
        LoadedScenes.Clear();
        Runner.Load("Title");
        Runner.RunFor(0.3f);
    }

    internal static void Do(params string[] commands)
    {
        foreach (string command in commands)
            Commands.Run(command);
    }

    internal static GameObject Find(string name) => Commands.Find(name);

    internal static string Text(string name) => Find(name).GetComponent<Text>().text;

    internal static bool Until(Func<bool> condition, float seconds = 5) => Runner.RunUntil(condition, seconds);

    internal static string NewName() => "u" + Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary>
    /// Registers a new account with the title screen's Register form and waits for the login form.
    /// </summary>
    internal static string Register(string password = "secret")
    {
        string name = NewName();
        Do("click RegisterButton", "wait 1.2", "type RegisterUsername " + name, "type RegisterPassword " + password, "click RegisterSubmit");
        Assert.True(Until(() => Find("LoginPanel") != null && Find("LoginUsername").GetComponent<InputField>().text == name));
        return name;
    }

    /// <summary>
    /// A new account, logged in on the character list.
    /// </summary>
    internal static string LogIn(bool remember = true)
    {
        string name = Register();
        Do("wait 1.2", "toggle RememberToggle " + (remember ? "on" : "off"), "click LoginButton");
        Assert.True(Until(() => Find("CreateCharacterButton0") != null));
        Do("wait 1.2");
        return name;
    }
}
