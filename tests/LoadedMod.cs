using System;
using System.IO;
using HarmonyLib;
using Microsoft.Xna.Framework;
using StardewModdingAPI.Framework;
using StardewValley;
using StardewValley.Minigames;
using Xunit;

// The game's window, its static state and Harmony are one per process, so the tests run one at a
// time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NasuMod.Tests
{
    /// <summary>
    /// The base of the test classes: before each test, the mod is loaded as the start loads it,
    /// from this folder (the build copies the mod folder here), into a fresh game state; its
    /// patches come off again after the test, so that each test starts anew.
    /// </summary>
    public class LoadedMod : IDisposable
    {
        private static Game1 game;

        public readonly StringWriter Log = new StringWriter();
        public readonly SCore Core;

        public LoadedMod()
        {
            if (game == null)
            {
                // One frame sets up the graphics device that textures load into.
                game = new Game1();
                game.RunOneFrame();
            }
            Game1.stopMusicTrack(Game1.MusicContext.MiniGame);
            Game1.soundBank = new SoundBankWrapper();
            Game1.player = new Farmer();
            Game1.currentLocation = new GameLocation("BusStop");
            Game1.currentMinigame = null;
            File.Delete(Path.Combine(AppContext.BaseDirectory, "data.json"));
            Core = new SCore(Log);
            Core.LoadMod(AppContext.BaseDirectory);
        }

        public void Dispose()
        {
            new Harmony("NasuMod.NasuMod").UnpatchAll("NasuMod.NasuMod");
        }

        public static void Tick(IMinigame minigame, int times = 1)
        {
            for (int i = 0; i < times; i++)
                minigame.tick(new GameTime());
        }

        /// <summary>
        /// A key pressed for one tick, then released.
        /// </summary>
        public static void Press(IMinigame minigame, Microsoft.Xna.Framework.Input.Keys key)
        {
            minigame.receiveKeyPress(key);
            Tick(minigame);
            minigame.receiveKeyRelease(key);
        }
    }
}
