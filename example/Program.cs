/*
 * Drives the game from text: Main builds the Menu scene through Scenes.Start and then reads
 * commands until input ends. After each accepted command it prints a snapshot. Run turns a command
 * into input state (pointer position and held flag, the Escape key, the ad outcome) or into a
 * button click through Scenes.Press, then calls Host.Frame once. Print reads the live singletons
 * and scene objects, so it relies on Scenes having built the current scene and filled its button
 * and panel registries.
 */
using System;
using System.Globalization;
using System.Linq;
using Oblius.Assets.AllInOneAdnetworks;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

/// <summary>
/// Plays the game from commands on standard input, one a line, and prints what a player would see
/// after each.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Start();
        Host.Frame();
        Print();
        string line;
        // The loop ends when ReadLine returns null at end of input. A rejected command prints only
        // the error, so a snapshot follows only a command that Run accepts.
        while ((line = Console.ReadLine()) != null) {
            if (Run(line)) {
                Print();
            } else {
                Console.WriteLine("wrong command: " + line);
            }
        }
    }

    /// <summary>
    /// down X Y, move X Y, up X Y (the pointer at world point X Y), wait S, press NAME, back,
    /// ad none|full|skip. False for a wrong command.
    /// </summary>
    public static bool Run(string line)
    {
        // Only the command word is split off, so press gets the rest whole and can take button
        // names with spaces, such as Ball 1_gold. An empty line gives an empty word, which falls
        // to default.
        var words = line.Trim().Split(' ', 2);
        // Empty entries are dropped, so several spaces between the numbers still give two
        // arguments.
        var args = words.Length > 1 ? words[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
        float x, y;
        switch (words[0]) {
            case "down":
            case "move":
            case "up":
                // Numbers parse with the invariant culture, so the decimal point is always a dot.
                if (args.Length != 2 || !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) return false;
                Input.mousePosition = new Vector3(x, y);
                // move keeps the held state as it is, down sets it and up clears it. So down 1 2
                // followed by move 3 4 drags with the button held.
                Input.mouseHeld = words[0] == "move" ? Input.mouseHeld : words[0] == "down";
                break;
            case "wait":
                if (args.Length != 1 || !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)) return false;
                // Counting from 1 leaves one frame for the call after the switch. With
                // Time.deltaTime 0.02, wait 1 runs this loop 49 times and Host.Frame once more
                // below, 50 calls in all.
                for (int i = 1; i < x / Time.deltaTime; i++) Host.Frame();
                break;
            case "press":
                if (words.Length < 2 || !Scenes.Press(words[1].Trim())) return false;
                break;
            case "back":
                // ShopPanel reacts to Escape through Input.GetKeyDown.
                Input.keyPressed = KeyCode.Escape;
                break;
            case "ad":
                if (args.Length != 1 || !new[] { "none", "full", "skip" }.Contains(args[0])) return false;
                // none leaves no video loaded. skip loads one that reports an unfinished watch to
                // the ShowRewardedVideo callback, and full loads one that reports a full watch.
                AdNetworksManager.instance.videoLoaded = args[0] != "none";
                AdNetworksManager.instance.videoWatchedInFull = args[0] == "full";
                // Returns before Host.Frame, so only the next ad request changes and no time
                // passes.
                return true;
            default:
                return false;
        }
        Host.Frame();
        return true;
    }

    static void Print()
    {
        var game = GameplayController.instance;
        // The level is shown counting from 1.
        Console.WriteLine("== scene " + Scenes.current + ", level " + (game.levelCurrent + 1) + ", state " + game.state);
        Console.WriteLine("texts: " + string.Join(", ", Object.FindObjectsOfType<Text>().Select(t => t.gameObject.name + " " + t.text)));
        Console.WriteLine("panels: " + string.Join(", ", Scenes.panels.Where(p => p.activeSelf).Select(p => p.name)));
        // Uses the same isShown check as Scenes.Press, so every listed button can be pressed.
        Console.WriteLine("buttons: " + string.Join(", ", Scenes.buttons.Where(b => b.Value.isShown()).Select(b => b.Key)));
        // Menu has no field or slicers, so only the shop and ad state print there. Any other scene
        // is expected to hold a Draw2D field.
        if (Scenes.current == "Menu") {
            var shop = Singleton<ShopController>.instance;
            Console.WriteLine("skins: ball " + shop.GetCurrentItemId(ItemType.BALL) + ", slicer " + shop.GetCurrentItemId(ItemType.SLICER)
                + "; ads " + (AdNetworksManager.instance.adsDisabled ? "removed" : "on"));
        } else {
            var field = Object.FindObjectOfType<Draw2D>();
            // The area comes from GameFieldHelper.CalcArea on the outline and is printed to two
            // decimals.
            Console.WriteLine("field: " + string.Join(" ", field.vertices.Select(v => ((Vector2)v).ToString())) + ", area "
                + Singleton<GameFieldHelper>.instance.CalcArea(field.vertices).ToString("0.00") + ", colour " + field.GetComponent<MeshRenderer>().material.GetColor("_Color"));
            Console.WriteLine("balls: " + string.Join(" ", Object.FindObjectsOfType<Ball>().Select(b => b.gameObject.name + (Vector2)b.transform.position)));
            Console.WriteLine("stars: " + string.Join(" ", Object.FindObjectsOfType<CircleCollider2D>().Where(c => c.CompareTag("Star")).Select(c => (Vector2)c.transform.position)));
            foreach (var s in Object.FindObjectsOfType<Slicer>()) {
                Console.WriteLine("slicer: " + s.gameObject.name + " at " + (Vector2)s.transform.position + ", directions " + string.Join(" ", s.directions)
                    + (s.isRotateAllowed ? ", may rotate" : ", fixed"));
            }
        }
    }
}
