/*
 * Runs a small arcade minigame inside Stardew Valley: the player walks and jumps to catch a
 * falling eggplant and an occasional drifting bonus eggplant, and the run ends when the falling
 * one reaches the floor. Every position is kept in a fixed 184x130 virtual space and scaled onto
 * the screen through Scale and DestRect. The host calls tick once per frame and draw to render.
 * Key press and release handlers only set flags and fields, which tick reads on the next frame.
 * State drives both methods through title, readying, blank, in-game, floor and game-over phases
 * back to title. The high score is read from data.json at start-up and written back when a
 * qualifying game-over screen ends.
 */
using System;
using StardewValley;
using StardewValley.Minigames;
using StardewModdingAPI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Input;
using StardewValley.GameData;

namespace NasuMod
{
    public class NasuMinigame : IMinigame
    {
        /// <summary>
        /// Facing direction, taken from the most recently pressed or still-held walk key; it picks
        /// both the step direction and the left or right sprite set.
        /// </summary>
        public enum Directions
        {
            LEFT,
            RIGHT
        }

        /// <summary>
        /// Phases of the game loop; the shown code only compares these by name, so nothing here
        /// relies on their numeric values.
        /// </summary>
        public enum GameState
        {
            GS_TITLE = 5001,
            GS_READYING = 5002,
            GS_INGAME = 5003,
            GS_EGGPLANTFLOOR = 5008,
            GS_EGGPLANTFLOORPAUSE = 5012,
            GS_GAMEOVER = 5004,
			GS_BLANKREADYING = 5005
        }

        /// <summary>
        /// Animation states of the player; draw maps each one to a column in the player sprite
        /// sheet.
        /// </summary>
        public enum PlayerStates
        {
            PS_WALKINGLEFT = 901,
            PS_WALKINGRIGHT = 902,
            PS_STANDING_LEFT = 903,
            PS_STANDING_RIGHT = 904,
            PS_JUMPING_LEFT = 905,
            PS_JUMPING_RIGHT = 906
        }

        /// <summary>
        /// Virtual resolution of the play area; every game coordinate uses these units and is
        /// multiplied by Scale only when drawn.
        /// </summary>
        public const float BaseW = 184f;
        public const float BaseH = 130f;
        /// <summary>
        /// Screen rectangle the virtual area is drawn into, set by changeScreenSize; its corner is
        /// the origin added by CalculateOffset.
        /// </summary>
        public Rectangle DestRect;
        public GameState State;
        /// <summary>
        /// Loaded in Initialize, shown on the title screen, and raised only at the end of a
        /// game-over screen.
        /// </summary>
        private int HighScore;

        /// <summary>
        /// Returned from every tick, so setting it through Escape or forceQuit takes effect on the
        /// next frame.
        /// </summary>
        public bool ShouldQuit { get; set; }

        //Player
        public Directions Direction;
        /// <summary>
        /// Held-key flags. Both can be true together; Direction then follows whichever key was
        /// pressed last.
        /// </summary>
        public bool WalkingLeft;
        public bool WalkingRight;
        /// <summary>
        /// True from a jump press until the jump table runs out, while Jumping is also the only
        /// time catches are counted.
        /// </summary>
        public bool Jumping;
        /// <summary>
        /// Set by the first catch in a jump. A second catch before landing adds the 1000 bonus, and
        /// landing clears it.
        /// </summary>
        public bool EggplantGetThisJump;
        /// <summary>
        /// Top-left corner of the 21x21 player sprite in virtual units; X is clamped to -7..165 and
        /// Y rests at PlayerBaseY.
        /// </summary>
        public Point PlayerPos;
        public PlayerStates PlayerState;
        /// <summary>
        /// Falls one unit per tick; once its bottom edge passes 116 the run is lost.
        /// </summary>
        public Point EggplantPos;
        /// <summary>
        /// Kept as floats so X can advance by half a unit per tick.
        /// </summary>
        public Vector2 BonusEggplantPos;
        public bool BonusEggplantOn;
        public Point EggplantSize;
        /// <summary>
        /// Popup timers count down to -1 and their sprite is drawn while the value is 0 or more, so
        /// a value of 30 shows the popup for 31 frames.
        /// </summary>
        public int Score10Timer;
        public Point Score10Pos;
        public int Score300Timer;
        public Point Score300Pos;
        public int Score1000Timer;
        public int StartTimer;
        /// <summary>
        /// Starts at 110 when the eggplant lands and keeps falling below zero; tick compares it
        /// with 0, -40 and -90 to stage the flashing, music and game-over switch.
        /// </summary>
        public int EggplantFloorTimer;
        public bool EggplantFloorFlashRed;
        /// <summary>
        /// WalkTimer cycles 0..11 while walking and WalkFrame flips between 0 and 1 each time it
        /// wraps; -1 makes the first walking tick flip at once.
        /// </summary>
        public int WalkTimer;
        public int WalkFrame;
        /// <summary>
        /// Whether the bonus eggplant is moving forward or backward through BonusEggplantOffsets.
        /// </summary>
        public bool BonusEggplantUp;

