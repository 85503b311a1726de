/*
 * Drives the extraction point confirm button plug-in through a scripted host session and checks
 * its log output, its button map and the point states it leaves behind. Each test feeds command
 * lines to the session, which advance frames, spawn points, set haul and state, and press buttons.
 * The tests then read ExtractionPointPatch.ConfirmButtons and the point's fields. Tests that
 * change shared state restore it in a finally block so that later tests still see a loaded prefab,
 * the plug-in's own config and the bundle file in place.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using com.github.valrovia.ExtractionPointConfirmButton;
using com.github.valrovia.ExtractionPointConfirmButton.MonoBehaviours;
using com.github.valrovia.ExtractionPointConfirmButton.Patches;
using Photon.Pun;
using UnityEngine;
using Xunit;
using State = ExtractionPoint.State;

/// <summary>
/// The plug-in loads once a run, as the host loads it; each test drives a new session of the
/// example's host. The tests of one class run one at a time.
/// </summary>
public class PluginTests
{
    /// <summary>
    /// Log prefix as it appears after "[Level:" in captured output, closing bracket and space
    /// included, so expected lines can be built as "[Info:" + Source + message.
    /// </summary>
    private const string Source = "com.github.valrovia.ExtractionPointConfirmButton] ";

    private readonly string _load = HostSession.LoadPlugin();
    private readonly HostSession _session = new HostSession();

    /// <summary>
    /// Runs each line in order and joins the text each line returns, so one assertion can search
    /// the output of a whole script.
    /// </summary>
    private string Run(params string[] lines) => string.Concat(lines.Select(_session.Run));

    private ExtractionPoint Point => _session.Points[0];

    /// <summary>
    /// Only valid once the point has been paired with a button; the tests that expect no button use
    /// ContainsKey instead.
    /// </summary>
    private ConfirmButton Button => ExtractionPointPatch.ConfirmButtons[Point];

    [Fact]
    public void LoadLogsBindsTheConfigAndLoadsThePrefab()
    {
        Assert.Contains($"[Info:{Source}ExtractionPointConfirmButton has awoken!", _load);
        Assert.Contains("ExtendedLogging = False", File.ReadAllText("BepInEx/config/com.github.valrovia.ExtractionPointConfirmButton.cfg"));
        Assert.NotNull(Assets.ConfirmButtonPrefab.GetComponent<ConfirmButton>());
    }

    [Fact]
    public void MissingBundleLogsItsPathAndSpawnsPlaceNoButton()
    {
        // The load is made to fail by moving the bundle aside and clearing the prefab, so
        // Initialize runs again as if nothing were loaded.
        string bundle = Path.Combine(AppContext.BaseDirectory, "extractionpointconfirmbutton_assets");
        PropertyInfo prefab = typeof(Assets).GetProperty(nameof(Assets.ConfirmButtonPrefab));
        object loaded = prefab.GetValue(null);
        File.Move(bundle, bundle + ".moved");

        try
        {
            prefab.SetValue(null, null);
            Assert.Contains($"[Fatal:{Source}Failed to load assets. AssetBundle file could not be found at path \"{bundle}\".", HostSession.Capture(Assets.Initialize));
            Assert.Contains("Failed to spawn confirm button. Prefab is null.", Run("point"));
            Assert.False(ExtractionPointPatch.ConfirmButtons.ContainsKey(Point));
        }
        finally
        {
            // Restores the file and the earlier prefab, so every later spawn in this run still
            // gets a button.
            File.Move(bundle + ".moved", bundle);
            prefab.SetValue(null, loaded);
        }
    }

    [Fact]
    public void ExtendedMessagesShowOnlyWhenTheConfigFileTurnsThemOn()
    {
        Assert.DoesNotContain("ExtractionPointPatch: Reset();", Run("level"));
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "[General]\nExtendedLogging = true\n");
        // Rebinds the settings to a temporary file with ExtendedLogging on; the same level command
        // that logged nothing before now logs Reset.
        ConfigManager.Initialize(new ConfigFile(path, true));

        try
        {
            Assert.Contains($"[Info:{Source}ExtractionPointPatch: Reset();", Run("level"));
        }
        finally
        {
            // Returns to the plug-in's own config, otherwise extended messages would leak into
            // later tests' output.
            ConfigManager.Initialize(Plugin.Instance.Config);
            File.Delete(path);
        }
    }

    [Fact]
    public void PointGetsAHiddenButtonAtItsScaleChild()
    {
        Assert.Contains("point 0: Idle, haul 0/0, successDelay 1.50, button hidden", Run("point"));
        Transform scale = Point.transform.Find("Scale");
        Assert.Equal(scale.position, Button.transform.position);
        Assert.Equal(scale.rotation, Button.transform.rotation);
    }

    [Fact]
    public void NoButtonAtAShopPointOrWithoutAScaleChildOrOnAClient()
    {
        Run("point shop", "state 0 Active", "haul 0 0 1000", "wait 0.1");
        Assert.False(ExtractionPointPatch.ConfirmButtons.ContainsKey(Point));
        // Confirming directly at a shop point must not request any state, so stateSetTo stays
        // None.
        ExtractionPointPatch.ConfirmExtractionPoint(Point);
        Assert.Equal(State.None, Point.stateSetTo);

        // A point with a PhotonView but no "Scale" child; a zero-length frame is enough for the
        // spawn attempt to run and log the fatal message.
        var gameObject = new GameObject("Point without Scale");
        gameObject.AddComponent<PhotonView>();
        ExtractionPoint withoutScale = gameObject.AddComponent<ExtractionPoint>();
        Assert.Contains($"[Fatal:{Source}ExtractionPointPatch: Failed to spawn confirm button object. Target transform is null.", HostSession.Capture(() => Time.RunFrame(0f)));
        Assert.False(ExtractionPointPatch.ConfirmButtons.ContainsKey(withoutScale));

        Run("multiplayer");
        // Once this session is no longer master client, the next point, at index 1, gets no
        // button.
        PhotonNetwork.IsMasterClient = false;
        Run("point");
        Assert.False(ExtractionPointPatch.ConfirmButtons.ContainsKey(_session.Points[1]));
    }

    [Theory]
    [InlineData("Warning", "button shown")]
    [InlineData("Idle", "button hidden")]
    [InlineData("Complete", "button hidden")]
    [InlineData("Failed", "button hidden")]
    [InlineData("Shop", "button hidden")]
    public void ButtonShowsInEveryStateButIdleCompleteFailedAndShop(string state, string button)
    {
        // With haul 0 of 1000 the Active point shows its button; the theory's row then decides
        // whether the new state keeps it shown.
        Assert.Contains("button shown", Run("point", "haul 0 0 1000", "state 0 Active"));
        Run("wait 0.1");
        Assert.Contains(button, Run($"state 0 {state}"));
    }

    [Fact]
    public void MetGoalIsHeldUntilThePressThenCompletes()
    {
        // With the goal met, waiting 3 s, twice the 1.5 s successDelay, still leaves the point
        // Active with its delay untouched. After the press and 1 s it is Complete with
        // successDelay 0.00.
        Run("point", "state 0 Active", "haul 0 1000 1000", "wait 3");
        Assert.Equal(State.Active, Point.currentState);
        Assert.Equal(1.5f, Point.successDelay);
        Assert.Contains("point 0: Complete, haul 1000/1000, successDelay 0.00, button hidden", Run("click 0", "wait 1"));
    }

    [Fact]
    public void PressWithLootShortWarnsAndStoresNoConfirm()
    {
        Run("point", "state 0 Active", "haul 0 800 1000", "wait 0.1");
        // 800 of 1000 is short, so the press only asks for Warning. Reaching 1000 afterwards and
        // waiting 1 s still does not complete, because no confirm was stored.
        Assert.Contains("point 0: Active (setting Warning)", Run("click 0"));
        Run("wait 0.2", "haul 0 1000 1000", "wait 1");
        Assert.Equal(State.Active, Point.currentState);
    }

    [Fact]
    public void ConfirmOlderThanTwoSecondsNoLongerCompletes()
    {
        // The press is 2.5 s old when the point turns Active, past the two-second limit, so a
        // further second of waiting leaves it Active.
        Run("point", "haul 0 1000 1000", "click 0", "wait 2.5", "state 0 Active", "wait 1");
        Assert.Equal(State.Active, Point.currentState);
    }

    [Fact]
    public void PressSquashesTheButtonPlaysItsSoundAndAnimatesBack()
    {
        Run("point", "haul 0 0 1000", "click 0");
        Transform visual = Button.transform.Find("Object").Find("Visual");
        Material material = visual.GetComponent<MeshRenderer>().material;
        Assert.Equal(0.1f, visual.localScale.y);
        Assert.Equal(new[] { Button.transform.position }, Point.soundButton.Plays);

        // Pressed again 0.2 s into the animation: no second sound plays and the squash is not
        // restarted, so scale is between 0.5 and 1. The confirm still counts, because the point
        // completes 0.9 s later.
        Run("wait 0.2", "haul 0 1000 1000", "click 0");
        Assert.InRange(material.GetColor("_EmissionColor").b, 0.1f, 0.9f);
        Assert.InRange(visual.localScale.y, 0.5f, 1f);
        Assert.Single(Point.soundButton.Plays);

        Run("wait 0.4");
        Assert.Equal(Color.white, material.GetColor("_EmissionColor"));
        Assert.Equal(1f, visual.localScale.y);
        Run("state 0 Active", "wait 0.5");
        Assert.Equal(State.Complete, Point.currentState);
    }

    [Fact]
    public void InARoomTheButtonPairsByViewIDAndPressesAndStatesGoThroughRPCs()
    {
        string output = Run("multiplayer", "point");
        // In a room the button finds its point through the point's ViewID and logs that ID.
        Assert.Contains($"[Info:{Source}ConfirmButton: Set extraction point. (ViewID: {Point.photonView.ViewID})", output);
        Assert.Contains("button shown", Run("state 0 Active"));
        Run("haul 0 1000 1000", "wait 1", "click 0", "wait 1");
        Assert.Equal(State.Complete, Point.currentState);
    }

    [Fact]
    public void SyncWithAnUnknownViewOrAViewWithoutAPointLogsAnError()
    {
        Run("multiplayer", "point");
        PhotonView view = Button.GetComponent<PhotonView>();
        // ViewID -1 matches no view. The button's own ViewID matches a view that carries no
        // ExtractionPoint, so each logs its own error.
        Assert.Contains($"[Error:{Source}ConfirmButton: Failed to set extraction point. PhotonView is null.", HostSession.Capture(() => view.RPC("SyncExtractionPointRPC", RpcTarget.All, -1)));
        Assert.Contains($"[Error:{Source}ConfirmButton: Failed to set extraction point. ExtractionPoint is null.", HostSession.Capture(() => view.RPC("SyncExtractionPointRPC", RpcTarget.All, view.ViewID)));
    }

    [Fact]
    public void LevelChangeClearsTheButtonAndConfirmMaps()
    {
        Run("point", "haul 0 1000 1000", "click 0");
        ConfirmButton button = Button;
        Run("level");
        Assert.Empty(ExtractionPointPatch.ConfirmButtons);

        // Re-adding the old pair after the level change shows that the confirm map was cleared
        // too. The point stays Active even though the press is under two seconds old.
        ExtractionPointPatch.AddConfirmButtonPair(Point, button);
        Run("state 0 Active", "wait 1");
        Assert.Equal(State.Active, Point.currentState);
    }
}
