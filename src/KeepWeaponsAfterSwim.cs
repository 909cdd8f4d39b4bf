/*
 * Changes what happens to the local player's held items when the game hides them during swimming,
 * with the behaviour chosen by a config setting. Awake binds the settings and applies every
 * Harmony patch in the assembly. A prefix on Humanoid.HideHandItems either cancels the hide
 * (KeepInHand) or lets it run and arms the shared SwimState (AutoRestore). A postfix on
 * Player.Update then counts time out of water and re-shows the items through reflection once
 * RestoreDelay is reached.
 */
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace KeepWeaponsAfterSwim
{
    // Client-side QoL mod, nothing to sync with the server.
    [BepInPlugin(ModGuid, ModName, ModVersion)]
    public class Plugin : BaseUnityPlugin
    {
        public const string ModGuid = "brileza.valheim.keepweaponsafterswim";
        public const string ModName = "KeepWeaponsAfterSwim";
        public const string ModVersion = "1.0.1";

        internal static ManualLogSource Log;
        /// <summary>
        /// Both patches read Value on every call, so a change made at runtime takes effect without
        /// reloading.
        /// </summary>
        internal static ConfigEntry<SwimMode> Mode;
        internal static ConfigEntry<float> RestoreDelay;

        private void Awake()
        {
            Log = Logger;
            Mode = Config.Bind("General", "Mode", SwimMode.AutoRestore, "AutoRestore = weapons are hidden while swimming (vanilla) and taken back out when you leave the water. KeepInHand = weapons are never hidden while swimming. Off = vanilla behaviour.");
            RestoreDelay = Config.Bind("General", "RestoreDelay", 0.5f, "AutoRestore: seconds out of the water before the weapons are taken back out (avoids flicker when bobbing at the shoreline).");
            new Harmony(ModGuid).PatchAll(typeof(Plugin).Assembly);
            Log.LogInfo($"{ModName} {ModVersion} loaded");
        }
    }

    internal static class HumanoidAccess
    {
        /// <summary>
        /// Resolved by name once; if a lookup finds nothing the field stays null, the ?. calls skip
        /// it, and HasHandItems then returns false.
        /// </summary>
        private static readonly MethodInfo GetRightItemMethod = AccessTools.Method(typeof(Humanoid), "GetRightItem");
        private static readonly MethodInfo GetLeftItemMethod = AccessTools.Method(typeof(Humanoid), "GetLeftItem");
        private static readonly MethodInfo ShowHandItemsMethod = AccessTools.Method(typeof(Humanoid), "ShowHandItems", new[] { typeof(bool), typeof(bool) });

        public static bool HasHandItems(Humanoid h)
        {
            return GetRightItemMethod?.Invoke(h, null) != null || GetLeftItemMethod?.Invoke(h, null) != null;
        }

        public static void ShowHandItems(Humanoid h)
        {
            ShowHandItemsMethod?.Invoke(h, new object[] { false, true });
        }
    }

    internal static class SwimState
    {
        /// <summary>
        /// One static state shared by the prefix and the Update postfix, so it only tracks the
        /// local player, which both patches check for.
        /// </summary>
        public static bool HiddenBySwim = false;
        public static float OutOfWaterTime = 0f;

        public static void Reset()
        {
            HiddenBySwim = false;
            OutOfWaterTime = 0f;
        }
    }

    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.HideHandItems))]
    internal static class HideHandItemsPatch
    {
        private static bool Prefix(Humanoid __instance)
        {
            if (Plugin.Mode.Value == SwimMode.Off)
                return true;
            // Remote players and hides that happen outside water pass straight through to the
            // original method.
            if (!(__instance is Player player) || player != Player.m_localPlayer || !player.IsSwimming())
                return true;

            if (Plugin.Mode.Value == SwimMode.KeepInHand)
                return false; // vanilla would holster here; skip it entirely for the whole swim

            // AutoRestore: allow the hide to happen, then arm the return-trip timer
            if (HumanoidAccess.HasHandItems(player))
            {
                // The flag check limits the debug line to the first hide until the state is reset.
                if (!SwimState.HiddenBySwim)
                    Plugin.Log.LogDebug("Hands hidden by swimming, will restore after leaving the water");
                SwimState.HiddenBySwim = true;
                // Each new hide restarts the dry-land countdown.
                SwimState.OutOfWaterTime = 0f;
            }
            return true;
        }
    }

    [HarmonyPatch(typeof(Player), "Update")]
    internal static class PlayerUpdatePatch
    {
        private static void Postfix(Player __instance)
        {
            // Exits early on most frames, when nothing is pending.
            if (!SwimState.HiddenBySwim || __instance != Player.m_localPlayer)
                return;

            // No longer in AutoRestore mode (settings changed at runtime) or dead: just forget the timer.
            if (Plugin.Mode.Value != SwimMode.AutoRestore || __instance.IsDead())
            {
                // Clears the pending restore without re-showing the items.
                SwimState.Reset();
                return;
            }

            // Still swimming - keep holstered exactly like vanilla, no timer running.
            if (__instance.IsSwimming())
            {
                SwimState.OutOfWaterTime = 0f;
                return;
            }

            // With the default 0.5 at 60 fps, about 30 consecutive dry frames are needed, and any
            // swimming frame sets the timer back to zero.
            SwimState.OutOfWaterTime += Time.deltaTime;
            if (SwimState.OutOfWaterTime < Plugin.RestoreDelay.Value)
                return;

            // The state is cleared before the items are shown, so the restore fires only once per
            // hide.
            SwimState.Reset();
            HumanoidAccess.ShowHandItems(__instance);
        }
    }

    internal enum SwimMode
    {
        AutoRestore,
        KeepInHand,
        Off
    }
}