        //SMAPI
        internal static IModHelper Helper { get; set; }
        /// <summary>
        /// Screen pixels per virtual unit, from changeScreenSize.
        /// </summary>
        public float Scale { get; set; }

        public SpriteFont Font = Game1.dialogueFont;

        /// <summary>
        /// Digit strips with 8-pixel-wide cells; drawScore takes digit d from the cell at x = 8*d.
        /// </summary>
        public Texture2D NumberFont { get; set; }
        public Texture2D NumberFontIngame { get; set; }

        public Texture2D Border { get; set; }
        public Texture2D BackgroundTitle { get; set; }
        public Texture2D BackgroundReady { get; set; }
        public Texture2D BackgroundIngame { get; set; }
        public Texture2D BackgroundIngameRed { get; set; }
        public Texture2D BackgroundBlank { get; set; }
        public Texture2D BackgroundGameOver { get; set; }

        public Texture2D SpritesPlayer { get; set; }
        public Texture2D SpriteScore10 { get; set; }
        public Texture2D SpriteScore300 { get; set; }
        public Texture2D SpriteBonus1000 { get; set; }
        public Texture2D SpriteStart { get; set; }
        public Texture2D SpriteEggplant { get; set; }
        public Texture2D SpriteBonusEggplant { get; set; }

        public Color BackgroundColor { get; set; }
        public int CurrentScore { get; set; }
        /// <summary>
        /// One countdown shared by the readying, blank and game-over phases, each of which reloads
        /// it on entry.
        /// </summary>
        public int WaitTimer { get; set; }

        /// <summary>
        /// Stays true while Enter, Space or Z is held; UpdateInput uses it to leave the title
        /// screen.
        /// </summary>
        public bool KEnter = false;

        public Random rnd = new Random();

        /// <summary>
        /// Key sequence matched on the title screen. Completing it sets ActivateSecret, which
        /// raises the bonus spawn chance, switches the player sprite row and keeps that run out of
        /// the high score.
        /// </summary>
        public Keys[] Secret = { Keys.Left, Keys.Left, Keys.Right, Keys.Right, Keys.Up, Keys.Down, Keys.Up, Keys.Down };
        /// <summary>
        /// Resting Y of the bonus eggplant; table values are subtracted from it, so larger offsets
        /// lift it higher.
        /// </summary>
        public int BonusEggplantBase = 109;
        /// <summary>
        /// 31 lift values. tick steps forward to the end, jumps back to index 22 and walks down to
        /// 0, then restarts upward from index 3, giving a repeating bounce.
        /// </summary>
        public int[] BonusEggplantOffsets = { 0, 0, 0, 2, 2, 4, 4, 6, 6, 8, 8, 10, 10, 11, 11, 12,
                                              12, 13, 13, 13, 13, 13, 13, 14, 14, 14, 14, 14, 14, 14, 14 };
        public int BonusEggplantOffsetIndex = 0;

        /// <summary>
        /// 25 per-tick heights above PlayerBaseY, so a jump lasts 25 ticks and peaks 14 units up.
        /// </summary>
        public int[] PlayerJumpOffsets = { 2, 2, 6, 6, 10, 10, 12, 12, 13, 13, 14, 14, 14, 14, 13, 13, 13, 13, 11, 11, 8, 8, 4, 4, 0 };
        public int PlayerJumpIndex = 0;
        public int PlayerBaseY = 93;

        /// <summary>
        /// Count of consecutive Secret keys matched so far, which is also the index of the next key
        /// expected.
        /// </summary>
        public int SecretIndex = 0;
        public bool ActivateSecret = false;

        /// <summary>
        /// Reads the mod helper from NasuMod._instance, so that instance must exist before the
        /// minigame is constructed; the static Helper is reassigned each time.
        /// </summary>
        public NasuMinigame()
        {
            ShouldQuit = false;
            Helper = NasuMod._instance.Helper;
            Initialize(Helper);
        }

