/*
 * Drives the NASU minigame that the playnasu command opens only through its own tick, key, draw
 * and unload calls, checking its screens, walking, scoring, losing, the secret sequence and
 * quitting. StartPlay carries a fresh title into play, JumpAndCatch scores one eggplant mid-jump,
 * and PlayARoundOfTen chains them into a round that ends on the title again.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using StardewValley;
using Xunit;
using static NasuMod.NasuMinigame.GameState;
using static NasuMod.Tests.LoadedMod;

namespace NasuMod.Tests
{
    /// <summary>
    /// The NASU minigame as playnasu opens it, driven through its own key and tick calls.
    /// </summary>
    public class MinigameTests : LoadedMod
    {
        private NasuMinigame Open()
        {
            Core.RunCommand("playnasu");
            return (NasuMinigame)Game1.currentMinigame;
        }

        private static int HighScoreOf(NasuMinigame minigame)
        {
            // HighScore is a non-public instance field read by reflection; if it were renamed,
            // GetField would return null and the call would throw NullReferenceException.
            return (int)typeof(NasuMinigame).GetField("HighScore", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(minigame);
        }

        private static void StartPlay(NasuMinigame minigame)
        {
            Press(minigame, Keys.Enter);
            // Press already spent one tick; 119 more reach the blank screen and 15 more reach
            // play.
            Tick(minigame, 119 + 15);
        }

        /// <summary>
        /// Jumps until the player is near the top of the arc, then puts the eggplant on the catch
        /// strip for the next tick.
        /// </summary>
        private static void JumpAndCatch(NasuMinigame minigame)
        {
            Press(minigame, Keys.Space);
            Tick(minigame, 9);
            // On the ground this offset scores nothing, as the catch test shows; after 10 ticks of
            // the jump the same offset scores 10.
            minigame.EggplantPos = new Point(minigame.PlayerPos.X + 9, minigame.PlayerPos.Y + 12);
            Tick(minigame);
        }

        /// <summary>
        /// Scores 10, lets the next eggplant fall to the floor and waits for the title.
        /// </summary>
        private static void PlayARoundOfTen(NasuMinigame minigame)
        {
            StartPlay(minigame);
            JumpAndCatch(minigame);
            // The first loop runs until the next eggplant lands; the second waits out the floor
            // and game-over screens, after which the high score holds the round's 10.
            while (minigame.State == GS_INGAME)
                Tick(minigame);
            while (minigame.State != GS_TITLE)
                Tick(minigame);
        }

        [Fact]
        public void AStartKey_LeadsThroughReadyAndBlankToPlay_EachOfThemDrawn()
        {
            NasuMinigame minigame = Open();
            SpriteBatch batch = new SpriteBatch(Game1.graphics.GraphicsDevice);
            minigame.draw(batch);

            // The state is readying one tick after Enter; drawing each screen checks that it draws
            // without throwing, on the graphics device made by the first game frame.
            Press(minigame, Keys.Enter);
            Assert.Equal(GS_READYING, minigame.State);
            minigame.draw(batch);
            Tick(minigame, 119);
            Assert.Equal(GS_BLANKREADYING, minigame.State);
            Assert.Equal("NasuPlay", Game1.getMusicTrackName(Game1.MusicContext.MiniGame));
            minigame.draw(batch);
            Tick(minigame, 15);
            Assert.Equal(GS_INGAME, minigame.State);
            Assert.Equal(new Point(82, 93), minigame.PlayerPos);
            minigame.draw(batch);
        }

        [Fact]
        public void Walking_MovesThePlayer_AndStopsAtTheEdge()
        {
            NasuMinigame minigame = Open();
            StartPlay(minigame);

            // D moves the player one pixel per tick, 82 + 10 = 92; 100 ticks to the left would
            // give -8, but the player stops at -7 and still counts as walking left.
            minigame.receiveKeyPress(Keys.D);
            Tick(minigame, 10);
            Assert.Equal(92, minigame.PlayerPos.X);
            minigame.receiveKeyRelease(Keys.D);
            minigame.receiveKeyPress(Keys.Left);
            Tick(minigame, 100);
            Assert.Equal(-7, minigame.PlayerPos.X);
            Assert.Equal(NasuMinigame.PlayerStates.PS_WALKINGLEFT, minigame.PlayerState);
        }

        [Fact]
        public void Catches_Score10_TheBonus300_AndASecondInOneJump1000More_OnlyInTheAir()
        {
            NasuMinigame minigame = Open();
            StartPlay(minigame);

            // A catch on the ground scores 0; the eggplant is then moved off that spot before the
            // jump.
            minigame.EggplantPos = new Point(minigame.PlayerPos.X + 9, minigame.PlayerPos.Y + 12);
            Tick(minigame);
            Assert.Equal(0, minigame.CurrentScore);
            minigame.EggplantPos = new Point(89, -20);

            JumpAndCatch(minigame);
            Assert.Equal(10, minigame.CurrentScore);
            // The bonus gives 300, and a second catch in one jump 1000 more, for 1310 in all.
            minigame.BonusEggplantPos = new Vector2(minigame.PlayerPos.X + 9, minigame.PlayerPos.Y + 12);
            Tick(minigame);
            Assert.Equal(10 + 300 + 1000, minigame.CurrentScore);
            Assert.Contains("NasuBonus", Game1.soundBank.played);
        }

        [Fact]
        public void TheEggplantOnTheFloor_FlashesRed_EndsTheGame_AndTheHighScoreIsKeptForTheNextMinigame()
        {
            NasuMinigame minigame = Open();
            StartPlay(minigame);
            JumpAndCatch(minigame);
            while (minigame.State == GS_INGAME)
                Tick(minigame);

            Assert.Equal(GS_EGGPLANTFLOOR, minigame.State);
            Assert.Contains("NasuLose", Game1.soundBank.played);
            Tick(minigame, 200);
            Assert.True(minigame.EggplantFloorFlashRed);
            while (minigame.State == GS_EGGPLANTFLOOR)
                Tick(minigame);
            Assert.Equal(GS_GAMEOVER, minigame.State);
            Assert.Equal("NasuGameOver", Game1.getMusicTrackName(Game1.MusicContext.MiniGame));
            while (minigame.State == GS_GAMEOVER)
                Tick(minigame);
            Assert.Equal(GS_TITLE, minigame.State);
            Assert.Equal(10, HighScoreOf(minigame));

            // A new minigame from the command reads the same high score of 10.
            Assert.Equal(10, HighScoreOf(Open()));
        }

        [Fact]
        public void TheSecretSequence_ChangesTheLook_AndKeepsTheRunOutOfTheHighScore()
        {
            NasuMinigame minigame = Open();
            foreach (Keys key in new[] { Keys.Left, Keys.Left, Keys.Right, Keys.Right, Keys.Up, Keys.Down, Keys.Up, Keys.Down })
                minigame.receiveKeyPress(key);
            Assert.True(minigame.ActivateSecret);

            PlayARoundOfTen(minigame);

            // The secret round of 10 leaves the high score at 0 and writes no data.json, and the
            // secret is off again on the title.
            Assert.Equal(0, HighScoreOf(minigame));
            Assert.False(File.Exists(Path.Combine(AppContext.BaseDirectory, "data.json")));
            Assert.False(minigame.ActivateSecret);
        }

        [Fact]
        public void Escape_Quits_AndUnloadStopsTheMusic()
        {
            NasuMinigame minigame = Open();

            // True from tick is the minigame's request to close; unload then leaves no minigame
            // music playing.
            minigame.receiveKeyPress(Keys.Escape);
            Assert.True(minigame.tick(new GameTime()));
            minigame.unload();
            Assert.Null(Game1.getMusicTrackName(Game1.MusicContext.MiniGame));
        }
    }
}
