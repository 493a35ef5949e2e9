/*
 * Calls the game methods that the mod patches and checks what changes: the WarpToMado question and
 * warp, footsteps in a Mado room, Poniko's gender, her sounds and her eggplant gift, read through
 * the cues Game1.soundBank records.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using StardewValley;
using xTile;
using xTile.Dimensions;
using Xunit;
using SObject = StardewValley.Object;

namespace NasuMod.Tests
{
    /// <summary>
    /// The patches that Entry applies to the game, called through the game's own methods.
    /// </summary>
    public class ObjectPatchesTests : LoadedMod
    {
        [Fact]
        public void TheBicycleAction_Asks_AndWarpsToTheMadotsukiRoomOnYesOnly()
        {
            // The action string comes from the edited map, so the test runs exactly what the
            // bicycle tiles carry.
            string action = Core.LoadAsset<Map>("Maps/BusStop").GetLayer("Buildings").Tiles[5, 13].Properties["Action"];
            GameLocation busStop = Game1.currentLocation;

            Assert.True(busStop.performAction(action, Game1.player, new Location(5, 13)));
            Assert.Equal(action, busStop.lastQuestionKey);
            // The question is keyed by the action string itself; answering No leaves the player in
            // the bus stop with no sound.
            busStop.answerDialogue(new Response("No", "No"));
            Assert.Same(busStop, Game1.currentLocation);
            Assert.Empty(Game1.soundBank.played);

            Assert.True(busStop.answerDialogue(new Response("Yes", "Yes")));
            Assert.Equal("Custom_MadotsukiRoom", Game1.currentLocation.Name);
            // Yes warps to tile (3, 3), which the game stores in pixels, 3 * 64 = 192 on each
            // axis, and plays the bicycle sound once.
            Assert.Equal(new Vector2(3 * 64, 3 * 64), Game1.player.Position);
            Assert.Equal(new[] { "MadoBicycle" }, Game1.soundBank.played);
        }

        [Fact]
        public void AnotherAction_ReachesTheGame_AndAWarpThatDoesNotParse_IsLogged()
        {
            // A Warp action is not the mod's and still reaches the game's own warp.
            Assert.True(Game1.currentLocation.performAction("Warp 1 2 Town", Game1.player, new Location(0, 0)));
            GameLocation town = Game1.currentLocation;
            Assert.Equal("Town", town.Name);

            // The word three does not parse as a number, so the Yes answer returns false, the
            // player stays, and the FormatException is logged from the postfix instead of reaching
            // the game.
            town.performAction("WarpToMado three 3 Custom_MadotsukiRoom", Game1.player, new Location(0, 0));
            Assert.False(town.answerDialogue(new Response("Yes", "Yes")));
            Assert.Same(town, Game1.currentLocation);
            Assert.Empty(Game1.soundBank.played);
            Assert.Contains("[ERROR NasuMod] Failed in answerDialogueAction_Postfix:\nSystem.FormatException", Log.ToString());
        }

        [Fact]
        public void Walking_StepsWithMadoFootstepInAMadoRoom_AndElsewhereWithTheSoundGiven()
        {
            AnimatedSprite sprite = new AnimatedSprite();
            sprite.AnimateUp(new GameTime(), 8, "NasuWalk");

            // In the bus stop the given NasuWalk plays; after the warp each of the four directions
            // plays MadoFootstep in its place.
            Game1.warpFarmer("Custom_MadotsukiRoom", 3, 3, false);
            sprite.AnimateDown(new GameTime(), 0, "NasuWalk");
            sprite.AnimateUp(new GameTime(), 8, "NasuWalk");
            sprite.AnimateRight(new GameTime(), 4, "NasuWalk");
            sprite.AnimateLeft(new GameTime(), 12, "NasuWalk");

            Assert.Equal(new[] { "NasuWalk", "MadoFootstep", "MadoFootstep", "MadoFootstep", "MadoFootstep" }, Game1.soundBank.played);
        }

        [Fact]
        public void Poniko_IsNotMale_AndOtherNamesGetTheGamesAnswer()
        {
            // Poniko is answered by the patch; Sam keeps the game's answer.
            Assert.False(Utility.isMale("Poniko"));
            Assert.True(Utility.isMale("Sam"));
        }

        [Fact]
        public void TalkingToOrHittingPoniko_PlaysOneOfHerSounds_AndOthersPlayNone()
        {
            new NPC("Sam").checkAction(Game1.player, Game1.currentLocation);
            new NPC("Sam").getHitByPlayer(Game1.player, Game1.currentLocation);
            Assert.Empty(Game1.soundBank.played);

            new NPC("Poniko").checkAction(Game1.player, Game1.currentLocation);
            new NPC("Poniko").getHitByPlayer(Game1.player, Game1.currentLocation);
            // Sam's two calls play nothing; Poniko's play one cue each, any MadoPoniko cue ending
            // in a single digit.
            Assert.Equal(2, Game1.soundBank.played.Count);
            Assert.All(Game1.soundBank.played, cue => Assert.Matches("^MadoPoniko[0-9]$", cue));
        }

        [Fact]
        public void AnEggplantHandedToPoniko_BringsANasuMachineBack_AndAnotherObjectDoesNot()
        {
            NPC poniko = new NPC("Poniko");
            // A parsnip brings nothing back; the eggplant is taken from the hand, one NASU machine
            // comes back, and a Poniko cue plays last.
            Game1.player.ActiveObject = new SObject { name = "Parsnip" };
            poniko.tryToReceiveActiveObject(Game1.player);
            Assert.Empty(Game1.player.items);

            Game1.player.ActiveObject = new SObject { name = "Eggplant" };
            poniko.tryToReceiveActiveObject(Game1.player);

            Assert.Null(Game1.player.ActiveObject);
            SObject machine = (SObject)Assert.Single(Game1.player.items);
            Assert.Equal("NASU", machine.name);
            Assert.Matches("^MadoPoniko[0-9]$", Game1.soundBank.played.Last());
        }
    }
}