        /// <summary>
        /// Loads every texture from the mod folder, sizes the play area, resets to the title with
        /// the secret off, starts the menu track and reads the saved high score.
        /// </summary>
        public void Initialize(IModHelper helper)
        {
            Border = helper.Content.Load<Texture2D>("assets/border.png", ContentSource.ModFolder); // 480x300
            BackgroundTitle = helper.Content.Load<Texture2D>("assets/background_title.png", ContentSource.ModFolder);
            BackgroundReady = helper.Content.Load<Texture2D>("assets/background_ready.png", ContentSource.ModFolder);
            BackgroundBlank = helper.Content.Load<Texture2D>("assets/background_blank.png", ContentSource.ModFolder);
            BackgroundIngame = helper.Content.Load<Texture2D>("assets/background_ingame.png", ContentSource.ModFolder);
            BackgroundIngameRed = helper.Content.Load<Texture2D>("assets/background_ingamered.png", ContentSource.ModFolder);
            BackgroundGameOver = helper.Content.Load<Texture2D>("assets/background_gameover.png", ContentSource.ModFolder);

            NumberFont = helper.Content.Load<Texture2D>("assets/numberfont.png", ContentSource.ModFolder); // 8x8 digits in single image
            NumberFontIngame = helper.Content.Load<Texture2D>("assets/numberfont2.png", ContentSource.ModFolder);

            SpritesPlayer = helper.Content.Load<Texture2D>("assets/player.png", ContentSource.ModFolder);
            SpriteEggplant = helper.Content.Load<Texture2D>("assets/eggplant.png", ContentSource.ModFolder);
            SpriteBonusEggplant = helper.Content.Load<Texture2D>("assets/bonuseggplant.png", ContentSource.ModFolder);
            SpriteScore10 = helper.Content.Load<Texture2D>("assets/score10.png", ContentSource.ModFolder);
            SpriteScore300 = helper.Content.Load<Texture2D>("assets/score300.png", ContentSource.ModFolder);
            SpriteBonus1000 = helper.Content.Load<Texture2D>("assets/bonus1000.png", ContentSource.ModFolder);
            SpriteStart = helper.Content.Load<Texture2D>("assets/start.png", ContentSource.ModFolder);
            
            // The same 7x7 box serves as the size and hitbox of both eggplants.
            EggplantSize.X = EggplantSize.Y = 7;

            // Scale and DestRect come from the viewport as it is at this moment.
            changeScreenSize();
            BackgroundColor = Color.Black;
            State = GameState.GS_TITLE;
            ActivateSecret = false;
            SecretIndex = 0;

            CurrentScore = 0;
            WaitTimer = 0;
            Game1.changeMusicTrack("NasuMenu", true, Game1.MusicContext.MiniGame);
            BonusEggplantOn = false;
            // A missing or unreadable data.json yields null here, and the ?. and ?? fall back to a
            // high score of 0.
            HighScore = helper.Data.ReadJsonFile<ModData>("data.json")?.HighScore ?? 0;
        }

