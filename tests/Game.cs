using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Oblius.Assets.AllInOneAdnetworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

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

    /// <summary>
    /// A new start with the given level opened, then Play.
    /// </summary>
    public static void PlayLevel(int level)
    {
        Start();
        DataManager.instance.Save(level, "levelOpened");
        Restart();
        Run("press Play");
    }

    /// <summary>
    /// Puts the active balls at the given points, standing still.
    /// </summary>
    public static Ball[] PlaceBalls(params float[] xy)
    {
        var balls = Object.FindObjectsOfType<Ball>();
        for (int i = 0; i < balls.Length; i++) {
            balls[i].transform.position = new Vector3(xy[2 * i], xy[2 * i + 1]);
            balls[i].GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }
        return balls;
    }

    public static Slicer WaitingSlicer()
    {
        return Object.FindObjectsOfType<Slicer>().Single();
    }

    /// <summary>
    /// Drags the waiting slicer, with the given directions, to x y and lets it go.
    /// </summary>
    public static void Slice(float x, float y, float x1, float y1, float x2, float y2)
    {
        WaitingSlicer().directions = new[] { new Vector2(x1, y1), new Vector2(x2, y2) };
        Run("down 0 -5.5", "move " + x + " " + y, "up " + x + " " + y);
    }

    /// <summary>
    /// The stars still on the field.
    /// </summary>
    public static GameObject[] Stars()
    {
        return Object.FindObjectsOfType<CircleCollider2D>().Where(c => c.CompareTag("Star")).Select(c => c.gameObject).ToArray();
    }

    public static float FieldArea()
    {
        return Singleton<GameFieldHelper>.instance.CalcArea(Object.FindObjectOfType<Draw2D>().vertices);
    }

    public static string Text(string name)
    {
        return Object.FindObjectsOfType<Text>().Single(t => t.gameObject.name == name).text;
    }

    public static bool IsShown(string name)
    {
        return Object.FindObjectsOfType<Transform>().Any(t => t.gameObject.name == name);
    }

    public static void Run(params string[] commands)
    {
        foreach (var command in commands) {
            Assert.True(Program.Run(command), command);
        }
    }
}
