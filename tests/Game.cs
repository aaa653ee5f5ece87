using System;
using System.IO;
using System.Reflection;
using Oblius.Assets.AllInOneAdnetworks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as example/ does, and feeds it the host's commands.
/// </summary>
public static class Game
{
    public static string dataFolder;

    /// <summary>
    /// A start with a new data folder.
    /// </summary>
    public static void Start()
    {
        dataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
        Restart();
    }

    /// <summary>
    /// The program started again on the same data folder: what lives in memory is made anew.
    /// </summary>
    public static void Restart()
    {
        Application.persistentDataPath = dataFolder;
        typeof(Singleton<GameplayController>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(Singleton<ShopController>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        DataManager.instance.Dispose();
        AdNetworksManager.instance = new AdNetworksManager();
        Scenes.Start();
        Host.Frame();
    }

    public static void Run(params string[] commands)
    {
        foreach (var command in commands) {
            Assert.True(Program.Run(command), command);
        }
    }
}
