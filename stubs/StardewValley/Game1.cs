// Stand-in for the game's Game1 (Stardew Valley, which is not served anywhere): a MonoGame window
// with the game's shared state, its sound and music calls and its farmer warp, and the game's part
// for a minigame: each frame it is handed the keys pressed and released, ticked, drawn, and
// unloaded once tick returns true.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using StardewValley.Minigames;

namespace StardewValley
{
    /// <summary>
    /// The game: its window, its static state and the calls that mods make on it.
    /// </summary>
    public class Game1 : Game
    {
        public enum MusicContext
        {
            MiniGame
        }

        public static GraphicsDeviceManager graphics;
        public static xTile.Dimensions.Rectangle viewport = new xTile.Dimensions.Rectangle(0, 0, 1280, 720);
        public static Farmer player = new Farmer();
        public static GameLocation currentLocation = new GameLocation("BusStop");
        public static IMinigame currentMinigame;

        // The game fills these from its content files, which the stand-in doesn't have.
        public static Dictionary<int, string> bigCraftablesInformation = new Dictionary<int, string>();
        public static SpriteFont dialogueFont;

        public static AudioEngineWrapper audioEngine = new AudioEngineWrapper();
        public static SoundBankWrapper soundBank = new SoundBankWrapper();

        // The track last requested for each context, and the sound that plays it.
        private static readonly Dictionary<MusicContext, KeyValuePair<string, SoundEffectInstance>> musicTracks = new Dictionary<MusicContext, KeyValuePair<string, SoundEffectInstance>>();

        private SpriteBatch spriteBatch;
        private KeyboardState oldKeys;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this)
            {
                PreferredBackBufferWidth = viewport.Width,
                PreferredBackBufferHeight = viewport.Height
            };
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        protected override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();
            if (currentMinigame != null)
            {
                foreach (Keys key in keys.GetPressedKeys())
                {
                    if (oldKeys.IsKeyUp(key))
                        currentMinigame.receiveKeyPress(key);
                }
                foreach (Keys key in oldKeys.GetPressedKeys())
                {
                    if (keys.IsKeyUp(key))
                        currentMinigame.receiveKeyRelease(key);
                }
                if (currentMinigame.tick(gameTime))
                {
                    currentMinigame.unload();
                    currentMinigame = null;
                }
            }
            oldKeys = keys;
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            currentMinigame?.draw(spriteBatch);
            base.Draw(gameTime);
        }

        public static void playSound(string cueName)
        {
            soundBank.PlayCue(cueName, 0f);
        }

        /// <summary>
        /// The game's pitch runs from 0 to 2400: 1200 is the sound's own pitch, and 1200 either way
        /// is an octave.
        /// </summary>
        public static void playSoundPitched(string cueName, int pitch)
        {
            soundBank.PlayCue(cueName, (pitch - 1200) / 1200f);
        }

        /// <summary>
        /// The last track requested for a context is the one that plays; asking again for the track
        /// that plays lets it go on.
        /// </summary>
        public static void changeMusicTrack(string newTrackName, bool track_interruptable, MusicContext music_context)
        {
            if (getMusicTrackName(music_context) == newTrackName)
                return;
            stopMusicTrack(music_context);
            musicTracks[music_context] = new KeyValuePair<string, SoundEffectInstance>(newTrackName, soundBank.PlayCue(newTrackName, 0f));
        }

        public static void stopMusicTrack(MusicContext music_context)
        {
            if (musicTracks.Remove(music_context, out KeyValuePair<string, SoundEffectInstance> track))
                track.Value.Stop();
        }

        public static string getMusicTrackName(MusicContext music_context)
        {
            return musicTracks.TryGetValue(music_context, out KeyValuePair<string, SoundEffectInstance> track) ? track.Key : null;
        }

        /// <summary>
        /// Moves the farmer to a tile of the named location. The stand-in has no world to keep
        /// locations in, so each warp makes the location anew, and facing isn't kept.
        /// </summary>
        public static void warpFarmer(string locationName, int tileX, int tileY, bool flip)
        {
            currentLocation = new GameLocation(locationName);
            player.Position = new Vector2(tileX * 64, tileY * 64);
        }
    }
}
