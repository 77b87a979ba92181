/*
 * Runs the end-of-game results screen as a stage machine (INITIALIZE, FADEIN, IDLE, FADEOUT, EXIT)
 * driven by Update. It reads the shared static Statistics, the HighScores singleton and
 * SCR_Selection's chosen level, and shows the run's figures. During IDLE, currentPopUp steps
 * through substeps in a fixed order: the time, lives and waves bonuses are each added to the score
 * with a pop-up, the score is checked against the stored high scores, a name is collected, the
 * score is saved, new-record badges play, star progress is saved, and then the retry, exit and
 * local/global toggle buttons respond. LoadScreenContent must run before Update, because Update
 * uses the buttons, texts and entities it builds, and UnloadScreenContent clears them all.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Graphics.ScreenManager;
using Graphics.ScreenManager.Resolution;
using GameMaterial.Miscellaneous;
using Microsoft.Xna.Framework.Media;
using Graphics.Display;
using Graphics.Display.Buttons;
using Graphics.InputManager;
using Graphics.Animation;
using GameMaterial.Levels;
using GameMaterial.Text_Pop_Up;
using GameMaterial.HighScores;
using GameMaterial.LevelLoader;

using Doodle_Defense;
using DoodleDefenseAndroid.GameMaterial;
                                    
namespace GameMaterial.Screens
{
    /// <summary>
    /// Screen registered under the name "WINLOSS". EXIT sends the player to "SELECTION" or
    /// "LOADING", and FADEIN unloads the "INGAME" screen.
    /// </summary>
    class SCR_WinLoss : Screen
    {
        #region Member Fields
        /// <summary>
        /// Top-level stages of Update, taken in declared order except that EXIT returns to
        /// INITIALIZE.
        /// </summary>
        private enum ScreenStage
        {
            INITIALIZE = 0,

            FADEIN,
            IDLE,
            FADEOUT,
            EXIT
        }
        /// <summary>
        /// Starts at INITIALIZE, the enum's zero value, so the first Update after loading runs the
        /// setup step.
        /// </summary>
        private ScreenStage SS;

        private VirtualKeyboard keyboard;

        private enum Destinations //the order in which the buttons are checked
        {
            RETRY = 0,
            MAINMENU
        }
        private string selectedChoice;
        /// <summary>
        /// Index 0 is retry and index 1 is main menu, matching Destinations; index 2 (MAINMENU + 1)
        /// is the local/global toggle, which Update treats differently when it is released.
        /// </summary>
        private Button[] buttons = new Button[3];

        private AnimatedEntity WinLoseIcon;

        /// <summary>
        /// Value fields for the finished run, filled from Statistics by UpdateValues.
        /// </summary>
        FloatingText ft_lives, ft_waves, ft_timePlayed, ft_score, ft_eneLeaked, ft_eneKilled, ft_goldEarned, ft_totalDmg, ft_avgDPS,
            ft_DMG_Norm, ft_DMG_Fire, ft_DMG_Frost, ft_BurnDMG, ft_FrostDMG, ft_longestPath;
        FloatingText ft_message;
        /// <summary>
        /// Three-row leaderboard: rank, name and score columns, one element per row, filled by
        /// UpdateHSDisplayData.
        /// </summary>
        FloatingText[] ft_HS_name;
        FloatingText[] ft_HS_rank;
        FloatingText[] ft_HS_score;
        /// <summary>
        /// Best-ever marks for the level, shown only in the local view and reset to "--" on every
        /// refresh.
        /// </summary>
        FloatingText ft_top_time, ft_top_dmg, ft_top_dps, ft_top_path;

        /// <summary>
        /// Which leaderboard the right-hand rows show: the local score file or scores fetched
        /// through DBManager.
        /// </summary>
        private enum TOGGLE_TYPES
        {
            LOCAL_ONLY,
            GLOBAL_AND_LOCAL
        };

        /// <summary>
        /// Set to LOCAL_ONLY in LoadScreenContent; change it only through SetToggleButtonTo so that
        /// the display and the button frame stay in step.
        /// </summary>
        private TOGGLE_TYPES _CurrentToggleType;
        /// <summary>
        /// Switches the leaderboard source and updates the toggle button's frame. The list is
        /// refreshed only when the type actually changes, but the frame is set on every call, so
        /// calling it with the current type just redraws the button.
        /// </summary>
        private void SetToggleButtonTo(TOGGLE_TYPES type)
        {
            // Guards against calls after UnloadScreenContent has nulled the toggle button.
            if (buttons == null || buttons[(int)Destinations.MAINMENU + 1] == null)
            {
                return;
            }

            // UpdateVisibleHighScores reads _CurrentToggleType, so the field must be assigned
            // before the refresh runs.
            if (_CurrentToggleType != type)
            {
                if(buttons[(int)Destinations.MAINMENU + 1] != null)
                {
                    _CurrentToggleType = type;
                    UpdateVisibleHighScores();
                }
            }

            if (_CurrentToggleType == TOGGLE_TYPES.LOCAL_ONLY)
            {
                // Sequence cycle 2 is shown for local and cycle 1 for global; the button was built
                // with 2 sequences.
                buttons[(int)Destinations.MAINMENU + 1].SetSequenceCycle(2, Button.ButtonState.UNPRESSED);
            }
            else if(_CurrentToggleType == TOGGLE_TYPES.GLOBAL_AND_LOCAL)
            {
                buttons[(int)Destinations.MAINMENU + 1].SetSequenceCycle(1, Button.ButtonState.UNPRESSED);
            }
        }

        // Star Bar;
        private FloatingText ft_NextStarScore;

        /// <summary>
        /// Yellow bar grown by UpdateStarAnimation; its scale goes from 1 up to 42, the fixed scale
        /// of bgFiller behind it.
        /// </summary>
        private AnimatedEntity starFiller;
        private AnimatedEntity bgFiller;

        /// <summary>
        /// Badges for records broken this run; filled once by UpdateNewRecords and emptied in
        /// UnloadScreenContent.
        /// </summary>
        List<AnimatedEntity> newRecordAEList;

        /// <summary>
        /// Banner that spins in when the run beats the stored best; it is parked off-screen at
        /// (-500,-500) and fully transparent until then.
        /// </summary>
        private AnimatedEntity hsNotification;
        private string hsEntryName;
        /// <summary>
        /// Set once a name is available (keyboard callback, logged-in user or fallback). Stage 4
        /// clears it again so the score is added only once.
        /// </summary>
        private bool wasHSEntered;
        /// <summary>
        /// Keeps stage 3 from opening the keyboard again on later frames while it waits for input.
        /// </summary>
        private bool HSEntryWasBroughtUp;
        /// <summary>
        /// True only when the score beats the first stored score, or when there are no stored
        /// scores; it alone triggers the banner animation.
        /// </summary>
        private bool hsAchieved;
        /// <summary>
        /// True when the score earns a place in the shown list; it decides whether a name is asked
        /// for and whether the score is saved.
        /// </summary>
        private bool hsIsTopScore;
        /// <summary>
        /// Lets UpdateNewRecords build its badges on the first call and only animate them
        /// afterwards; INITIALIZE clears it.
        /// </summary>
        private bool wasNewRecordAnimationStarted;

        private ValuePopUpManager valuePopUpManager;
        /// <summary>
        /// IDLE substep: 0 time bonus, 1 lives bonus, 2 waves bonus and high-score check, 3 name
        /// entry, 4 save score and show records, 5 buttons active.
        /// </summary>
        private int currentPopUp;

        /// <summary>
        /// Bonus points computed in INITIALIZE and added to Statistics.score in IDLE substeps 0 to
        /// 2.
        /// </summary>
        private int bonus_time;
        private int bonus_lives;
        private int bonus_waves;

        private string levelID;
        /// <summary>
        /// Five point thresholds for the current level, copied from LevelLoader.LoadedLevel in
        /// INITIALIZE; starScores[i] is the score needed for star i+1.
        /// </summary>
        private int[] starScores;
        /// <summary>
        /// Number of stars reached so far, from 0 to 5; it also indexes the next threshold in
        /// starScores.
        /// </summary>
        private int starLevel;
        #endregion

        #region Remote Created Highscore Member Fields
        /** If true indicates it is waiting for the global
        ** highscores to be retrieved, false otherwise.
        */
        private bool _WaitingForHighScores = false;
        #endregion // Member Fields

        /********************
        * Virtual Functions *
        ********************/
        #region Virtual Functions
        public SCR_WinLoss() : base("WINLOSS") { }

        /// <summary>
        /// Builds every component and text on the screen and registers it with ScreenComponents or
        /// ScreenStrings, which Draw walks through. The early return keeps a second call from
        /// adding duplicates; UnloadScreenContent clears IsLoaded so a later load can rebuild
        /// everything.
        /// </summary>
        public override void LoadScreenContent()
        {
            if (IsLoaded)
                return;

            #region Initialization
            // Replaced on every load and disposed in UnloadScreenContent. KeyboardCallBack reads
            // the entered name back from it.
            keyboard = new VirtualKeyboard();

            _WaitingForHighScores = false;

            valuePopUpManager = new ValuePopUpManager();
            valuePopUpManager.LoadContent();
            currentPopUp = 0;

            //background
            background = new AnimatedEntity("Artwork\\Screens\\WinLose", 0.5f, false);
            ScreenComponents.Add(background);

            //respective buttons
            buttons[(int)Destinations.RETRY] = new Button(
                Destinations.RETRY.ToString(),
                "Artwork\\Buttons\\WinLoss\\Btn_Retry",
             new Vector2(17, 17), 1, 2, 0.1f);

            // The "+ 0" sits beside the "+ 1" below, so that the toggle button's slot reads as
            // MAINMENU + 1 = 2.
            buttons[(int)Destinations.MAINMENU + 0] = new Button(
                Destinations.MAINMENU.ToString(),
                "Artwork\\Buttons\\WinLoss\\Btn_Exit",
                new Vector2(395, 17), 1, 2, 0.1f);


            // Toggle button with 2 sequences; SetToggleButtonTo picks which one is shown.
            buttons[(int)Destinations.MAINMENU + 1] = new Button(
                "CHANGETYPE",
                "Artwork\\Buttons\\HighScores\\changetype",
                new Vector2(400, 400), 2, 2, 0.1f);

            // Initialize buttons
            foreach (Button button in buttons)
            {
                ScreenComponents.Add(button);
            }

            // The leaderboard starts in local view on each load. The button's frame is not set
            // here, so it keeps whatever the Button constructor gives it until the first toggle.
            _CurrentToggleType = TOGGLE_TYPES.LOCAL_ONLY;

            // Two frames: frame 0 is shown for a win and frame 1 for a loss, chosen in INITIALIZE.
            WinLoseIcon = new AnimatedEntity("Artwork\\Screens\\Miscellaneous\\WinLoseIcon", 1, 2, 0, 0, false);
            WinLoseIcon.position = new Vector2(101, 11);
            ScreenComponents.Add(WinLoseIcon);
            #endregion

            #region HighScore notifier ingame

            hsAchieved = false;
            hsIsTopScore = false;
            // Start values for the spin-in: rotation 3.49 and scale 2.0. UpdateHighScoreAnimation
            // turns it until past 6.63 and shrinks it below 0.75.
            hsNotification = new AnimatedEntity("Artwork\\Screens\\Miscellaneous\\HighScoreNotification", 1, 1, 0, 0, true);
            hsNotification.rotation = 3.49f;
            hsNotification.scale = 2.0f;

            hsNotification.position = new Vector2(-500, -500);

            // All four channels are set to zero, not just alpha, so the banner is invisible under
            // alpha blending until the fade raises them together.
            hsNotification.curColor.A = hsNotification.curColor.B = hsNotification.curColor.G = hsNotification.curColor.R = Convert.ToByte(0);
            ScreenComponents.Add(hsNotification);
            #endregion

            #region Define the display values
            // One rectangle is reused as a cursor: each text gets a copy of its current value, and
            // Y is then stepped down for the next row.
            Rectangle myBound = new Rectangle(197, 125, 300, 90);

            //FLOATING TEXT DEFINITION----------------------------------------------------
            ft_score =      new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1.5f);
            // Gaps of 20 separate rows in a group, and larger gaps of 31 to 35 start a new group;
            // for example, ft_timePlayed sits at Y 160 and ft_lives at 180.
            myBound.Y += 35;

            ft_timePlayed = new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            myBound.Y += 20;

            ft_lives =      new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            myBound.Y += 20;

            ft_waves =      new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            myBound.Y += 31;

            ft_totalDmg =   new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            myBound.Y += 20;

            ft_avgDPS =     new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            myBound.Y += 32;

            ft_eneKilled =  new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            myBound.Y += 20;

            ft_eneLeaked =  new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            myBound.Y += 32;

            ft_goldEarned = new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            myBound.Y += 20;

            ft_longestPath =new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);

            // The per-type damage lines move to a second column at (566, 374), each 17 pixels
            // below the one before.
            myBound.X = 566;
            myBound.Y = 374;

            ft_DMG_Norm =    new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Gray, 0.1f, 1f);
            myBound.Y += 17;
            ft_DMG_Fire =    new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Red, 0.1f, 1f);
            myBound.Y += 17;
            ft_DMG_Frost =   new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Blue, 0.1f, 1f);

            myBound.X = 632;
            myBound.Y = 434;

            ft_BurnDMG =   new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            myBound.Y += 17;
            ft_FrostDMG =  new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            //-----------------------------------------------------------------------------------------------

            //FloatingText for leaderboard positions
            ft_HS_name = new FloatingText[3];
            ft_HS_rank = new FloatingText[3];
            ft_HS_score = new FloatingText[3];

            // Leaderboard rows start at Y 110 and are 25 apart, so the three rows sit at 110, 135
            // and 160.
            myBound.Y = 110; // Y-startpos

            // Fill each row with a rank, name and a score value
            for (int i = 0; i < 3; i++)
            {
                // X and Width are reset on every pass because the name and score columns move the
                // cursor right within the row.
                myBound.Width = 34;
                myBound.X = 496; // X-startpos

                ft_HS_rank[i] = new FloatingText(FloatingText.Alignment.MIDDLE, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);

                myBound.X = 534; // Move
                myBound.Width = 117;

                ft_HS_name[i] = new FloatingText(FloatingText.Alignment.MIDDLE, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);

                myBound.Width = 123;
                myBound.X = 655; // Move

                ft_HS_score[i] = new FloatingText(FloatingText.Alignment.MIDDLE, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);

                myBound.Y += 25;
            }

            myBound.X = 625;
            myBound.Y = 275;
            myBound.Width = 200;
            myBound.Height = 20;

            ft_top_time = new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            myBound.Y += 17;
            ft_top_dmg = new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            myBound.Y += 17;
            ft_top_dps = new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            myBound.Y += 17;
            ft_top_path = new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);

            #region Star Bar Star Score Number
            //^^^^^^^^^^^^ Star Bar;
            myBound.X = 620;
            myBound.Width = 250;
            myBound.Y = 234;
            ft_NextStarScore = new FloatingText(FloatingText.Alignment.LEFT, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            // Shows the next star threshold, or "MAXED OUT" once starLevel reaches 5.
            ScreenStrings.Add(ft_NextStarScore);
            #endregion

            #region "You have failed" message
            // Fresh rectangle for the full-width status line at the bottom left. It is used for
            // the upload and retrieval notices, and INITIALIZE clears it.
            myBound = new Rectangle(5, 440, 470, 32);
            ft_message = new FloatingText(FloatingText.Alignment.MIDDLE, myBound, Game1.font_Sketch, Color.Black, 0.1f, 1f);
            ScreenStrings.Add(ft_message);
            #endregion

            //Star Bar;
            bgFiller = new AnimatedEntity("Artwork\\Plain", 0.6f, false);
            // Both bars use the plain texture and differ by colour and scale; they start at the
            // same position so the yellow one grows over the background.
            starFiller = new AnimatedEntity("Artwork\\Plain", 0.55f, false);
            starFiller.fullColor = Color.Yellow;

            bgFiller.position = new Vector2(548, 200);
            // 42 is the value starFiller.scale reaches at five stars (34 * 5 / 4 in integer
            // maths).
            bgFiller.scale = 42;
            starFiller.position = new Vector2(548, 200);
            ScreenComponents.Add(starFiller);
            ScreenComponents.Add(bgFiller);

            ScreenStrings.Add(ft_lives);
            ScreenStrings.Add(ft_waves);
            ScreenStrings.Add(ft_timePlayed);
            ScreenStrings.Add(ft_score);
            ScreenStrings.Add(ft_eneLeaked);
            ScreenStrings.Add(ft_eneKilled);
            ScreenStrings.Add(ft_goldEarned);
            ScreenStrings.Add(ft_totalDmg);
            ScreenStrings.Add(ft_avgDPS);

            ScreenStrings.Add(ft_DMG_Norm);
            ScreenStrings.Add(ft_DMG_Fire);
            ScreenStrings.Add(ft_DMG_Frost);

            ScreenStrings.Add(ft_BurnDMG);
            ScreenStrings.Add(ft_FrostDMG);
            ScreenStrings.Add(ft_longestPath);

            for (int i = 0; i < 3; i++)
            {
                ScreenStrings.Add(ft_HS_name[i]);
                ScreenStrings.Add(ft_HS_score[i]);
                ScreenStrings.Add(ft_HS_rank[i]);
            }

            ScreenStrings.Add(ft_top_time);
            ScreenStrings.Add(ft_top_dmg);
            ScreenStrings.Add(ft_top_dps);
            ScreenStrings.Add(ft_top_path);
            //^^^^^^^^^^^^ Star Bar;

            this.newRecordAEList = new List<AnimatedEntity>();
            #endregion

            #region Define the star scores
            // Filled on each INITIALIZE from the loaded level, so the values here are only
            // placeholders until then.
            starScores = new int[5];
            #endregion

            base.LoadScreenContent();
        }
        /// <summary>
        /// Removes and nulls everything LoadScreenContent created, so the next LoadScreenContent
        /// starts fresh. IsLoaded is cleared first so that the load guard lets a rebuild through.
        /// </summary>
        public override void UnloadScreenContent()
        {
            IsLoaded = false;

            #region Dispose
            if (keyboard != null)
            {
                keyboard.Dispose();
                keyboard = null;
            }

            // ScreenStrings is passed in because IDLE added each bonus pop-up's text to it.
            this.valuePopUpManager.UnloadContent(ScreenStrings);
            valuePopUpManager = null;

            //background
            ScreenComponents.Remove(this.background);
            this.background = null;

            //buttons
            foreach (Button button in buttons)
            {
                ScreenComponents.Remove(button);
            }
            // Array slots are nulled rather than the array itself, because LoadScreenContent
            // refills the same three-element array.
            buttons[0] = null;
            buttons[1] = null;
            buttons[2] = null;

            ScreenComponents.Remove(this.WinLoseIcon);
            WinLoseIcon = null;

            ScreenComponents.Remove(hsNotification);
            hsNotification = null;
            hsAchieved = false;
            wasHSEntered = false;

            #endregion

            #region Clear out all values
            ScreenStrings.Remove(this.ft_lives);
            ScreenStrings.Remove(this.ft_waves);
            ScreenStrings.Remove(this.ft_timePlayed);
            ScreenStrings.Remove(this.ft_score);
            ScreenStrings.Remove(this.ft_eneLeaked);
            ScreenStrings.Remove(this.ft_eneKilled);
            ScreenStrings.Remove(this.ft_goldEarned);
            ScreenStrings.Remove(this.ft_totalDmg);
            ScreenStrings.Remove(this.ft_avgDPS);

            ScreenStrings.Remove(this.ft_DMG_Norm);
            ScreenStrings.Remove(this.ft_DMG_Fire);
            ScreenStrings.Remove(this.ft_DMG_Frost);

            ScreenStrings.Remove(this.ft_BurnDMG);
            ScreenStrings.Remove(this.ft_FrostDMG);

            ScreenStrings.Remove(this.ft_message);
            ScreenStrings.Remove(this.ft_longestPath);

            for(int i = 0; i < 3; i++)
            {
                ScreenStrings.Remove(ft_HS_rank[i]);
                ft_HS_rank[i] = null;
                ScreenStrings.Remove(ft_HS_name[i]);
                ft_HS_name[i] = null;
                ScreenStrings.Remove(ft_HS_score[i]);
                ft_HS_score[i] = null;
            }

            ft_HS_rank = null;
            ft_HS_name = null;
            ft_HS_score = null;

            ScreenStrings.Remove(this.ft_top_time);
            ScreenStrings.Remove(this.ft_top_dmg);
            ScreenStrings.Remove(this.ft_top_dps);
            ScreenStrings.Remove(this.ft_top_path);

            ScreenStrings.Remove(this.ft_NextStarScore);
            ScreenComponents.Remove(this.starFiller);
            ScreenComponents.Remove(this.bgFiller);

            this.ft_score =     null;
            this.ft_timePlayed = null;
            this.ft_lives =     null;
            this.ft_waves =     null;
            this.ft_totalDmg =  null;
            this.ft_avgDPS =    null;
            this.ft_eneKilled = null;
            this.ft_eneLeaked = null;
            this.ft_goldEarned = null;
            this.ft_longestPath = null;

            this.ft_message =   null;

            this.ft_DMG_Norm = null;
            this.ft_DMG_Fire = null;
            this.ft_DMG_Frost = null;

            this.ft_BurnDMG = null;
            this.ft_FrostDMG = null;

            this.ft_top_time = null;
            this.ft_top_dmg = null;
            this.ft_top_dps = null;
            this.ft_top_path = null;

            this.ft_NextStarScore = null;
            this.starFiller = null;
            this.bgFiller = null;

            // The list is walked backwards so that RemoveAt never shifts an element that has not
            // been visited yet.
            for (int i = this.newRecordAEList.Count - 1; i >= 0; i--)
            {
                ScreenComponents.Remove(this.newRecordAEList[i]);
                this.newRecordAEList[i] = null;
                this.newRecordAEList.RemoveAt(i);
            }

            this.newRecordAEList = null;

            this.starScores = null;
            #endregion
            base.UnloadScreenContent();
        }
        /// <summary>
        /// Advances one stage per frame. INITIALIZE runs once per visit, FADEIN and FADEOUT repeat
        /// until the base transition reports it is done, and IDLE runs the bonus, high-score and
        /// button substeps selected by currentPopUp.
        /// </summary>
        public override void Update()
        {
            switch (SS)
            {
                case ScreenStage.INITIALIZE:

                    // Hide text
                    ft_message.Text = string.Empty; // Hide the message

                    //reset inputs
                    InputManager.ResetInputInfo();
                    // Cleared so that EXIT cannot act on the previous visit's choice.
                    selectedChoice = null;

                    //reset buttons
                    foreach (Button button in buttons)
                    {
                        // Puts every button back to its unpressed frame, in case it was left
                        // pressed when the screen was last left.
                        button.ChangeState(false);
                        button.isPressed = false;
                    }

                    //make the screen visible
                    this.Visible = true;

                    //make sure we start new animation
                    this.wasNewRecordAnimationStarted = false;

                    //Update the value of all the fields
                    this.UpdateValues();
                    // It counts as a loss only when lives are gone and waves_max is not -1; with
                    // waves_max of -1 the icon always shows the win frame.
                    if (Statistics.lives <= 0 && Statistics.waves_max != -1)
                    {
                        //loss
                        this.WinLoseIcon.currentFrame = 1;
                    }
                    else
                    {
                        //win
                        this.WinLoseIcon.currentFrame = 0;
                    }

                    // Win with a wave limit: the time bonus is 4 points per second left under
                    // max_timeBonus, with time in 30-per-second ticks. For example, a limit of
                    // 9000 and 6000 played gives 3000 / 30 * 4 = 400. Lives give 50 points each
                    // and waves 30 each.
                    if (this.WinLoseIcon.currentFrame == 0 && Statistics.waves_max != -1)
                    {
                        this.bonus_time = (Statistics.max_timeBonus - Statistics.timePlayed) / 30 * 4;

                        if (this.bonus_time < 0)
                        {
                            bonus_time = 0;
                        }

                        bonus_lives = Statistics.lives * 50;
                        bonus_waves = Statistics.waves_cur * 30;
                    }
                    else
                    {
                        this.bonus_time = 0;
                        this.bonus_lives = 0;
                        // Loss, or no wave limit: only waves count, less two, at 30 each. For
                        // example, 5 waves give 90, and 1 wave gives -30, which is clamped to 0.
                        this.bonus_waves = (Statistics.waves_cur-2) * 30;

                        if (bonus_waves < 0)
                            bonus_waves = 0;
                    }
                    // Hides the banner again in case the previous visit left it on screen.
                    hsNotification.position = new Vector2(-500, -500);

                    hsNotification.curColor.A = hsNotification.curColor.B = hsNotification.curColor.G = hsNotification.curColor.R = Convert.ToByte(0);

                    //StarBar
                    this.levelID = SCR_Selection.SelectedLevelID; //Current id
                    // Each of the 5 thresholds is copied from LevelLoader.LoadedLevel, so a level
                    // must still be loaded at this point.
                    for (int i = 0; i < 5; i++ )
                        starScores[i] = LevelLoader.LevelLoader.LoadedLevel.StarScores[i]; // Get scores from current loaded level

                    starFiller.scale = 1;
                    this.starLevel = 0;

                    // starFiller is reset to scale 1 and starLevel to 0 just above, so
                    // UpdateStarAnimation counts the stars again from the first threshold.
                    SS = ScreenStage.FADEIN;
                    break;
                case ScreenStage.FADEIN:
                    // Fades in towards fullColor; on completion the finished game's screen is
                    // unloaded, and the banner is made transparent once more.
                    if (this.TransitionComponents(11, fullColor, true))
                    {
                        //delete the level from load-memory
                        SS = ScreenStage.IDLE;
                        Graphics.ScreenManager.ScreenManager.UnLoadScreen("INGAME");

                        hsNotification.curColor.A = hsNotification.curColor.B = hsNotification.curColor.G = hsNotification.curColor.R = Convert.ToByte(0);
                    }
                    break;
                case ScreenStage.IDLE:

                    // The high-score singleton is updated on every IDLE frame, so pending work it
                    // handles can progress while this screen waits.
                    HighScores.HighScores.GetInstance().Update();
                    this.valuePopUpManager.Update();

                    // Each substep waits until no pop-up is still animating, so the time, lives
                    // and waves bonuses appear one after another and not all at once.
                    if (currentPopUp == 0 && !this.valuePopUpManager.hasUpdatingPopUp())
                    {
                        // The bonus joins the score at once and the score text jumps; the pop-up
                        // below only animates the bonus beside its stat.
                        Statistics.score += this.bonus_time;
                        this.ft_score.Text = Statistics.score.ToString();

                        Rectangle pos;
                        pos = new Rectangle();

                        pos.X = 200;
                        pos.Y = this.ft_timePlayed.boundingBox.Y;
                        pos.Width = this.ft_timePlayed.boundingBox.Width;
                        pos.Height = this.ft_timePlayed.boundingBox.Height;

                        // With waves_max of -1 the time and lives bonuses are 0, so no pop-up is
                        // shown for them.
                        if (Statistics.waves_max != -1)
                        {
                            valuePopUpManager.CreateNewPopUp(pos, this.bonus_time, 30, Color.Black, true, true, false);
                            // The newest pop-up is added to ScreenStrings so that Draw renders it
                            // along with the fixed texts.
                            ScreenStrings.Add(valuePopUpManager.getLastActivePopUp());
                        }

                        // Called after every bonus so the star bar fills step by step as the score
                        // rises.
                        UpdateStarAnimation();
                        this.currentPopUp = 1;
                    }
                    else if (currentPopUp == 1 && !this.valuePopUpManager.hasUpdatingPopUp())
                    {
                        Statistics.score += this.bonus_lives;
                        this.ft_score.Text = Statistics.score.ToString();

                        Rectangle pos;
                        pos = new Rectangle();

                        pos.X = 200;
                        pos.Y = this.ft_lives.boundingBox.Y;
                        pos.Width = this.ft_lives.boundingBox.Width;
                        pos.Height = this.ft_lives.boundingBox.Height;

                        if (Statistics.waves_max != -1)
                        {
                            valuePopUpManager.CreateNewPopUp(pos, this.bonus_lives, 30, Color.Black, true, true, false);
                            ScreenStrings.Add(valuePopUpManager.getLastActivePopUp());
                        }

                        UpdateStarAnimation();
                        this.currentPopUp = 2;
                    }
                    else if (currentPopUp == 2 && !this.valuePopUpManager.hasUpdatingPopUp())
                    {
                        // Cleared here so that stage 3 can open name entry once for this result.
                        HSEntryWasBroughtUp = false;
                        Statistics.score += this.bonus_waves;
                        this.ft_score.Text = Statistics.score.ToString();
                        Rectangle pos;
                        pos = new Rectangle();

                        pos.X = 200;
                        pos.Y = this.ft_waves.boundingBox.Y;
                        pos.Width = this.ft_waves.boundingBox.Width;
                        pos.Height = this.ft_waves.boundingBox.Height;

                        // The waves pop-up is made without a waves_max check, because bonus_waves
                        // can be non-zero in every mode.
                        valuePopUpManager.CreateNewPopUp(pos, this.bonus_waves, 30, Color.Black, true, true, false);
                        ScreenStrings.Add(valuePopUpManager.getLastActivePopUp());
                        int scoreAmountShown;

                        scoreAmountShown = HighScores.HighScores.GetInstance().smallScoreCount;

                        List<ScoreData> scores = new List<ScoreData>();
                        // If the file cannot be opened, scores stays the empty list, and the run
                        // is then handled as the first score for the level.
                        if (HighScores.HighScores.GetInstance().OpenAndLoadFile())
                        {
                            scores = HighScores.HighScores.GetInstance().GetHSDataForMode(SCR_Selection.SelectedLevelID.ToString());
                            HighScores.HighScores.GetInstance().CloseAndUnloadFile();
                        }

                        if (scores != null && scores.Count != 0)
                        {
                            // Only beating the first stored entry raises the banner; for example,
                            // stored 900, 700, 500 and a new score of 950 sets hsAchieved, but a
                            // score of 800 does not.
                            if (scores[0].score < Statistics.score)
                            {
                                hsAchieved = true;
                                hsIsTopScore = true;
                                hsNotification.position = new Vector2(400, 150);
                                Audio.SoundManager.PlaySound("HighScoreFalling");
                            }
                            else
                            {
                                hsAchieved = false;
                            }

                            // Level IDs of three characters or fewer use smallScoreCount and
                            // longer IDs use largeScoreCount; the same length rule decides below
                            // whether stars are saved.
                            scoreAmountShown = SCR_Selection.SelectedLevelID.ToString().Length <= 3 ? HighScores.HighScores.GetInstance().smallScoreCount : HighScores.HighScores.GetInstance().largeScoreCount;

                            // A list not yet full accepts any score; for example, with 10 places
                            // and 4 stored entries, this run qualifies whatever its score.
                            if (scores.Count < scoreAmountShown)
                            {
                                hsIsTopScore = true;
                            }
                            else
                            {
                                // The score qualifies if it beats any entry in the first
                                // scoreAmountShown places; entries further down are ignored.
                                for (int i = 0; i < scores.Count; i++)
                                {
                                    if (Statistics.score > scores[i].score && i < scoreAmountShown)
                                    {
                                        hsIsTopScore = true;
                                    }
                                }
                            }

                        }
                        else if(scores == null || scores.Count == 0)
                        {
                            // No level entry exists at all, this is the first score
                            hsAchieved = true;
                            // Empty history: the run is both the best and a top score, so the
                            // banner is placed, but no sound is played on this path.
                            hsIsTopScore = true;
                            hsNotification.position = new Vector2(400, 150);
                        }

                        // Substep 3 asks for a name and substep 4 saves the score. A run that does
                        // not qualify skips straight to showing the lists.
                        if (hsIsTopScore == true)
                        {
                            // Continue to name text entry
                            this.currentPopUp = 3;
                        }
                        else
                        {
                            // Skip to displaying high scores
                            this.currentPopUp = 4;
                        }

                        UpdateStarAnimation();

                    }
                    else if (currentPopUp == 3 && !valuePopUpManager.hasUpdatingPopUp() && UpdateHighScoreAnimation())
                    {
                        // Substep 3 is only entered after UpdateHighScoreAnimation returns true,
                        // which it does at once when no banner is shown.
                        string keyboardMessage = "Top Score Achieved!";
                        string descriptionMessage = "Enter your name, nickname, or initials:";

                        if ((hsIsTopScore == true) && (HSEntryWasBroughtUp == false))
                        {
                            // A logged-in user's name is used without opening the keyboard.
                            if(Doodle_Defense.GameMaterial.User.LoggedInUser != null)
                            {
                                HSEntryWasBroughtUp = true;
                                wasHSEntered = true;
                                hsEntryName = Doodle_Defense.GameMaterial.User.LoggedInUser.UserName;
                            }
                            else
                            {
                                // If ShowKeyBoard returns false, the current time as "HH:mm" is
                                // used as the name; otherwise KeyboardCallBack supplies the name
                                // later and sets wasHSEntered.
                                if(!keyboard.ShowKeyBoard(KeyboardCallBack, keyboardMessage, descriptionMessage, string.Empty, descriptionMessage))
                                {
                                    wasHSEntered = true;
                                    hsEntryName = DateTime.Now.ToString("HH:mm");
                                }

                                // Set even when the keyboard is still open, so later frames only
                                // wait for wasHSEntered.
                                HSEntryWasBroughtUp = true;
                            }
                        }

                        if ((hsIsTopScore == true) && (wasHSEntered == true))
                        {
                            currentPopUp = 4;
                            // Names are normalised before saving: an empty or null name becomes
                            // "BLANK", and a longer one is cut to its first 16 characters, so a
                            // 20-character name keeps only its first 16.
                            if (hsEntryName == null || hsEntryName.Length < 1)
                            {
                                hsEntryName = "BLANK";
                            }
                            else if (hsEntryName.Length > 16) // Maximum length of score name is 16
                            {
                                hsEntryName = hsEntryName.Remove(16);
                            }
                        }

                        // A run that does not qualify needs no name, so it moves straight to
                        // substep 4.
                        if (hsIsTopScore == false)
                        {
                            currentPopUp = 4;
                            wasHSEntered = true;
                        }
                    }
                    else if (currentPopUp == 4)
                    {
                        // Only enter score when it has been emtered, or not top score
                        if ((hsIsTopScore) && (wasHSEntered))
                        {
                            // Cleared before saving so that later frames in substep 4 do not add
                            // the same score again.
                            wasHSEntered = false;
                            //Top Score now inccuring resource waiting while adding new score. take care
                            // not to wait fore other resources while looping and always allways have proper time out logic
                            if(HighScores.HighScores.GetInstance().OpenAndLoadFile())
                            {
                                // The stored entry takes the final score, including all bonuses,
                                // and the run's time, damage, DPS and path. DoneUploadingHighScore
                                // is passed as the callback for when the upload finishes.
                                bool uploadHighScoreStarted = HighScores.HighScores.GetInstance().AddNewHighScore(new ScoreData(hsEntryName, Statistics.score, Statistics.timePlayed, Statistics.totalDmg, Statistics.avgDPS, Statistics.longestPath, -1, 0), SCR_Selection.SelectedLevelID.ToString(), DoneUploadingHighScore);
                                if(uploadHighScoreStarted == true)
                                {
                                    ft_message.Text = "Uploading highscores... Please wait";
                                }
                            }

                            // Closed whether or not the open succeeded.
                            HighScores.HighScores.GetInstance().CloseAndUnloadFile();
                        }
                        else if (!hsIsTopScore)
                        {
                            // When nothing was saved, the completion handler is run directly.
                            // Substep 4 repeats every frame until the records finish, but
                            // _WaitingForHighScores stops a second global request from starting.
                            DoneUploadingHighScore(true);
                        }

                        // Refreshes the visible list every frame of substep 4, so a freshly saved
                        // local score shows up.
                        UpdateVisibleHighScores();

                        // UpdateNewRecords returns false on its first call and while badges are
                        // still animating, so stars are saved only once, after the animations end.
                        if (UpdateNewRecords())
                        {
                            #region Add Stars
                            // Only level IDs of three characters or fewer keep star progress.
                            if (SCR_Selection.SelectedLevelID.Length <= 3)
                            {
                                bool changed = false;
                                foreach (LevelProgression level in SCR_Selection.StarProgress)
                                {
                                    if (level.ID == levelID)
                                    {
                                        // No change when the level already holds 5 stars or this
                                        // run reached no more stars than before.
                                        if (level.achievedStars == 5)
                                            break;
                                        if (starLevel <= level.achievedStars)
                                            break;

                                        // Only the new stars are added to the total; for example,
                                        // 2 stars held and starLevel 4 adds 2 to totalStars and
                                        // stores 4.
                                        LevelProgression.totalStars += starLevel - level.achievedStars;
                                        level.achievedStars = starLevel;
                                        changed = true;
                                        break;
                                    }
                                }

                                // Save it to file
                                if (changed == true)
                                {
                                    LevelProgression.SaveLevelProgression(SCR_Selection.StarProgress);
                                }
                            }
                            #endregion
                            // Substep 5 makes the buttons below respond; nothing sets currentPopUp
                            // back from 5 within Update.
                            currentPopUp = 5;
                        }
                    }

                    //if in final-stage, perform the following check on the buttons to check which one was pressed, if any---|
                    if (currentPopUp == 5)
                    {
                        //check input
                        int i = 0;
                        // i tracks each button's array index, because the toggle at index 2 acts
                        // on release and does not leave the screen.
                        foreach (Button button in buttons)
                        {
                            // The first button under the touch claims the input through
                            // InputResolved, so one touch acts on one button only.
                            if (button.boundingBox.Contains(InputManager.touchLocation) && !InputManager.InputResolved)
                            {
                                InputManager.InputResolved = true;
                                if (InputManager.IsPressed)
                                {
                                    if (!button.isPressed)
                                    {
                                        // Press only changes the frame; the action happens when
                                        // the touch is released over the same button.
                                        button.ChangeState(true);
                                    }
                                }
                                else if (InputManager.IsReleased)
                                {
                                    /* The toggle button is the last button in the list (index 2).
                                     * It switches between local and global high scores
                                     * instead of leaving the screen. */
                                    if (i == 2)
                                    {
                                        // Each release flips between local and global;
                                        // SetToggleButtonTo refreshes the list and the button
                                        // frame.
                                        if (_CurrentToggleType == TOGGLE_TYPES.GLOBAL_AND_LOCAL)
                                        {
                                            SetToggleButtonTo(TOGGLE_TYPES.LOCAL_ONLY);
                                        }
                                        else
                                        {
                                            SetToggleButtonTo(TOGGLE_TYPES.GLOBAL_AND_LOCAL);
                                        }
                                    }
                                    else
                                    {
                                        // The button ID equals the Destinations name given at
                                        // construction, which EXIT compares against.
                                        selectedChoice = button.ID;
                                        this.SS = ScreenStage.FADEOUT;
                                    }
                                }
                            }
                            else
                            {
                                // A button the touch is not over is released visually, so dragging
                                // off a pressed button cancels it.
                                if (button.isPressed)
                                    button.ChangeState(false);
                            }
                            i++;
                        }

                        // Return to main menu on the back button
                        if (Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                        {
                            // The back button is handled the same way as pressing main menu.
                            InputManager.InputResolved = true;
                            this.SS = ScreenStage.FADEOUT;
                            this.selectedChoice = Destinations.MAINMENU.ToString();
                        }
                    }

                    break;
                case ScreenStage.FADEOUT:
                    // Fades to black, then moves to EXIT on the next frame.
                    if (this.TransitionComponents(11, Color.Black, false))
                    {
                        SS = ScreenStage.EXIT;
                    }
                    break;
                case ScreenStage.EXIT:
                {
                    // The banner is parked off-screen so it does not show during the next visit's
                    // fade-in.
                    hsNotification.position.X = hsNotification.position.Y = -500;

                    //decide where to go
                    if (selectedChoice == Destinations.MAINMENU.ToString())
                    {
                        // Main menu goes to "SELECTION" and retry goes to "LOADING"; with no
                        // choice set, the screen only resets.
                        ScreenManager.GoToScreen("SELECTION");
                    }
                    else if (selectedChoice == Destinations.RETRY.ToString())
                    {
                        ScreenManager.GoToScreen("LOADING");
                    }
                    // Sets up the next visit to this screen to run INITIALIZE again.
                    SS = ScreenStage.INITIALIZE;
                }
                    break;
            }
            base.Update();
        }
        #endregion



        /// <summary>
        /// Completion handler for saving a score, also called directly when nothing was saved. It
        /// clears the status line and, in global view, starts fetching the top 3 scores unless a
        /// fetch is already pending.
        /// </summary>
        void DoneUploadingHighScore(bool val)
        {
            try
            {
                if (ft_message != null)
                {
                    ft_message.Text = string.Empty;
                    // _WaitingForHighScores keeps requests from piling up;
                    // GetNewHighScoresCallback clears it when the results arrive.
                    if (_WaitingForHighScores == false && _CurrentToggleType == TOGGLE_TYPES.GLOBAL_AND_LOCAL)
                    {
                        // The arguments ask for the selected level's scores, 3 entries from offset
                        // 0, matching the three display rows.
                        if (Doodle_Defense.DBManager.DBTryGetHighScores(SCR_Selection.SelectedLevelID.ToString(), 3, 0, this.GetNewHighScoresCallback))
                        {
                            _WaitingForHighScores = true;
                            ft_message.Text = "Retrieving global scores...";
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the request clears the waiting flag, so a later refresh or
                // toggle can try again.
                _WaitingForHighScores = false;
            }
        }

        /// <summary>
        /// Keyboard completion: it marks the name as entered so that substep 3 can go on, and takes
        /// the text that HideKeyBoard returns as the name.
        /// </summary>
        void KeyboardCallBack()
        {
            wasHSEntered = true;

            hsEntryName = keyboard.HideKeyBoard();
        }

        public override void Draw()
        {
            #region draw everything
            // BackToFront sorting makes each item's layer depth set the draw order, whatever order
            // the lists are in; globalTransformation scales the screen's fixed coordinates to the
            // display.
            spritebatch.Begin(
                SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null,
                Resolutions.rasterizerState, null,
                Resolutions.globalTransformation);

            // Draw all screen components
            foreach (AnimatedEntity animation in this.ScreenComponents)
            {
                // Each entity draws the source rectangle of its current frame, which is how the
                // win/loss icon and button states swap images.
                spritebatch.Draw(animation.texture,
                    position: animation.position,
                    sourceRectangle: animation.frames[animation.currentFrame].image,
                    color: animation.curColor,
                    rotation: animation.rotation,
                    origin: animation.origin,
                    scale: animation.scale,
                    effects: SpriteEffects.None,
                    layerDepth: animation.depth);
            }

            // Draw all screen strings
            foreach (FloatingText text in this.ScreenStrings)
            {

                // Text is drawn at its position plus offset; the rotation and origin are fixed, so
                // texts never rotate.
                spritebatch.DrawString(
                    spriteFont: text.font,
                    text: text.Text,
                    position: text.position + text.offset,
                    color: text.curColor,
                    rotation: 0.0f,
                    origin: Vector2.Zero,
                    scale: text.scale,
                    effects: SpriteEffects.None,
                    layerDepth: text.depth
                    );
            }

            spritebatch.End();
            #endregion

            base.Draw();
        }

        /*******************
        * custom functions *
        *******************/
        #region custom functions

        private void UpdateValues()
        {
            //update range-values, so they dont get overwritten
            Statistics.rnd_end = Statistics.timePlayed;

            //update dps
            if ((Statistics.timePlayed - Statistics.firstcontact) / 30 != 0)
            {
                // Finalises the run statistics and fills every value field, then refreshes the
                // leaderboard. Time is counted in ticks at 30 per second, and average DPS uses
                // whole seconds since first contact: 6000 damage over 3000 ticks is 100 seconds,
                // giving 60.
                Statistics.avgDPS = Statistics                .totalDmg / ((Statistics.timePlayed - Statistics.firstcontact) / 30);
            }
            else
            {
                // Under 30 ticks the whole-second divisor is 0, so the total damage itself is used
                // and no division by zero happens.
                Statistics.avgDPS = Statistics.totalDmg;
            }

            //update dps for this round
            if ((Statistics.rnd_end - Statistics.rnd_start) / 30 != 0)
            {
                // The same calculation for the round, using rnd_start up to the rnd_end just set
                // to timePlayed.
                Statistics.avgDPSThisRound = Statistics.rnd_dmg / ((Statistics.rnd_end - Statistics.rnd_start) / 30);
            }
            else
            {
                Statistics.avgDPSThisRound = Statistics.rnd_dmg;
            }

            //Calculate Commulative Path Difficulty to decide new highscore
            foreach (Path_Finding.Pathing path in GameController.waveManager.pathing)
            {
                // The shortest path is worked out again for every path the wave manager holds, and
                // gridLength keeps the largest node count less two, so it never shrinks.
                path.FindPath(path.GridPointStart, path.GridPointEnd, true); //find the shortest path
                if (path.pathNodeCount - 2 > Statistics.gridLength)
                {
                    Statistics.gridLength = path.pathNodeCount - 2; //save the largest Node count
                }
            }

            //and display them
            this.ft_lives.Text =      Statistics.lives.ToString();
            if (Statistics.waves_max != -1)
            {
                this.ft_waves.Text = Statistics.waves_cur.ToString() + "/" + Statistics.waves_max.ToString();
            }
            else
            {
                this.ft_waves.Text = Statistics.waves_cur.ToString();
            }

            // Minutes come from 1800 ticks and seconds from the remainder over 30. For example,
            // 2250 ticks gives 1 minute and 450 / 30 = 15 seconds, shown as "1:15", and 5 seconds
            // is padded to "05".
            int seconds = (Statistics.timePlayed % 1800) / 30;
            string tempStr;

            if (seconds < 10)
            {
                tempStr = "0" + seconds.ToString();
            }
            else
            {
                tempStr = seconds.ToString();
            }

            this.ft_timePlayed.Text = (Statistics.timePlayed / 1800).ToString() + ":" + tempStr;

            this.ft_score.Text = Statistics.score.ToString();
            this.ft_eneLeaked.Text = Statistics.eneLeaked.ToString();
            this.ft_eneKilled.Text = Statistics.eneKilled.ToString();
            this.ft_goldEarned.Text = Statistics.goldEarned.ToString();
            this.ft_totalDmg.Text = Statistics.totalDmg.ToString();
            this.ft_avgDPS.Text = Statistics.avgDPS.ToString();

            this.ft_DMG_Norm.Text = Statistics.DMG_Norm.ToString();
            this.ft_DMG_Fire.Text = Statistics.DMG_Fire.ToString();
            this.ft_DMG_Frost.Text = Statistics.DMG_Frost.ToString();

            this.ft_BurnDMG.Text = Statistics.BurnDMG.ToString();
            this.ft_FrostDMG.Text = Statistics.FrostDMG.ToString();
            this.ft_longestPath.Text = Statistics.longestPath.ToString();

            // Runs on every INITIALIZE, so the leaderboard matches the current toggle before the
            // bonuses begin.
            UpdateVisibleHighScores();
        }

        /// <summary>
        /// Refreshes the leaderboard and best marks for the current toggle. Local view reads the
        /// score file at once. Global view only starts a request, and GetNewHighScoresCallback
        /// fills the rows later.
        /// </summary>
        private void UpdateVisibleHighScores()
        {
            // Reset time red marks
            ft_top_time.Text = "--";
            ft_top_dmg.Text = "--";
            ft_top_dps.Text = "--";
            ft_top_path.Text = "--";

            // Starts with an empty score list so that, when the file fails to open, the rows show
            // "--" and not stale names.
            LevelHSEntry levelHighscoreData = new LevelHSEntry();
            levelHighscoreData.scores = new List<ScoreData>();

            if (_CurrentToggleType == TOGGLE_TYPES.LOCAL_ONLY)
            {

                // The best marks are set only after a successful open; otherwise they keep the
                // "--" placed above.
                if (HighScores.HighScores.GetInstance().OpenAndLoadFile())
                {
                    // Getting (the best) data for this level entry
                    levelHighscoreData = HighScores.HighScores.GetInstance().GetLevelData(SCR_Selection.SelectedLevelID.ToString());

                    // Update red marks
                    int seconds = (levelHighscoreData.top_time % 1800) / 30;
                    string tempStr = string.Empty;
                    if (seconds < 10)
                    {
                        tempStr = "0" + seconds.ToString();
                    }
                    else
                    {
                        tempStr = seconds.ToString();
                    }

                    // top_time is formatted the same way as the played time, for example 3630
                    // ticks becomes "2:01".
                    ft_top_time.Text = (levelHighscoreData.top_time / 1800).ToString() + ":" + tempStr;
                    ft_top_dmg.Text = levelHighscoreData.top_TotalDmg.ToString();
                    ft_top_dps.Text = levelHighscoreData.top_avgDPS.ToString();
                    ft_top_path.Text = levelHighscoreData.top_longestPath.ToString();

                    HighScores.HighScores.GetInstance().CloseAndUnloadFile();
                }
                // Both branches fill the three rows; a null list just leaves them at "--".
                if (levelHighscoreData.scores != null)
                {
                    UpdateHSDisplayData(levelHighscoreData.scores);
                }
                else
                {
                    UpdateHSDisplayData(null);
                }
            }
            else if(_CurrentToggleType == TOGGLE_TYPES.GLOBAL_AND_LOCAL)
            {
                // In global view the best marks stay "--", and the rows keep their old text until
                // the callback arrives.
                if (_WaitingForHighScores == false && _CurrentToggleType == TOGGLE_TYPES.GLOBAL_AND_LOCAL && Doodle_Defense.DBManager.DBTryGetHighScores(SCR_Selection.SelectedLevelID.ToString(), 3, 0, this.GetNewHighScoresCallback))
                {
                    _WaitingForHighScores = true;
                    ft_message.Text = "Retrieving global scores...";
                }
            }
        }

        /// <summary>
        /// Result handler for the global fetch. It clears the status line, copies the results,
        /// shows them and clears the waiting flag so that new requests can be made.
        /// </summary>
        void GetNewHighScoresCallback(List<ScoreData> retrievedScores)
        {
            // Clear message
            ft_message.Text = string.Empty;

            // A null or empty result becomes an empty list, so all three rows show "--".
            List<ScoreData> newRetrievedScores = new List<ScoreData>();
            // Copy
            if (retrievedScores != null && retrievedScores.Count > 0)
            {
                foreach (ScoreData score in retrievedScores)
                {
                    newRetrievedScores.Add(score);
                }
            }

            // Update and display high scores
            UpdateHSDisplayData(newRetrievedScores);

            // Cleared last, after the rows are updated.
            _WaitingForHighScores = false;
        }

        /// <summary>
        /// Update high score data.
        /// </summary>
        /// <param name="data">The scores to display</param>
        void UpdateHSDisplayData(List<GameMaterial.HighScores.ScoreData> data)
        {
            // Every row is reset to "--" first, so a list shorter than three leaves the remaining
            // rows blank.
            for (int i = 0; i < 3; i++)
            {
                ft_HS_rank[i].Text = "--";
                ft_HS_name[i].Text = "--";
                ft_HS_score[i].Text = "--";
            }

            if (data != null)
            {
                // Rows are filled in the order MiscHelper.SortList returns, and rank is just the
                // position from 1.
                List<ScoreData> sortedScores = Doodle_Defense.GameMaterial.MiscHelper.SortList(data);
                    
                int i = 0;
                if (sortedScores != null && sortedScores.Count > 0)
                {
                    foreach (ScoreData score in sortedScores)
                    {

                        ft_HS_rank[i].Text = (i + 1).ToString();
                        ft_HS_name[i].Text = score.name;
                        ft_HS_score[i].Text = score.score.ToString();
                        i++;
                        // Stops after three entries because there are only three rows.
                        if (i > 2)
                            break;

                    }
                }
            }
        }

        /// <summary>
        /// Runs one frame of the banner's spin-in and returns true once it is finished, or at once
        /// when no banner is due. Rotation, scale and fade each step independently.
        /// </summary>
        private bool UpdateHighScoreAnimation()
        {
            //initial values to check against
            if (hsAchieved == false)
            {
                return true;
            }
            bool updateComplete = true;

            //rotation of the animated entity
            if (hsNotification.rotation <= 6.63f)
            {
                updateComplete = false;
                // About 30 steps of 0.1047 take the rotation from 3.49 past 6.63, roughly one
                // half-turn.
                hsNotification.rotation += 0.1047f;
            }

            //scale of the animated entity
            if (hsNotification.scale >= 0.75f)
            {
                updateComplete = false;
                // About 30 steps of 0.0416 take the scale from 2.0 below 0.75.
                hsNotification.scale -= 0.0416f;
            }

            //set color A to 255
            if (hsNotification.curColor.A != 255)
            {
                // Alpha rises 9 per frame: from 0 it reaches 252 after 28 frames, and the next
                // step would pass 255, so the colour snaps to fullColor and the landing sound
                // plays once.
                if (hsNotification.curColor.A + 9 > 255)
                {
                    Audio.SoundManager.PlaySound("Land_Heavy");
                    hsNotification.curColor = this.fullColor;
                }
                else
                {
                    // All four channels rise together, keeping the banner a brightening grey until
                    // it snaps to full colour.
                    hsNotification.curColor.A = hsNotification.curColor.B = hsNotification.curColor.G = hsNotification.curColor.R += 9;
                }

                updateComplete = false;
            }

            //return true if all changes have been completed
            return updateComplete;
        }

        /// <summary>
        /// On the first call it builds a badge for each record flag the high-score singleton has
        /// raised, clears those flags and returns false. Later calls fade and shrink the badges,
        /// and return true once every badge has settled or there are none.
        /// </summary>
        private bool UpdateNewRecords()
        {
            //have we started the animation for the stats?
            if (this.wasNewRecordAnimationStarted == false)
            {
                // Set before the flags are read, so the badges are built only once per visit.
                this.wasNewRecordAnimationStarted = true;

                //if a new high score has been set, add the new record animation
                if (HighScores.HighScores.GetInstance().top_timeAchieved)
                {
                    // Each record type has its own fixed badge position beside the matching stat
                    // row.
                    AnimatedEntity ae = new AnimatedEntity("Artwork\\Screens\\Miscellaneous\\NewRecord", 0.1f, true);
                    ae.position = new Vector2(319, 171);

                    this.newRecordAEList.Add(ae);

                    HighScores.HighScores.GetInstance().top_timeAchieved = false;
                }
                if (HighScores.HighScores.GetInstance().top_damageAchieved)
                {
                    AnimatedEntity ae = new AnimatedEntity("Artwork\\Screens\\Miscellaneous\\NewRecord", 0.1f, true);
                    ae.position = new Vector2(319, 242);

                    this.newRecordAEList.Add(ae);

                    HighScores.HighScores.GetInstance().top_damageAchieved = false;
                }
                if (HighScores.HighScores.GetInstance().top_dpsAchieved)
                {
                    AnimatedEntity ae = new AnimatedEntity("Artwork\\Screens\\Miscellaneous\\NewRecord", 0.1f, true);
                    ae.position = new Vector2(319, 260);

                    this.newRecordAEList.Add(ae);

                    HighScores.HighScores.GetInstance().top_dpsAchieved = false;
                }
                if (HighScores.HighScores.GetInstance().top_pathAchieved)
                {
                    AnimatedEntity ae = new AnimatedEntity("Artwork\\Screens\\Miscellaneous\\NewRecord", 0.1f, true);
                    ae.position = new Vector2(319, 369);

                    this.newRecordAEList.Add(ae);

                    HighScores.HighScores.GetInstance().top_pathAchieved = false;
                }

                foreach (AnimatedEntity ae in newRecordAEList)
                {
                    ae.scale = 2.0f;
                    ae.curColor = ae.fullColor;
                    // The badge fades from alpha 0 towards a target of 200, not full opacity.
                    ae.fullColor.A = 200;
                    ae.curColor.A = 0;

                    ScreenComponents.Add(ae);
                }
            }
            else
            {
                // With an empty list this returns true on the second call, so stage 4 ends at
                // once.
                bool updateComplete = true;
                foreach (AnimatedEntity ae in newRecordAEList)
                {
                    if (ae.curColor.A != 200)
                    {
                        // Steps of 40 from 0 land on 200 after 5 frames, so the inequality check
                        // stops the fade exactly there.
                        ae.curColor.A += 40; // more fade please
                        updateComplete = false;
                    }

                    if (ae.scale > 0.8f)
                    {
                        // From 2.0, five steps of 0.24 bring the scale down to about 0.8.
                        ae.scale -= 0.24f; // a bit faster scale reduction please
                        updateComplete = false;
                    }
                }
                return updateComplete;
            }

            // Reached only on the first call, after the badges are built.
            return false; //did not update complete
        }

        /// <summary>
        /// Update star ingame animation
        /// if you gain one star or two directly
        /// it will animate all of them smoothly
        /// </summary>
        private void UpdateStarAnimation()
        {
            // Counts every threshold from the current star level onwards that the score now meets,
            // so one large bonus can award several stars in a single call, each with its own
            // sound.
            for (int i = starLevel; i < 5; i++ )
            {
                 if (Statistics.score >= starScores[i])
                 {
                     this.starLevel++;
                     // Integer maths turns stars into bar scale: 1, 2, 3, 4 and 5 stars give 8,
                     // 17, 25, 34 and 42.
                     this.starFiller.scale = 34 * starLevel/4;
                     this.ft_NextStarScore.Text = (starLevel == 5) ? "MAXED OUT" : starScores[starLevel].ToString();
                     Audio.SoundManager.PlaySound("Land_Light");
                 }
            }

            // Set again after the loop so the next threshold shows even when no new star was
            // earned; at 5 stars the index would be out of range, hence "MAXED OUT".
            this.ft_NextStarScore.Text = (starLevel == 5) ? "MAXED OUT" : starScores[starLevel].ToString();
        }
        #endregion
    }
}