        /// <summary>
        /// UpdateInput runs first so a start press on the title moves to readying in the same tick;
        /// then exactly one state branch advances. Returning true ends the minigame.
        /// </summary>
        public bool tick(GameTime time)
        {
            UpdateInput();

            if (State == GameState.GS_READYING)
            {
                // Readying lasts 120 ticks from UpdateInput; the play track is requested on each
                // of its last ticks, from 20 down.
                if (WaitTimer <= 20)
                    Game1.changeMusicTrack("NasuPlay", true, Game1.MusicContext.MiniGame);

                --WaitTimer;
                if (WaitTimer <= 0)
                {
                    // Fifteen blank ticks follow before play begins.
                    WaitTimer = 15;
                    State = GameState.GS_BLANKREADYING;
                }
            }

			else if (State == GameState.GS_BLANKREADYING)
            {
                --WaitTimer;

                if (WaitTimer <= 0)
                {
                    // Full reset for a new round; every in-game field is reloaded here, so nothing
                    // carries over from the last run.
                    CurrentScore = 0;
                    Direction = Directions.LEFT;

                    PlayerPos.X = 82;
                    PlayerPos.Y = PlayerBaseY;
                    State = GameState.GS_INGAME;
                    PlayerState = PlayerStates.PS_WALKINGLEFT;
                    Jumping = false;

                    EggplantPos.X = 89;
                    // Starting at Y -20, the first eggplant needs 130 ticks to reach the floor
                    // check (Y 110) if it is not caught.
                    EggplantPos.Y = -20;
                    StartTimer = 67;
                    Score10Timer = -1;
                    Score300Timer = -1;
                    Score1000Timer = -1;
                    EggplantFloorFlashRed = false;
                    BonusEggplantOn = false;
                    // X 284 is past BaseW, so the bonus eggplant starts off screen and waits for a
                    // random respawn roll.
                    BonusEggplantPos.X = 284;
                    BonusEggplantPos.Y = BonusEggplantBase;
                    BonusEggplantOffsetIndex = 0;
                    BonusEggplantUp = true;
                    EggplantGetThisJump = false;
                    WalkTimer = -1;
                    WalkFrame = 1;
                    PlayerJumpIndex = 0;
                }
            }

			else if (State == GameState.GS_INGAME)
            {
				// Horizontal motion is applied before the jump logic and independently of it, so
				// the player can steer in mid-air at one unit per tick.
				if (WalkingLeft || WalkingRight)
                {
                    if (Direction == Directions.LEFT)
                        PlayerPos.X--;
                    else
                        PlayerPos.X++;
                    
                    if (PlayerPos.X < -7)
                        PlayerPos.X = -7;
                    else if (PlayerPos.X > 165)
                        PlayerPos.X = 165;
                }
                if (!WalkingLeft && !WalkingRight)
                {
                    WalkTimer = -1;
                    WalkFrame = 1;
                }
                if (Jumping)
                {
                    if (Direction == Directions.LEFT)
                        PlayerState = PlayerStates.PS_JUMPING_LEFT;
                    else
                        PlayerState = PlayerStates.PS_JUMPING_RIGHT;

                    // PlayerJumpIndex is 0 only on the first tick of a jump, so the sound plays
                    // once per jump.
                    if (PlayerJumpIndex == 0)
                        Game1.playSound("NasuJump");
                        
                    PlayerPos.Y = PlayerBaseY - PlayerJumpOffsets[PlayerJumpIndex];
                    PlayerJumpIndex++;
                    // After all 25 entries the player lands, and the catch chain for the 1000
                    // bonus is cleared.
                    if (PlayerJumpIndex >= PlayerJumpOffsets.Length)
                    {
                        EggplantGetThisJump = false;
                        Jumping = false;
                        Game1.playSoundPitched("NasuWalk", 1700);
                        PlayerPos.Y = PlayerBaseY;
                        if (PlayerState == PlayerStates.PS_JUMPING_LEFT)
                            PlayerState = PlayerStates.PS_STANDING_LEFT;
                        else
                            PlayerState = PlayerStates.PS_STANDING_RIGHT;
                    }
                }
                else if ((WalkingLeft || WalkingRight) && !Jumping)
                {
                    // From -1 the first tick gives 0 and flips the frame, then every 12th tick
                    // flips it again, alternating the two step sounds.
                    WalkTimer++;
                    WalkTimer %= 12;
                    if (WalkTimer == 0)
                    {
                        WalkFrame++;
                        WalkFrame %= 2;
                        if (WalkFrame == 0)
                            Game1.playSound("NasuWalk");
                        else
                            Game1.playSoundPitched("NasuWalk", 1600);
                    }
                    if (Direction == Directions.LEFT)
                        PlayerState = PlayerStates.PS_WALKINGLEFT;
                    else
                        PlayerState = PlayerStates.PS_WALKINGRIGHT;
                }
                else if (!WalkingLeft && !WalkingRight && !Jumping)
                {
                    if (Direction == Directions.LEFT)
                        PlayerState = PlayerStates.PS_STANDING_LEFT;
                    else
                        PlayerState = PlayerStates.PS_STANDING_RIGHT;
                }

                // Catch zone is a 3x1 strip at offset (11,14) inside the 21x21 sprite, and it is
                // tested only while jumping, so touching an eggplant on the ground never scores.
                Rectangle PlayerRect = new Rectangle(PlayerPos.X + 11, PlayerPos.Y + 14, 3, 1);
                Rectangle EggplantRect = new Rectangle(EggplantPos, EggplantSize);
                Rectangle BonusEggplantRect = new Rectangle((int)BonusEggplantPos.X, (int)BonusEggplantPos.Y, EggplantSize.X, EggplantSize.Y);

                if (Jumping && PlayerRect.Intersects(EggplantRect))
                {
                    CurrentScore += 10;
                    // rnd.Next(18, 158) gives X from 18 to 157. Restarting at Y -45 gives the next
                    // eggplant 155 ticks before it reaches the floor.
                    EggplantPos.X = rnd.Next(18, (int)(165.6 - EggplantSize.Y));
                    EggplantPos.Y = -45;
                    Score10Timer = 30;
                    Score10Pos.X = PlayerPos.X + 18;
                    Score10Pos.Y = PlayerPos.Y + 4;
                    // Set by an earlier catch in this same jump, for example the main eggplant and
                    // then the bonus one before landing.
                    if (EggplantGetThisJump)
                    {
                        CurrentScore += 1000;
                        Score1000Timer = 90;
                        Game1.playSound("NasuBonus");
                    }
                    EggplantGetThisJump = true;
                    Game1.playSound("NasuGet");
                }
                if (Jumping && PlayerRect.Intersects(BonusEggplantRect))
                {
                    CurrentScore += 300;
                    Score300Timer = 30;
                    Score300Pos.X = PlayerPos.X + 18;
                    Score300Pos.Y = PlayerPos.Y + 4;
                    if (EggplantGetThisJump)
                    {
                        CurrentScore += 1000;
                        Score1000Timer = 90;
                        Game1.playSound("NasuBonus");
                    }
                    // Pushes the bonus eggplant past the right edge, where the respawn roll below
                    // takes over.
                    BonusEggplantPos.X = 552;
                    EggplantGetThisJump = true;
                    Game1.playSound("NasuGet");
                }
                if (Score10Timer >= 0)
                    --Score10Timer;
                if (Score300Timer >= 0)
                    --Score300Timer;
                if (StartTimer >= 0)
                    --StartTimer;
                if (Score1000Timer >= 0)
                    --Score1000Timer;
                ++EggplantPos.Y;
                // From a respawn at X -5 it needs about 364 ticks to pass the right edge (X above
                // 177), and it keeps drifting right off screen afterwards.
                BonusEggplantPos.X += 0.5f;
                if (BonusEggplantUp)
                {
                    BonusEggplantOffsetIndex++;
                    if (BonusEggplantOffsetIndex >= BonusEggplantOffsets.Length)
                    {
                        BonusEggplantOffsetIndex = BonusEggplantOffsets.Length - 9;
                        BonusEggplantUp = false;
                    }
                }
                else
                {
                    BonusEggplantOffsetIndex--;
                    if(BonusEggplantOffsetIndex < 0)
                    {
                        BonusEggplantOffsetIndex = 3;
                        BonusEggplantUp = true;
                    }
                }
                // While off the right edge, each tick rolls for a respawn: 1 in 180 with the
                // secret active, otherwise 1 in 6000.
                if (BonusEggplantPos.X + EggplantSize.X > BaseW)
                {
                    if((ActivateSecret && rnd.Next(180) == 1) || (!ActivateSecret && rnd.Next(6000) == 1))
                    {
                        BonusEggplantPos.X = -5f;
                        BonusEggplantPos.Y = BonusEggplantBase;
                        BonusEggplantOffsetIndex = 0;
                        BonusEggplantUp = true;
                    }
                }
                    
                // Height is recomputed from the table every tick, even while the bonus eggplant is
                // off screen.
                BonusEggplantPos.Y = BonusEggplantBase - BonusEggplantOffsets[BonusEggplantOffsetIndex];

                // Bottom edge below 116 means the eggplant reached the floor, which ends the
                // round.
                if (EggplantPos.Y + EggplantSize.Y > 116)
                {
                    Game1.playSound("NasuLose");
                    State = GameState.GS_EGGPLANTFLOOR;
                    EggplantFloorTimer = 110;
                    EggplantFloorFlashRed = false;
                }
            }
            else if(State == GameState.GS_EGGPLANTFLOOR)
            {
                // Runs every tick of this phase. With the timer starting at 110, it flips the red
                // flash on each multiple of 6 down to 0, then stays red. The game-over track
                // starts at -40, and the switch happens once the timer reads -91, about 200 ticks
                // in.
                Game1.stopMusicTrack(Game1.MusicContext.MiniGame);
                Game1.changeMusicTrack("NasuSilence", true, Game1.MusicContext.MiniGame);

                if(EggplantFloorTimer<=-40)
                    Game1.changeMusicTrack("NasuGameOver", true, Game1.MusicContext.MiniGame);

                if (EggplantFloorTimer < -90)
                {
                    State = GameState.GS_GAMEOVER;
                    // Game over shows for about 480 ticks; the menu track is requested once
                    // WaitTimer is 30 or less.
                    WaitTimer = 480;
                }
                else if (EggplantFloorTimer < 0)
                    EggplantFloorFlashRed = true;
                else if(EggplantFloorTimer % 6 == 0)
                    EggplantFloorFlashRed = !EggplantFloorFlashRed;

                EggplantFloorTimer--;
            }
            else if(State == GameState.GS_GAMEOVER)
            {
                if (WaitTimer <= 30)
                    Game1.changeMusicTrack("NasuMenu", false, Game1.MusicContext.MiniGame);

                if (WaitTimer < 0)
                {
                    // A new high score is stored, so the next minigame opened starts with it; runs
                    // played with the secret active never count.
                    if (!ActivateSecret && CurrentScore > HighScore)
                    {
                        HighScore = CurrentScore;
                        Helper.Data.WriteJsonFile("data.json", new ModData { HighScore = HighScore });
                    }
                    // Clearing the secret here means an activation lasts only one game.
                    State = GameState.GS_TITLE;
                    ActivateSecret = false;
                    SecretIndex = 0;
                }
				
                WaitTimer--;
            }
            
            return ShouldQuit;
        }

