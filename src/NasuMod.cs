/*
 * Mod entry class. On load it registers two console commands and a set of custom sound cues read
 * from WAV files. It also adds Harmony patches that route game actions, sprite animation, gifts
 * and NPC checks to ObjectPatches, and object use to NasuMachine. As an asset editor it changes
 * the BusStop map: it adds a small tilesheet, places three tiles on the Front and Buildings layers
 * and gives the two lower tiles an Action property that names a custom room. Entry fills the
 * static monitor and _instance fields so that static patch code can reach the mod; they are null
 * until Entry runs.
 */
using System.IO;
using StardewModdingAPI;
using StardewModdingAPI.Events;
using StardewValley;
using StardewValley.Menus;
using StardewValley.Objects;
using StardewValley.Locations;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using HarmonyLib;
using System;
using StardewValley.Minigames;
using StardewValley.Network;
using Netcode;

namespace NasuMod
{
    public class NasuMod :
        Mod,
        IAssetEditor
    {
        /// <summary>
        /// Read only by RegisterCue, which maps each value to a file name prefix and a game audio
        /// category name.
        /// </summary>
        private enum CueCategory
        {
            Sound = 8412,
            Music = 8413,
            Footsteps = 8414
        }

        /// <summary>
        /// Static copy of the mod's Monitor, set in Entry, for code that has no mod instance.
        /// </summary>
        internal static IMonitor monitor;
        public static StardewValley.Object offeredObject;

        /// <summary>
        /// Asked for each asset that loads; only the BusStop map is claimed, so Edit sees no other
        /// asset.
        /// </summary>
        public bool CanEdit<T>(IAssetInfo asset)
        {
            return asset.AssetNameEquals("Maps/BusStop");
        }

        /// <summary>
        /// The added tilesheet is 2 by 2 tiles of 16 pixels, so its indices run 0 to 3 row by row:
        /// 0 is top-left, 2 bottom-left and 3 bottom-right.
        /// </summary>
        public void Edit<T>(IAssetData asset)
        {
            IAssetDataForMap editor_map = asset.AsMap();
            xTile.Map target_map = editor_map.Data;

            // GetActualAssetKey turns the mod-relative PNG path into a key the game's content
            // loader can read.
            target_map.AddTileSheet(new xTile.Tiles.TileSheet("z_madobike_tilesheet", target_map, Helper.Content.GetActualAssetKey("assets/madobike.png"), new xTile.Dimensions.Size(2, 2), new xTile.Dimensions.Size(16, 16)));

            xTile.Layers.Layer buildingsLayer = target_map.GetLayer("Buildings");
            xTile.Layers.Layer frontLayer = target_map.GetLayer("Front");

            // The top half goes on Front, which draws over the player; the bottom two tiles go on
            // Buildings, which blocks movement.
            frontLayer.Tiles[5, 12] = new xTile.Tiles.StaticTile(frontLayer, target_map.GetTileSheet("z_madobike_tilesheet"), xTile.Tiles.BlendMode.Alpha, tileIndex: 0);

            buildingsLayer.Tiles[5, 13] = new xTile.Tiles.StaticTile(buildingsLayer, target_map.GetTileSheet("z_madobike_tilesheet"), xTile.Tiles.BlendMode.Alpha, tileIndex: 2);
            buildingsLayer.Tiles[6, 13] = new xTile.Tiles.StaticTile(buildingsLayer, target_map.GetTileSheet("z_madobike_tilesheet"), xTile.Tiles.BlendMode.Alpha, tileIndex: 3);

            // Add warp position here
            var leftBaseTile = GetTile(target_map, "Buildings", 5, 13);
            // A missing left tile returns early, so the right tile also gets no Action.
            if (leftBaseTile == null) return;
            // When the player acts on this tile, GameLocation.performAction receives this string,
            // and the performAction prefix patched in Entry sees it first.
            leftBaseTile.Properties["Action"] = "WarpToMado 3 3 Custom_MadotsukiRoom";

            var rightBaseTile = GetTile(target_map, "Buildings", 6, 13);
            if (rightBaseTile == null) return;
            rightBaseTile.Properties["Action"] = "WarpToMado 3 3 Custom_MadotsukiRoom";
        }

        /// <summary>
        /// Converts tile coordinates to pixels at 64 per tile, so tile (5, 13) is picked at pixel
        /// (320, 832); the tile just placed in Edit is expected back.
        /// </summary>
        private xTile.Tiles.Tile GetTile(xTile.Map map, string layerName, int tileX, int tileY)
        {
            xTile.Layers.Layer layer = map.GetLayer(layerName);
            xTile.Dimensions.Location tile_location = new xTile.Dimensions.Location(tileX * 64, tileY * 64);
            return layer.PickTile(tile_location, Game1.viewport.Size);
        }


        /// <summary>
        /// Order matters: _instance, monitor and ObjectPatches.Initialize come first, so that the
        /// patched methods added last find them set.
        /// </summary>
        public override void Entry(IModHelper helper)
        {
            _instance = this;
            monitor = this.Monitor;

            ObjectPatches.Initialize(Monitor);

            // Starts the minigame directly, with no machine involved.
            helper.ConsoleCommands.Add(command: "playnasu", "", ((s, p) =>
                {
                    NasuMachine.start();
                }));

            helper.Events.GameLoop.GameLaunched += (o, e) =>
            {
            };

            // Gives the player a new machine; if the inventory is full, addItemByMenuIfNecessary
            // offers it through a menu.
            helper.ConsoleCommands.Add(command: "getnasu", "", ((s, p) =>
            {
                var item = new NasuMachine(Vector2.Zero, 141, false);
                Game1.player.addItemByMenuIfNecessary(item, null);
            }));




            #region sound


            // Each name needs a file sound/music_NAME.wav for Music or sound/sfx_NAME.wav for
            // Sound and Footsteps; music loops except the game-over tune. A missing file is logged
            // and only that cue is skipped.
            RegisterCue(helper, "NasuMenu", CueCategory.Music, loop: true);
            RegisterCue(helper, "NasuPlay", CueCategory.Music, loop: true);
            RegisterCue(helper, "NasuGameOver", CueCategory.Music, loop: false);
            RegisterCue(helper, "NasuSilence", CueCategory.Music, loop: true);
            RegisterCue(helper, "NasuWalk", CueCategory.Sound, loop: false);
            RegisterCue(helper, "NasuJump", CueCategory.Sound, loop: false);
            RegisterCue(helper, "NasuGet", CueCategory.Sound, loop: false);
            RegisterCue(helper, "NasuBonus", CueCategory.Sound, loop: false);
            RegisterCue(helper, "NasuLose", CueCategory.Sound, loop: false);

            RegisterCue(helper, "MadoBicycle", CueCategory.Sound, loop: false);
            RegisterCue(helper, "MadoFootstep", CueCategory.Footsteps, loop: false);

            RegisterCue(helper, "MadoFlute", CueCategory.Music, loop: true);
            RegisterCue(helper, "MadoCheckered", CueCategory.Music, loop: true);
            RegisterCue(helper, "MadoDesert", CueCategory.Music, loop: true);
            RegisterCue(helper, "MadoFlowers", CueCategory.Music, loop: true);
            RegisterCue(helper, "MadoHell", CueCategory.Music, loop: true);
            RegisterCue(helper, "MadoIgloo", CueCategory.Music, loop: true);
            RegisterCue(helper, "MadoSave", CueCategory.Music, loop: true);
            RegisterCue(helper, "MadoShore", CueCategory.Music, loop: true);
            RegisterCue(helper, "MadoUboa", CueCategory.Music, loop: true);


            RegisterCue(helper, "Flute1", CueCategory.Sound, loop: false);
            RegisterCue(helper, "Flute2", CueCategory.Sound, loop: false);
            RegisterCue(helper, "Flute3", CueCategory.Sound, loop: false);
            RegisterCue(helper, "Flute4", CueCategory.Sound, loop: false);
            RegisterCue(helper, "Flute5", CueCategory.Sound, loop: false);

            RegisterCue(helper, "MadoRub2", CueCategory.Sound, loop: false);
            RegisterCue(helper, "MadoRub1", CueCategory.Sound, loop: false);
            RegisterCue(helper, "MadoClick", CueCategory.Sound, loop: false);
            RegisterCue(helper, "MadoPoniko0", CueCategory.Sound, loop: false);
            RegisterCue(helper, "MadoPoniko1", CueCategory.Sound, loop: false);
            RegisterCue(helper, "MadoPoniko2", CueCategory.Sound, loop: false);
            RegisterCue(helper, "MadoPoniko3", CueCategory.Sound, loop: false);
            RegisterCue(helper, "MadoPoniko4", CueCategory.Sound, loop: false);
            RegisterCue(helper, "MadoPoniko5", CueCategory.Sound, loop: false);
            RegisterCue(helper, "MadoPoniko6", CueCategory.Sound, loop: false);
            RegisterCue(helper, "MadoPoniko7", CueCategory.Sound, loop: false);
            RegisterCue(helper, "MadoPoniko8", CueCategory.Sound, loop: false);
            RegisterCue(helper, "MadoPoniko9", CueCategory.Sound, loop: false);

            #endregion sound



            // The Harmony id is the manifest's unique id, which keeps these patches apart from
            // other mods'.
            var harmony = new HarmonyLib.Harmony(this.ModManifest.UniqueID);

            // All patches share one try block, so the first failure stops every patch after it and
            // is only logged.
            try
            {

                // actions
                harmony.Patch(AccessTools.Method(typeof(GameLocation), nameof(GameLocation.answerDialogueAction)), postfix: new HarmonyMethod(typeof(ObjectPatches), nameof(ObjectPatches.answerDialogueAction_Postfix)));
                // The prefix's return value decides whether the game's performAction runs at all.
                harmony.Patch(AccessTools.Method(typeof(GameLocation), nameof(GameLocation.performAction)), prefix: new HarmonyMethod(typeof(ObjectPatches), nameof(ObjectPatches.performAction_Prefix)));

                // direction
                harmony.Patch(AccessTools.Method(typeof(StardewValley.AnimatedSprite), nameof(StardewValley.AnimatedSprite.AnimateDown)), prefix: new HarmonyMethod(typeof(ObjectPatches), nameof(ObjectPatches.AnimateDown_Patch)));
                // Up, right and left get prefixes the same way as down.
                harmony.Patch(AccessTools.Method(typeof(StardewValley.AnimatedSprite), nameof(StardewValley.AnimatedSprite.AnimateUp)), prefix: new HarmonyMethod(typeof(ObjectPatches), nameof(ObjectPatches.AnimateUp_Patch)));
                harmony.Patch(AccessTools.Method(typeof(StardewValley.AnimatedSprite), nameof(StardewValley.AnimatedSprite.AnimateRight)), prefix: new HarmonyMethod(typeof(ObjectPatches), nameof(ObjectPatches.AnimateRight_Patch)));
                harmony.Patch(AccessTools.Method(typeof(StardewValley.AnimatedSprite), nameof(StardewValley.AnimatedSprite.AnimateLeft)), prefix: new HarmonyMethod(typeof(ObjectPatches), nameof(ObjectPatches.AnimateLeft_Patch)));

                // gifts
                harmony.Patch(AccessTools.Method(typeof(StardewValley.NPC), nameof(StardewValley.NPC.receiveGift)), prefix: new HarmonyMethod(typeof(ObjectPatches), nameof(ObjectPatches.receiveGift_Prefix)));
                // tryToReceiveActiveObject gets both a prefix and a postfix, so ObjectPatches sees
                // the call before and after the game's code.
                harmony.Patch(AccessTools.Method(typeof(StardewValley.NPC), nameof(StardewValley.NPC.tryToReceiveActiveObject)), prefix: new HarmonyMethod(typeof(ObjectPatches), nameof(ObjectPatches.tryToReceiveActiveObject_Patch)));
                harmony.Patch(AccessTools.Method(typeof(StardewValley.NPC), nameof(StardewValley.NPC.tryToReceiveActiveObject)), postfix: new HarmonyMethod(typeof(ObjectPatches), nameof(ObjectPatches.tryToReceiveActiveObject_post)));

                // male
                harmony.Patch(AccessTools.Method(typeof(StardewValley.Utility), nameof(StardewValley.Utility.isMale)), prefix: new HarmonyMethod(typeof(ObjectPatches), nameof(ObjectPatches.isMale_patch)));

                harmony.Patch(AccessTools.Method(typeof(StardewValley.NPC), nameof(StardewValley.NPC.checkAction)), prefix: new HarmonyMethod(typeof(ObjectPatches), nameof(ObjectPatches.NPCCheckAction_Patch)));
                harmony.Patch(AccessTools.Method(typeof(StardewValley.NPC), nameof(StardewValley.NPC.getHitByPlayer)), postfix: new HarmonyMethod(typeof(ObjectPatches), nameof(ObjectPatches.getHitByPlayer_patch)));
                // Runs before checkForAction on every object; NasuMachine.checkForActionPatch
                // filters by the name "NASU".
                harmony.Patch(AccessTools.Method(typeof(StardewValley.Object), nameof(StardewValley.Object.checkForAction)), prefix: new HarmonyMethod(typeof(NasuMachine), nameof(NasuMachine.checkForActionPatch)));

            }
            catch (Exception e)
            {
                Monitor.Log($"Failed in {nameof(Entry)}:\n{e}", LogLevel.Error);
            }
        }

        /// <summary>
        /// Set to this mod in Entry, for static code.
        /// </summary>
        internal static IMod _instance;

        /// <summary>
        /// With the default instanceLimit of 1 and ReplaceOldest, playing a cue again while it
        /// sounds stops the earlier instance. A caller may pass an existing CueDefinition, whose
        /// settings are then overwritten.
        /// </summary>
        private void RegisterCue(IModHelper helper, string name, CueCategory category, bool loop = false, int instanceLimit = 1, CueDefinition.LimitBehavior limitBehavior = CueDefinition.LimitBehavior.ReplaceOldest, CueDefinition cue = null)
        {
            if (cue == null)
                cue = new CueDefinition();
            cue.instanceLimit = instanceLimit;
            cue.limitBehavior = limitBehavior;
            cue.name = name;

            SoundEffect sfx;
            string type_sound;
            string category_name;
            // Music cues read music_ files and the Music category; Footsteps and Sound cues both
            // read sfx_ files but keep their own category names.
            if (category == CueCategory.Music)
            {
                type_sound = "music_";
                category_name = "Music";
            }
            else if (category == CueCategory.Footsteps)
            {
                type_sound = "sfx_";
                category_name = "Footsteps";
            }
            else
            {
                type_sound = "sfx_";
                category_name = "Sound";
            }

            // 反斜杠(\)被转义序列使用.
            string file_path = Path.Combine(helper.DirectoryPath, "sound/" + type_sound + name + ".wav");
            try
            {
                // The whole file is decoded into the SoundEffect before the stream closes, so the
                // file is not held open.
                using (FileStream fs = new FileStream(file_path, FileMode.Open))
                {
                    sfx = SoundEffect.FromStream(fs);
                }
                // The category index is looked up by name in the game's audio engine; loop decides
                // whether the sound repeats.
                cue.SetSound(sfx, Game1.audioEngine.GetCategoryIndex(category_name), loop);
                // Once added to the sound bank, the cue can be played by its name like the game's
                // own sounds.
                Game1.soundBank.AddCue(cue);

            }
            catch (Exception e)
            {
                // On a missing or unreadable file the cue is never added, and registration of the
                // other cues goes on.
                this.Monitor.Log($"Failed to load {file_path}:\n{e}", LogLevel.Error);
            }
        }

    }
}
