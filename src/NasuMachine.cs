/*
 * A big-craftable game object that starts the Nasu minigame when the player uses it. The
 * constructor fills price, edibility, type, category, placement flags, fragility and lamp flag
 * from the game's big-craftable data for the given sheet index. It then renames the object "NASU"
 * and gives it a one-tile bounding box. The Harmony prefix checkForActionPatch runs before every
 * Object.checkForAction and recognizes the machine only by that name, so any object named "NASU"
 * starts the minigame.
 */
using Microsoft.Xna.Framework;
using System;
using StardewValley;
using StardewValley.Tools;
using StardewValley.Locations;
using StardewValley.Menus;
using SObject = StardewValley.Object;
using StardewValley.Buildings;
using Microsoft.Xna.Framework.Graphics;
using StardewModdingAPI;
using System.Runtime.CompilerServices;
using StardewValley.Minigames;
using StardewValley.Network;


namespace NasuMod
{
    class NasuMachine : SObject
    {
        public NasuMachine()
        {
            initNetFields();

        }
        /// <summary>
        /// The data entry is split on '/': name, price, edibility, a space-separated type and
        /// optional category, then outdoors, indoors and fragility from index 5, and an optional
        /// lamp flag at index 8; field 4 is not read.
        /// </summary>
        public NasuMachine(Vector2 tileLocation, int parentSheetIndex, bool isRecipe = false) : this()
        {
            this.isRecipe.Value = isRecipe;
            this.tileLocation.Value = tileLocation;
            this.ParentSheetIndex = parentSheetIndex;
            base.canBeSetDown.Value = true;
            base.bigCraftable.Value = true;

            string data;
            // For an unknown index, data stays null, the parsing is skipped and the object keeps
            // its defaults; the name below is still set.
            Game1.bigCraftablesInformation.TryGetValue(parentSheetIndex, out data);

            if (data != null)
            {
                string[] fields = data.Split(new char[]
                {
                    '/'
                });

                this.name = fields[0];
                this.price.Value = Convert.ToInt32(fields[1]);
                this.edibility.Value = Convert.ToInt32(fields[2]);
                string[] category = fields[3].Split(new char[]
                {
                    ' '
                });
                this.type.Value = category[0];
                if (category.Length > 1)
                {
                    this.Category = Convert.ToInt32(category[1]);
                }
                setOutdoors.Value = Convert.ToBoolean(fields[5]);
                setIndoors.Value = Convert.ToBoolean(fields[6]);
                fragility.Value = Convert.ToInt32(fields[7]);
                isLamp.Value = (fields.Length > 8 && fields[8].Equals("true"));
            }
            // Overrides the data name so that checkForActionPatch can match the object by name.
            name = "NASU";
            this.initializeLightSource(this.tileLocation.Value);
            // Tiles are 64 pixels, so tile (2, 3) gives a 64 by 64 box at pixel (128, 192).
            this.boundingBox.Value = new Rectangle((int)tileLocation.X * 64, (int)tileLocation.Y * 64, 64, 64);
        }

        /// <summary>
        /// The argument is not read; each call returns a fresh machine at Vector2.Zero with sheet
        /// index 141.
        /// </summary>
        public static SObject GetNew(SObject alt)
        {
            NasuMachine machine = new NasuMachine(Vector2.Zero, 141, false);
            return machine;
        }

        public static bool checkForActionPatch(ref bool __result, SObject __instance, bool justCheckingForActivity)
        {
            // A check-only call reports the NASU machine as usable and skips the original method;
            // other objects are left to the game's own check.
            if (justCheckingForActivity && __instance.name == "NASU")
            {
                __result = true;
                return false;
            }
            // Only a real use, not a check-only call, starts the minigame.
            if (__instance.name == "NASU"){
                NasuMachine.start();
            }

            // After a real use, or a check of another object, __result is true and returning it
            // also lets the original method run, which gives the answer.
            __result = true;

            return __result;
        }

        public static void start()
        {
            // Whatever minigame is already running is replaced by a new NasuMinigame.
            Game1.currentMinigame = new NasuMinigame();
        }

    }
}
