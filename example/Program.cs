// Does the host's part: loads the plug-in as the mod loader does, then runs the local player's frames at 60 per
// second as the game does, holding the items named on the command line (right hand, then left hand).
using System;
using HarmonyLib;
using KeepWeaponsAfterSwim;
using UnityEngine;

AccessTools.Method(typeof(Plugin), "Awake").Invoke(new Plugin(), null);
var player = Player.m_localPlayer = new Player { m_rightItem = args.Length > 0 ? args[0] : null, m_leftItem = args.Length > 1 ? args[1] : null };
Time.deltaTime = 1f / 60;
var update = AccessTools.Method(typeof(Player), "Update");

void Run(string stretch, bool swimming, float seconds)
{
    player.m_swimming = swimming;
    for (var i = 0; i < seconds * 60; i++)
        update.Invoke(player, null);
    Console.WriteLine($"{stretch}: right hand {player.GetRightItem() ?? "empty"}, left hand {player.GetLeftItem() ?? "empty"}");
}

Run("On land", false, 0.25f);
Run("After 2 s swimming", true, 2);
Run("After 0.25 s on land", false, 0.25f);
Run("After another 0.5 s on land", false, 0.5f);