        /// <summary>
        /// Because KEnter stays true until release, a start key still held when the game-over
        /// screen returns to the title starts a new round at once.
        /// </summary>
        public void UpdateInput()
        {
            if (State == GameState.GS_TITLE && KEnter == true)
            {
                State = GameState.GS_READYING;

                Game1.stopMusicTrack(Game1.MusicContext.MiniGame);
                Game1.changeMusicTrack("NasuSilence", true, Game1.MusicContext.MiniGame);

                WaitTimer = 120;
                
            }
        }

        /// <summary>
        /// Escape only sets ShouldQuit; the minigame closes when the next tick returns it.
        /// </summary>
        public void receiveKeyPress(Keys k)
        {
            if (k.Equals(Keys.Escape))
                ShouldQuit = true;

            if (k.Equals(Keys.Enter) || k.Equals(Keys.Space) || k.Equals(Keys.Z))
            {
                // A press during a jump keeps the current jump going, since the table index is
                // reset only when not already jumping.
                if (State == GameState.GS_INGAME)
                {
                    if (!Jumping)
                    {
                        if (Direction == Directions.LEFT)
                            PlayerState = PlayerStates.PS_JUMPING_LEFT;
                        else
                            PlayerState = PlayerStates.PS_JUMPING_RIGHT;
                        PlayerJumpIndex = 0;
                    }
                    Jumping = true;
                }
                // Set in every state, which is what UpdateInput reads on the title screen.
                KEnter = true;
            }

            // Any key that breaks the sequence resets it to 0, even one equal to the first key:
            // Left, Left, Left fails on the third press, which is checked against Right.
            if (State == GameState.GS_TITLE && ActivateSecret == false)
            {
                if (k.Equals(Secret[SecretIndex]))
                    SecretIndex++;
                else
                    SecretIndex = 0;

                // After success SecretIndex stays at 8 but is never used as an index again,
                // because ActivateSecret now blocks this block until the reset at game over.
                if(SecretIndex >= Secret.Length)
                {
                    ActivateSecret = true;
                    Game1.playSound("NasuLose");
                }
            }


            // Only one key arrives per call, so the else only separates left and right keys;
            // Direction follows the newest press.
            if (k.Equals(Keys.Left) || k.Equals(Keys.A))
            {
                WalkingLeft = true;
                Direction = Directions.LEFT;
            }
            else if (k.Equals(Keys.Right) || k.Equals(Keys.D))
            {
                WalkingRight = true;
                Direction = Directions.RIGHT;
            }
        }

