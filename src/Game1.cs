using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Doodle_Defense.GameMaterial;
using Audio;
using GameMaterial;
using GameMaterial.Screens;
using GameMaterial.HighScores;

namespace Doodle_Defense
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        public GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        public static Game1 _instance;
        public static SpriteFont font_Sketch;

        #region New Stuff
        public DoodleDefenseAndroid.Ads.AdManager adManager;
        //Screens
        SCR_Developer scr_Developer;
        SCR_Title scr_Title;
        SCR_InGame scr_InGame;
        SCR_Loading scr_Loading;
        SCR_Pause scr_Pause;
        SCR_Selection scr_Selection;
        SCR_WinLoss scr_WinLoss;
        SCR_HighScores scr_HighScores;
        SCR_Credit scr_Credits;
        SCR_Index scr_Index;
        SCR_LevelConfirmation scr_levelConfirmation;
        Doodle_Defense.GameMaterial.Screens.SCR_User scr_User;
        #endregion

        public Game1()
        {
            // Assigned before any screen is constructed, so anything reaching the game through the
            // static during construction sees this instance.
            _instance = this;
            graphics = new GraphicsDeviceManager(this);
            #region Initialize Screens
            //Screens
            scr_Developer = new SCR_Developer();
            scr_Title = new SCR_Title();
            scr_InGame = new SCR_InGame();
            scr_Loading = new SCR_Loading();
            scr_Pause = new SCR_Pause();
            scr_Selection = new SCR_Selection();
            scr_WinLoss = new SCR_WinLoss();
            scr_HighScores = new SCR_HighScores();
            scr_Credits = new SCR_Credit();
            scr_Index = new SCR_Index();
            scr_levelConfirmation = new SCR_LevelConfirmation();
            scr_User = new Doodle_Defense.GameMaterial.Screens.SCR_User();

            //Screens in screen manager
            Graphics.ScreenManager.ScreenManager.AddScreen(scr_Developer);
            Graphics.ScreenManager.ScreenManager.AddScreen(scr_Title);
            Graphics.ScreenManager.ScreenManager.AddScreen(scr_Loading);
            Graphics.ScreenManager.ScreenManager.AddScreen(scr_InGame);
            Graphics.ScreenManager.ScreenManager.AddScreen(scr_Pause);
            Graphics.ScreenManager.ScreenManager.AddScreen(scr_Selection);
            Graphics.ScreenManager.ScreenManager.AddScreen(scr_WinLoss);
            Graphics.ScreenManager.ScreenManager.AddScreen(scr_HighScores);
            Graphics.ScreenManager.ScreenManager.AddScreen(scr_Credits);
            Graphics.ScreenManager.ScreenManager.AddScreen(scr_Index);
            Graphics.ScreenManager.ScreenManager.AddScreen(scr_levelConfirmation);
            Graphics.ScreenManager.ScreenManager.AddScreen(scr_User);
            // Screens must be added before this call; the developer screen is the first one shown.
            Graphics.ScreenManager.ScreenManager.GoToScreen("DEVELOPER");
            #endregion
            // A tick is 100 ns, so 333333 ticks is about 33.3 ms, which targets roughly 30 updates
            // per second.
            TargetElapsedTime = TimeSpan.FromTicks(333333);
            // With zero sleep the game keeps its loop at full rate while inactive instead of
            // pausing between frames.
            InactiveSleepTime = TimeSpan.Zero;
            Content.RootDirectory = "Content";

            // The ad manager is created, initialized and asked for an ad before content loads;
            // Update then polls it every frame.
            adManager = new DoodleDefenseAndroid.Ads.AdManager();
            adManager.Initialize();
            adManager.LoadAd();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The screen manager is set up before base.Initialize, which in XNA goes on to call
            // LoadContent, so screens are ready when their content loads.
            Graphics.ScreenManager.ScreenManager.Initialize();
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // The shared font is loaded before any screen loads its content, so screens can read
            // font_Sketch.
            font_Sketch = Content.Load<SpriteFont>(@"Font\Sketch");
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Preferences load before the screens so screen content can depend on them.
            Graphics.AssetLoader.LoadGamePreferences();

            //This must be loaded first as it is the first screen shown
            //These are other systems that must be loaded first as they contain useful or necessary game information.
            scr_Developer.LoadScreenContent();
            // Only these screens load content at startup; the in-game, pause, win/loss and level
            // confirmation screens are not loaded here.
            scr_Title.LoadScreenContent();
            scr_Loading.LoadScreenContent();
            scr_Selection.LoadScreenContent();
            scr_HighScores.LoadScreenContent();
            scr_Credits.LoadScreenContent();
            scr_Index.LoadScreenContent();
            scr_User.LoadScreenContent();

            #region Add Sound Resources
            // Each sound path is built as prefix + content path + suffix.
            string android = string.Empty;
            string ogg = string.Empty;
            // Any exception while registering or loading sounds is swallowed, so startup
            // continues; sounds registered before the failure remain registered.
            try
            {
                SoundManager.AddNewSound("AA_Shot", android + @"Audio\SFX\AA_Shot" + ogg);
                SoundManager.AddNewSound("Arrow_Shot", android + @"Audio\SFX\Arrow_Shot" + ogg);
                SoundManager.AddNewSound("Cannon_Hit", android + @"Audio\SFX\Cannon_Hit" + ogg);
                SoundManager.AddNewSound("Cannon_Shot", android + @"Audio\SFX\Cannon_Shot" + ogg);
                SoundManager.AddNewSound("Enemy_Die", android + @"Audio\SFX\Enemy_Die" + ogg);
                SoundManager.AddNewSound("Enemy_Hit", android + @"Audio\SFX\Enemy_Hit" + ogg);
                SoundManager.AddNewSound("Erase", android + @"Audio\SFX\Erase" + ogg);
                SoundManager.AddNewSound("Input_Click", android + @"Audio\SFX\Input_Click" + ogg);
                SoundManager.AddNewSound("Input_Release", android + @"Audio\SFX\Input_Release" + ogg);
                SoundManager.AddNewSound("Loss", android + @"Audio\SFX\Loss" + ogg);
                SoundManager.AddNewSound("LostALife", android + @"Audio\SFX\LostALife" + ogg);
                SoundManager.AddNewSound("Scribble", android + @"Audio\SFX\Scribble" + ogg);
                SoundManager.AddNewSound("Sonic_Shot", android + @"Audio\SFX\Sonic_Shot" + ogg);
                SoundManager.AddNewSound("Victory", android + @"Audio\SFX\Victory" + ogg);
                SoundManager.AddNewSound("WaveStart", android + @"Audio\SFX\WaveStart" + ogg);
                // The key differs from the file name; callers must use the key, not the asset
                // name.
                SoundManager.AddNewSound("HighScoreFalling", android + @"Audio\SFX\sfx_highscore_falling" + ogg);
                SoundManager.AddNewSound("Land_Heavy", android + @"Audio\SFX\sfx_land_heavy" + ogg);
                SoundManager.AddNewSound("Land_Light", android + @"Audio\SFX\sfx_land_light" + ogg);
                // Runs after every sound is registered, so all of them are loaded in one pass.
                SoundManager.LoadContent();

            }
            catch (Exception)
            {
            }
            #endregion
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Input is updated before the screen manager so screens act on this frame's input.
            SoundManager.Update();
            //gets mouse and keyboard input
            Graphics.InputManager.InputManager.Update();
            //updates screen manager, which in turn calls any screen update routines
            Graphics.ScreenManager.ScreenManager.Update(gameTime);

            adManager.Update();

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Cleared to black every frame before the screens draw over it.
            GraphicsDevice.Clear(Color.Black);

            Graphics.ScreenManager.ScreenManager.Draw(gameTime);

            base.Draw(gameTime);
        }
    }
}
