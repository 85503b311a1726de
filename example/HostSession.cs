/*
 * Runs the plug-in inside a console host. LoadPlugin loads the plug-in assembly and attaches its
 * [BepInPlugin] class to a new GameObject. Run parses one command, applies it to the game's
 * objects, then appends one status line per point. Both capture everything written to standard
 * output during the call by swapping Console.Out, so the plug-in's log lines come back as text.
 * Points are addressed by their index in Points, and their confirm buttons are looked up in
 * ExtractionPointPatch.ConfirmButtons.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using com.github.valrovia.ExtractionPointConfirmButton.MonoBehaviours;
using com.github.valrovia.ExtractionPointConfirmButton.Patches;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Plays the host: BepInEx's part loads the plug-in; the game's part runs one command a line and
/// returns the log lines it caused, then each point's state, haul, successDelay and button.
/// </summary>
public class HostSession
{
    /// <summary>
    /// Cached, so a second LoadPlugin call neither loads nor adds the plug-in again and just
    /// returns the first load's text.
    /// </summary>
    private static string _pluginLoadOutput;

    private readonly RunManager _runManager = new RunManager();

    public HostSession()
    {
        // PhotonNetwork's flags are static, so they are reset here; otherwise a multiplayer
        // command from an earlier session would carry over.
        PhotonNetwork.InRoom = false;
        PhotonNetwork.IsMasterClient = false;
    }

    public List<ExtractionPoint> Points { get; } = new List<ExtractionPoint>();

    /// <summary>
    /// As BepInEx's chainloader does, once a process: adds the plug-in assembly's [BepInPlugin]
    /// class to a new GameObject, so that its Awake runs. Returns what the load logged.
    /// </summary>
    public static string LoadPlugin() => _pluginLoadOutput ??= Capture(() =>
    {
        Type pluginType = Assembly.Load("ExtractionPointConfirmButton").GetTypes().Single(type => type.IsDefined(typeof(BepInPlugin)));
        new GameObject(pluginType.Name).AddComponent(pluginType);
    });

    public static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);

        try
        {
            action();
        }
        finally
        {
            // Restored in finally so that an exception from action still leaves Console writing
            // where it did before.
            Console.SetOut(console);
        }

        return output.ToString();
    }

    public string Run(string line) => Capture(() =>
    {
        // Only bad-input errors become a message line. For example, "haul 0 x 5" fails in
        // int.Parse (FormatException), "click 3" with one point fails in the list indexer
        // (ArgumentOutOfRangeException, an ArgumentException), and a missing word fails with
        // IndexOutOfRangeException. Other exceptions escape Run.
        try
        {
            Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
        catch (Exception exception) when (exception is FormatException || exception is IndexOutOfRangeException || exception is ArgumentException || exception is KeyNotFoundException)
        {
            Console.WriteLine($"Can't run \"{line}\": {exception.Message}");
        }

        foreach (ExtractionPoint point in Points)
        {
            // A pending state is shown separately because StateSet only records it, and
            // currentState changes at the end of the point's next Update.
            string pending = point.stateSetTo == ExtractionPoint.State.None ? "" : $" (setting {point.stateSetTo})";
            // A button counts as shown when its child named "Object" is active.
            string button = !ExtractionPointPatch.ConfirmButtons.TryGetValue(point, out ConfirmButton confirmButton) ? "no button"
                : confirmButton.transform.Find("Object").gameObject.activeSelf ? "button shown" : "button hidden";
            // successDelay is printed with two decimals in the invariant culture, e.g. 1.5 becomes
            // "1.50".
            Console.WriteLine($"point {Points.IndexOf(point)}: {point.currentState}{pending}, haul {point.haulCurrent}/{point.haulGoal}, successDelay {point.successDelay.ToString("0.00", CultureInfo.InvariantCulture)}, {button}");
        }
    });

    private void Execute(string[] words)
    {
        // An empty line splits to no words, so FirstOrDefault gives null and falls to default,
        // which reports the command list.
        switch (words.FirstOrDefault())
        {
            case "multiplayer":
                PhotonNetwork.InRoom = true;
                PhotonNetwork.IsMasterClient = true;
                break;
            case "level":
                _runManager.UpdateLevel();
                break;
            case "point":
                // Only "point shop" makes a shop point; any other second word, or none, makes a
                // normal one.
                AddPoint(words.Skip(1).FirstOrDefault() == "shop");
                break;
            case "state":
                // The state name is matched without case, e.g. "state 0 active" gives Active.
                // StateSet may still ignore it on a client or while another state is pending.
                Point(words[1]).StateSet(Enum.Parse<ExtractionPoint.State>(words[2], ignoreCase: true));
                break;
            case "haul":
                Point(words[1]).haulCurrent = int.Parse(words[2], CultureInfo.InvariantCulture);
                Point(words[1]).haulGoal = int.Parse(words[3], CultureInfo.InvariantCulture);
                break;
            case "click":
                // A point without a confirm button throws KeyNotFoundException, which Run reports.
                ExtractionPointPatch.ConfirmButtons[Point(words[1])].OnClick();
                break;
            case "wait":
                // Seconds become 0.1 s frames, rounded. "wait 1.5" runs 15 frames, while "wait
                // 0.04" and negative values run none.
                for (int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 10f); frames > 0; frames--)
                {
                    Time.RunFrame(0.1f);
                }
                break;
            default:
                throw new FormatException("Unknown command. Commands: multiplayer, level, point [shop], state N STATE, haul N CURRENT GOAL, click N, wait SECONDS.");
        }
    }

    /// <summary>
    /// An index past the end of Points throws ArgumentOutOfRangeException, which Run reports.
    /// </summary>
    private ExtractionPoint Point(string number) => Points[int.Parse(number, CultureInfo.InvariantCulture)];

    /// <summary>
    /// A point with a PhotonView and a "Scale" child, placed as a level would; the two frames run
    /// its Start, then its button's.
    /// </summary>
    private void AddPoint(bool isShop)
    {
        var gameObject = new GameObject($"Extraction Point {Points.Count}");
        // Points are spaced 10 units apart along x, in the order they were added.
        gameObject.transform.position = new Vector3(10f * Points.Count, 0f, 0f);
        var scale = new GameObject("Scale");
        scale.transform.parent = gameObject.transform;
        scale.transform.localPosition = new Vector3(0f, 1f, 2f);
        // A quarter turn about the y axis.
        scale.transform.rotation = new Quaternion(0f, 0.7071f, 0f, 0.7071f);
        gameObject.AddComponent<PhotonView>();
        ExtractionPoint point = gameObject.AddComponent<ExtractionPoint>();
        // Set before the frames run, so the point's Start and Update already see whether it is a
        // shop.
        point.isShop = isShop;
        Points.Add(point);
        Time.RunFrame(0f);
        Time.RunFrame(0f);
    }
}