        /// <summary>
        /// Releasing one walk key while the other is still held turns the player back toward the
        /// held key.
        /// </summary>
        public void receiveKeyRelease(Keys k)
        {
            if (k.Equals(Keys.Enter) || k.Equals(Keys.Space) || k.Equals(Keys.Z))
            {
                KEnter = false;
            }

            if (k.Equals(Keys.Left) || k.Equals(Keys.A))
            {
                WalkingLeft = false;
                if (WalkingRight)
                    Direction = Directions.RIGHT;
            }
            else if (k.Equals(Keys.Right) || k.Equals(Keys.D))
            {
                WalkingRight = false;
                if (WalkingLeft)
                    Direction = Directions.LEFT;
            }
        }

        public void receiveLeftClick(int x, int y, bool playSound = true) { }

        /// <summary>
        /// Immediate sorting draws in call order, so later sprites overlay earlier ones, and
        /// PointClamp keeps the scaled pixel art sharp. The border is drawn last over every state.
        /// </summary>
        public void draw(SpriteBatch b)
        {
            b.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp);

            if (State == GameState.GS_TITLE)
            {
                b.Draw(BackgroundTitle,DestRect,Color.White);
                // High score sits at virtual (105, 98) on the title background.
                drawScore(b, HighScore, new Point(105, 39 + 59), false);
            }
            else if (State == GameState.GS_READYING)
            {
                b.Draw(BackgroundReady, DestRect, Color.White);
            }
            else if (State == GameState.GS_BLANKREADYING)
            {
                b.Draw(BackgroundBlank, DestRect, Color.White);
            }
			
