/*
 * Checks what loading the mod sets up: every sound file as a cue in its category, the patches, the
 * two console commands, the NASU machine and the bicycle tiles on the BusStop map, plus a load
 * with a sound file missing.
 */
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using StardewModdingAPI.Framework;
using StardewValley;
using xTile;
using xTile.Tiles;
using Xunit;
using SObject = StardewValley.Object;

namespace NasuMod.Tests
{
    /// <summary>
    /// Loading, the console commands, the sound cues, the bus stop bicycle and the NASU machine.
    /// </summary>
    public class ModTests : LoadedMod
    {
        [Fact]
        public void Loading_RegistersEveryCueInItsCategoryAndEveryPatch_WithNoError()
        {
            Assert.DoesNotContain("ERROR", Log.ToString());

            string[] files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "sound"));
            // The file name picks the cue and its category: sfx_NasuJump.wav gives cue NasuJump in
            // Sound, a music_ prefix gives Music, and the MadoFootstep cue alone goes to
            // Footsteps.
            Assert.Equal(38, files.Length);
            foreach (string file in files)
            {
                string[] parts = Path.GetFileNameWithoutExtension(file).Split('_');
                string category = parts[0] == "music" ? "Music" : parts[1] == "MadoFootstep" ? "Footsteps" : "Sound";
                Assert.Equal(Game1.audioEngine.GetCategoryIndex(category), Game1.soundBank.GetCueDefinition(parts[1]).category);
            }

            Assert.Equal(12, new Harmony("NasuMod.NasuMod").GetPatchedMethods().Count());
        }

        [Fact]
        public void AMissingSoundFile_IsLogged_AndTheOtherCuesRegister()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "sound", "sfx_NasuJump.wav");
            // The file is moved aside and, in finally, back, so later tests find all 38 files even
            // if an assertion fails; a new sound bank keeps the constructor's cues from hiding the
            // missing one.
            File.Move(file, file + ".away");
            try
            {
                Game1.soundBank = new SoundBankWrapper();
                StringWriter log = new StringWriter();
                new SCore(log).LoadMod(AppContext.BaseDirectory);

                // The load logs the full path of the missing file and goes on: NasuJump is not
                // registered, but NasuGet is.
                Assert.Contains("[ERROR NasuMod] Failed to load " + file, log.ToString());
                Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => Game1.soundBank.GetCueDefinition("NasuJump"));
                Assert.NotNull(Game1.soundBank.GetCueDefinition("NasuGet"));
            }
            finally
            {
                File.Move(file + ".away", file);
            }
        }

        [Fact]
        public void PlayNasu_OpensTheMinigameOnItsTitle_WithTheMenuMusic()
        {
            Core.RunCommand("playnasu");

            NasuMinigame minigame = Assert.IsType<NasuMinigame>(Game1.currentMinigame);
            Assert.Equal(NasuMinigame.GameState.GS_TITLE, minigame.State);
            // The command opens the minigame on its title, with NasuMenu as the minigame music.
            Assert.Equal("NasuMenu", Game1.getMusicTrackName(Game1.MusicContext.MiniGame));
        }

        [Fact]
        public void GetNasu_PutsANasuMachineInThePlayersItems()
        {
            Core.RunCommand("getnasu");

            // The command adds exactly one item: a big craftable object named NASU with sheet
            // index 141.
            SObject machine = Assert.IsAssignableFrom<SObject>(Assert.Single(Game1.player.items));
            Assert.Equal("NASU", machine.name);
            Assert.Equal(141, machine.ParentSheetIndex);
            Assert.True(machine.bigCraftable.Value);
        }

        [Fact]
        public void UsingTheNasuMachine_OpensTheMinigame_ButNotACheckOrAnotherObject()
        {
            Core.RunCommand("getnasu");
            SObject machine = (SObject)Game1.player.items[0];

            // A plain object's checkForAction returns false, so true here comes from the mod's
            // patch; a mere check opens nothing, a Chest never does, and only a real use of the
            // machine opens the minigame.
            Assert.True(machine.checkForAction(Game1.player, true));
            Assert.Null(Game1.currentMinigame);
            Assert.False(new SObject { name = "Chest" }.checkForAction(Game1.player, true));
            new SObject { name = "Chest" }.checkForAction(Game1.player);
            Assert.Null(Game1.currentMinigame);

            machine.checkForAction(Game1.player);
            Assert.IsType<NasuMinigame>(Game1.currentMinigame);
        }

        [Fact]
        public void LoadingTheBusStop_AddsTheBicycleTiles_WithTheWarpOnBothBaseTiles()
        {
            // Loading the map runs the mod's edit: a tile sheet from assets/madobike.png in the
            // test folder, a top tile on Front and two base tiles on Buildings that carry the same
            // warp action.
            Map map = Core.LoadAsset<Map>("Maps/BusStop");

            TileSheet sheet = map.GetTileSheet("z_madobike_tilesheet");
            Assert.Equal(Path.Combine(AppContext.BaseDirectory, "assets/madobike.png"), sheet.ImageSource);
            StaticTile top = (StaticTile)map.GetLayer("Front").Tiles[5, 12];
            StaticTile left = (StaticTile)map.GetLayer("Buildings").Tiles[5, 13];
            StaticTile right = (StaticTile)map.GetLayer("Buildings").Tiles[6, 13];
            Assert.Equal(new[] { 0, 2, 3 }, new[] { top.TileIndex, left.TileIndex, right.TileIndex });
            Assert.All(new[] { top, left, right }, tile => Assert.Same(sheet, tile.TileSheet));
            Assert.Same(map.GetLayer("Front"), top.Layer);
            Assert.Equal("WarpToMado 3 3 Custom_MadotsukiRoom", left.Properties["Action"]);
            Assert.Equal("WarpToMado 3 3 Custom_MadotsukiRoom", right.Properties["Action"]);
        }
    }
}
