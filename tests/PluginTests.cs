/*
 * Drives the plug-in as the game would: Frames sets the swimming flag and calls the private
 * Player.Update by reflection, once per 1/60 s frame, and each test then checks the hands. The
 * static constructor writes the config and loads the plug-in once. The instance constructor resets
 * the shared static state, so no test leaks into the next.
 */
using System;
using System.IO;
using System.Reflection;
using HarmonyLib;
using KeepWeaponsAfterSwim;
using UnityEngine;
using Xunit;

// The plug-in's state and patches are static: it is loaded once, as the mod loader does, with RestoreDelay
// 0.26 s: 15 frames on land are short of it, the 16th passes it.
public class PluginTests
{
    private const string ConfigPath = "BepInEx/config/brileza.valheim.keepweaponsafterswim.cfg";
    private static readonly StringWriter LoadLog = new();
    private static readonly MethodInfo PlayerUpdate = AccessTools.Method(typeof(Player), "Update");
    private readonly Player player = new() { m_rightItem = "Sword", m_leftItem = "Shield" };

    static PluginTests()
    {
        Directory.CreateDirectory("BepInEx/config");
        // Only RestoreDelay is written, so Bind reads 0.26 for it, while the missing Mode key is
        // appended with its default.
        File.WriteAllText(ConfigPath, "[General]\nRestoreDelay = 0.26\n");
        var console = Console.Out;
        // The stub logger writes to Console, so Awake's load message is captured here and the
        // previous output is then put back.
        Console.SetOut(LoadLog);
        AccessTools.Method(typeof(Plugin), "Awake").Invoke(new Plugin(), null);
        Console.SetOut(console);
        Time.deltaTime = 1f / 60;
    }

    public PluginTests()
    {
        Player.m_localPlayer = player;
        Plugin.Mode.Value = SwimMode.AutoRestore;
        SwimState.Reset();
    }

    private void Frames(bool swimming, int count)
    {
        player.m_swimming = swimming;
        for (var i = 0; i < count; i++)
            PlayerUpdate.Invoke(player, null);
    }

    [Fact]
    public void Load_ReadsDelayWritesMissingModeAndLogs()
    {
        Assert.Contains("KeepWeaponsAfterSwim 1.0.1 loaded", LoadLog.ToString());
        Assert.Equal(0.26f, Plugin.RestoreDelay.Value);
        Assert.Contains("Off = vanilla behaviour.\nMode = AutoRestore\n", File.ReadAllText(ConfigPath));
    }

    [Fact]
    public void AutoRestore_ReturnsBothHandsOnceDelayHasPassed()
    {
        Frames(true, 60);
        Frames(false, 15);
        Assert.Null(player.GetRightItem());
        Frames(false, 1);
        Assert.Equal(("Sword", "Shield"), (player.GetRightItem(), player.GetLeftItem()));
    }

    [Fact]
    public void AutoRestore_BackInWaterRestartsDelay()
    {
        Frames(true, 60);
        // The one water frame restarts the delay. The earlier 10 land frames then no longer count,
        // so 15 more (0.25 s) still fall short.
        Frames(false, 10);
        Frames(true, 1);
        Frames(false, 15);
        Assert.Null(player.GetRightItem());
        Frames(false, 1);
        Assert.Equal("Sword", player.GetRightItem());
    }

    [Fact]
    public void KeepInHand_NeverHolsters()
    {
        Plugin.Mode.Value = SwimMode.KeepInHand;
        Frames(true, 60);
        Assert.Equal("Sword", player.GetRightItem());
    }

    [Fact]
    public void Off_HolstersAndKeepsHolstered()
    {
        Plugin.Mode.Value = SwimMode.Off;
        Frames(true, 60);
        Frames(false, 60);
        Assert.Null(player.GetRightItem());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void DeathOrModeChange_ForgetsRestoreAndNextSwimStartsAfresh(bool dies)
    {
        Frames(true, 60);
        player.m_dead = dies;
        Plugin.Mode.Value = dies ? SwimMode.AutoRestore : SwimMode.KeepInHand;
        Frames(false, 1);
        player.m_dead = false;
        Plugin.Mode.Value = SwimMode.AutoRestore;
        // These 60 land frames (1 s, well past 0.26 s) leave the hands empty, which shows that
        // death or the mode change dropped the pending restore.
        Frames(false, 60);
        Assert.Null(player.GetRightItem());
        player.ShowHandItems(false, false); // drawn again by hand
        // Rerunning the basic test shows that a fresh swim after this restores as usual.
        AutoRestore_ReturnsBothHandsOnceDelayHasPassed();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void OtherPlayerOrEmptyHands_LeftToTheGame(bool emptyHands)
    {
        // With no local player, or with nothing in the hands, the swim frames still hide this
        // player's hands, but HiddenBySwim stays false and nothing is brought back.
        if (emptyHands)
            player.m_rightItem = player.m_leftItem = null;
        else
            Player.m_localPlayer = new Player();
        Frames(true, 60);
        Assert.False(SwimState.HiddenBySwim);
        Frames(false, 60);
        Assert.Null(player.GetRightItem());
    }
}