            else if (State == GameState.GS_INGAME || State == GameState.GS_EGGPLANTFLOOR)
            {
                if(EggplantFloorFlashRed)
                    b.Draw(BackgroundIngameRed, DestRect, Color.White);
                else
                    b.Draw(BackgroundIngame, DestRect, Color.White);
                drawScore(b, CurrentScore, new Point(142, 120), true);
                // Sheet columns: left-facing frames 0 to 3 (standing, two walk frames, jump),
                // right-facing frames 4 to 7 in the same order.
                switch (PlayerState)
                {
                    case PlayerStates.PS_STANDING_LEFT:
                        DrawPlayer(b, 0);
						break;
                    case PlayerStates.PS_STANDING_RIGHT:
                        DrawPlayer(b, 4);
                        break;
                    case PlayerStates.PS_JUMPING_LEFT:
                        DrawPlayer(b, 3);
						break;
                    case PlayerStates.PS_JUMPING_RIGHT:
                        DrawPlayer(b, 7);
                        break;
                    case PlayerStates.PS_WALKINGLEFT:
                        DrawPlayer(b, 1 + WalkFrame);
						break;
                    case PlayerStates.PS_WALKINGRIGHT:
                        DrawPlayer(b, 5 + WalkFrame);
						break;
                    default:
                        DrawPlayer(b, 0);
						break;
                }

                b.Draw(SpriteBonusEggplant, new Rectangle(CalculateOffset(new Point((int)BonusEggplantPos.X, (int)BonusEggplantPos.Y)),
                    CalculateSize(EggplantSize.X, EggplantSize.Y)), Color.White);
                b.Draw(SpriteEggplant, new Rectangle(CalculateOffset(EggplantPos), CalculateSize(EggplantSize.X, EggplantSize.Y)), Color.White);

                // Sizes passed to CalculateSize are virtual units, so each popup scales with the
                // play area.
                if(Score10Timer >= 0)
                    b.Draw(SpriteScore10, new Rectangle(CalculateOffset(Score10Pos), CalculateSize(6, 5)), Color.White);
                if(Score300Timer >= 0)
                    b.Draw(SpriteScore300, new Rectangle(CalculateOffset(Score300Pos), CalculateSize(11, 5)), Color.White);
                if (Score1000Timer >= 0)
                    b.Draw(SpriteBonus1000, new Rectangle(CalculateOffset(new Point(73, 67)), CalculateSize(39, 12)), Color.White);
                if (StartTimer >= 0)
                    b.Draw(SpriteStart, new Rectangle(CalculateOffset(new Point(73, 63)), CalculateSize(38, 5)), Color.White);
            }
            else if (State == GameState.GS_GAMEOVER)
            {
                b.Draw(BackgroundGameOver, DestRect,Color.White);
                drawScore(b, CurrentScore, new Point(142, 120), false);
            }

            // The 480x300 border is placed at virtual (-148, -77), reaching past the play area on
            // every side.
            b.Draw(Border, new Rectangle(CalculateOffset(new Point(-72 - 76, -27 -50)), CalculateSize(480, 300)), Color.White);
            b.End();
        }

        /// <summary>
        /// Returns the decimal digit at a 1-based place, counting from the ones; getDigit(1234, 3)
        /// = (1234 / 100) % 10 = 2. A number below 10^(place-1), a place of 0 or less, or a
        /// negative number gives 0, which drawScore shows as a leading zero.
        /// </summary>
        public static int getDigit(int number, int place)
        {
            if (place > 0 && number >= (int)Math.Pow(10, place - 1))
                return (number / (int)Math.Pow(10, place - 1)) % 10;
            return 0;
        }

        /// <summary>
        /// Converts a virtual point to screen pixels by scaling and adding DestRect's corner; Point
        /// is a struct, so the caller's value is left unchanged.
        /// </summary>
        public Point CalculateOffset(Point offset)
        {
            offset.X = DestRect.X + (int)Math.Round(offset.X * Scale);
            offset.Y = DestRect.Y + (int)Math.Round(offset.Y * Scale);
            return offset;
        }

