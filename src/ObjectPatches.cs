using System;
using StardewModdingAPI;
using StardewValley;

namespace NasuMod
{
    /// <summary>
    /// The Harmony patches that Entry applies to the game: the WarpToMado action on the bus stop
    /// bicycle, footsteps in the Mado rooms, and Poniko's voice, gender and eggplant trade.
    /// </summary>
    class ObjectPatches
    {
        private static IMonitor Monitor;
        private static readonly Random rnd = new Random();

        public static void Initialize(IMonitor monitor)
        {
            Monitor = monitor;
        }

        /// <summary>
        /// A prefix: WarpToMado asks first, with the whole action as the dialog key, so that the
        /// answer gets the action's words back as its questionParams. Other actions go to the game.
        /// </summary>
        public static bool performAction_Prefix(GameLocation __instance, string action, ref bool __result)
        {
            if (action.Split(' ')[0] != "WarpToMado")
                return true;
            __instance.createQuestionDialogue("Ride the bicycle?", new[] { new Response("Yes", "Yes"), new Response("No", "No") }, action);
            __result = true;
            return false;
        }

        /// <summary>
        /// On yes, rides to the location and tile that the action names: WarpToMado X Y LOCATION.
        /// </summary>
        public static void answerDialogueAction_Postfix(string questionAndAnswer, string[] questionParams, ref bool __result)
        {
            if (questionAndAnswer != "WarpToMado_Yes")
                return;
            try
            {
                // The numbers are read before anything happens, so a bad action neither plays nor
                // warps.
                int tileX = int.Parse(questionParams[1]);
                int tileY = int.Parse(questionParams[2]);
                Game1.playSound("MadoBicycle");
                Game1.warpFarmer(questionParams[3], tileX, tileY, false);
                __result = true;
            }
            catch (Exception e)
            {
                Monitor.Log($"Failed in {nameof(answerDialogueAction_Postfix)}:\n{e}", LogLevel.Error);
            }
        }

        public static void AnimateDown_Patch(ref string sound)
        {
            MadoFootstep(ref sound);
        }

        public static void AnimateUp_Patch(ref string sound)
        {
            MadoFootstep(ref sound);
        }

        public static void AnimateRight_Patch(ref string sound)
        {
            MadoFootstep(ref sound);
        }

        public static void AnimateLeft_Patch(ref string sound)
        {
            MadoFootstep(ref sound);
        }

        /// <summary>
        /// Every room of the Mado world is named Custom_Mado..., and walking there steps with the
        /// one cue registered as a footstep.
        /// </summary>
        private static void MadoFootstep(ref string sound)
        {
            if (Game1.currentLocation != null && Game1.currentLocation.Name.StartsWith("Custom_Mado"))
                sound = "MadoFootstep";
        }

        public static bool isMale_patch(string who, ref bool __result)
        {
            if (who != "Poniko")
                return true;
            __result = false;
            return false;
        }

        public static void NPCCheckAction_Patch(NPC __instance)
        {
            PonikoSound(__instance);
        }

        public static void getHitByPlayer_patch(NPC __instance)
        {
            PonikoSound(__instance);
        }

        public static void receiveGift_Prefix(NPC __instance)
        {
            PonikoSound(__instance);
        }

        /// <summary>
        /// Poniko answers with one of her ten sounds, MadoPoniko0 to MadoPoniko9.
        /// </summary>
        private static void PonikoSound(NPC npc)
        {
            if (npc.Name == "Poniko")
                Game1.playSound("MadoPoniko" + rnd.Next(10));
        }

        /// <summary>
        /// The game takes the object out of the player's hands, so it is kept before that for the
        /// postfix.
        /// </summary>
        public static void tryToReceiveActiveObject_Patch(Farmer who)
        {
            NasuMod.offeredObject = who.ActiveObject;
        }

        /// <summary>
        /// Poniko trades a NASU machine for an eggplant.
        /// </summary>
        public static void tryToReceiveActiveObject_post(NPC __instance, Farmer who)
        {
            if (__instance.Name != "Poniko" || NasuMod.offeredObject == null || NasuMod.offeredObject.name != "Eggplant")
                return;
            who.addItemByMenuIfNecessary(NasuMachine.GetNew(NasuMod.offeredObject), null);
        }
    }
}