        public Point CalculateSize(int w, int h)
        {
            return new Point((int)Math.Round(w * Scale), (int)Math.Round(h * Scale));
        }

        /// <summary>
        /// frame picks a 21-pixel-wide column; row 0 is the normal look and row 21 is used while
        /// the secret is active.
        /// </summary>
        public void DrawPlayer(SpriteBatch b, int frame)
        {
            int ExtraHeight = 0;
            if (ActivateSecret)
                ExtraHeight = 21;
            b.Draw(SpritesPlayer, new Rectangle(CalculateOffset(PlayerPos), CalculateSize(21, 21)), new Rectangle(frame * 21, ExtraHeight, 21, 21), Color.White);
        }

        /// <summary>
        /// Clamps to 99999 and always draws five digits from the ten-thousands down, so 1234 shows
        /// as 0,1,2,3,4. Each cell is 8 virtual units wide, and ingame picks the second digit
        /// strip.
        /// </summary>
        public void drawScore(SpriteBatch b, int score, Point offset, bool ingame = false)
        {
            if (score > 99999)
                score = 99999;
            Texture2D font = NumberFont;
            if (ingame)
                font = NumberFontIngame;
            // Same conversion as CalculateOffset, done inline; each following digit then moves
            // right by one scaled cell.
            offset.Y = DestRect.Y + (int)Math.Round(offset.Y * Scale);
            offset.X = DestRect.X + (int)Math.Round(offset.X * Scale);
            b.Draw(font, new Rectangle(offset, new Point((int)Math.Round(8 * Scale), (int)Math.Round(8 * Scale))),
                new Rectangle(new Point(8 * getDigit(score, 5), 0), new Point(8, 8)), Color.White);
            offset.X += (int)Math.Round(8 * Scale);
            b.Draw(font, new Rectangle(offset, new Point((int)Math.Round(8 * Scale), (int)Math.Round(8 * Scale))),
                new Rectangle(new Point(8 * getDigit(score, 4), 0), new Point(8, 8)), Color.White);
            offset.X += (int)Math.Round(8 * Scale);
            b.Draw(font, new Rectangle(offset, new Point((int)Math.Round(8 * Scale), (int)Math.Round(8 * Scale))),
                new Rectangle(new Point(8 * getDigit(score, 3), 0), new Point(8, 8)), Color.White);
            offset.X += (int)Math.Round(8 * Scale);
            b.Draw(font, new Rectangle(offset, new Point((int)Math.Round(8 * Scale), (int)Math.Round(8 * Scale))),
                new Rectangle(new Point(8 * getDigit(score, 2), 0), new Point(8, 8)), Color.White);
            offset.X += (int)Math.Round(8 * Scale);
            b.Draw(font, new Rectangle(offset, new Point((int)Math.Round(8 * Scale), (int)Math.Round(8 * Scale))),
                new Rectangle(new Point(8 * getDigit(score, 1), 0), new Point(8, 8)), Color.White);
        }

        /// <summary>
        /// Fits the play area to 66% of the viewport height and centres it. For a 1920x1080
        /// viewport Scale = 712.8/130 ≈ 5.483, the size is 1009x713, and Math.Round's
        /// round-half-to-even gives a corner at (456, 184).
        /// </summary>
        public void changeScreenSize()
        {
            Scale = (Game1.viewport.Height * .66f )/ BaseH;
            DestRect.Width = (int)Math.Round(BaseW * Scale);
            DestRect.Height = (int)Math.Round(BaseH * Scale);
            DestRect.X = (int)Math.Round((Game1.viewport.Width - DestRect.Width) / 2f);
            DestRect.Y = (int)Math.Round((Game1.viewport.Height - DestRect.Height) / 2f);
        }

        public bool overrideFreeMouseMovement()
        {
            return false;
        }

        public bool doMainGameUpdates()
        {
            return false;
        }

        public void leftClickHeld(int x, int y) { }

        public void receiveRightClick(int x, int y, bool playSound = true) { }

        public void releaseLeftClick(int x, int y) { }

        public void releaseRightClick(int x, int y) { }

        /// <summary>
        /// Stops the minigame music context on exit.
        /// </summary>
        public void unload()
        {
            Game1.stopMusicTrack(Game1.MusicContext.MiniGame);
        }

        public void receiveEventPoke(int data) { }

        public string minigameId()
        {
            return "NASU";
        }

        /// <summary>
        /// Flags the quit for the next tick and reports that the request was accepted.
        /// </summary>
        public bool forceQuit()
        {
            ShouldQuit = true;
            return true;
        }
    }
}
