/*
 * Shows stored high scores one level at a time, as a page of ten rank, name and score rows plus
 * the level name and four top-stat fields. Update drives a stage machine: INITIALIZE opens the
 * high-score file, shows the first level, counts the levels and closes the file; FADEIN and
 * FADEOUT run the base transition; IDLE handles touch input on five buttons; EXIT closes the file
 * and moves to TITLE. The left and right buttons start a slide that shifts every string by
 * offsetOfDisplay and fades the rows, and CycleEntries switches the level when the slide crosses
 * ±50. LoadUpLevel fills the rows from the local file, or in GLOBAL_AND_LOCAL mode through a
 * DBManager request whose HighScoreCallback fills them later. LoadScreenContent must run before
 * Update, because Update uses the buttons and arrays it builds.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Graphics.Animation;
using Graphics.ScreenManager;
using Doodle_Defense;

namespace GameMaterial.Screens
{
    /// <summary>
    /// Screen registered under the name HIGHSCORES; ScreenComponents, ScreenStrings, background,
    /// spritebatch and TransitionComponents are inherited from Screen.
    /// </summary>
    class SCR_HighScores : Screen
    {
        /* ****************** ENUM ANDDELEGATION  ****************** */
        private enum ScreenStage
        {
            /// <summary>
            /// INITIALIZE is 0, so a new screen starts here with SS at its default; EXIT sets SS
            /// back to it so every visit reinitialises.
            /// </summary>
            INITIALIZE = 0,
            FADEIN,
            IDLE,
            FADEOUT,
            EXIT,
        };

        private enum TOGGLE_TYPES
        {
            /// <summary>
            /// LOCAL_ONLY is the mode set in LoadScreenContent; in this mode paging is off and
            /// _TopIndexNumber is held at 0.
            /// </summary>
            LOCAL_ONLY = 0,
            GLOBAL_AND_LOCAL
        }

        /* ********** MEMBER VARIABLES ********** */
        ScreenStage SS;

        //Highscores Animation Entities.
        AnimatedEntity highScore_TableBackdrop;//the Scrollbox.

        //Highscores Strings (not animatedEntity).
        Graphics.Display.FloatingText[] highScoreArray_Rank;//Ranks of the entries.
        Graphics.Display.FloatingText[] highScoreArray_Name;//NAme of the entries.
        Graphics.Display.FloatingText[] highScoreArray_Score;//Score values.
        /// <summary>
        /// Sizes the three row arrays, is the step for the up and down buttons and is the row count
        /// asked of DBManager; HighScoreCallback takes a reply of exactly this many rows to mean
        /// another page exists.
        /// </summary>
        const int ScoresPerPage = 10;//the number of displayable entries.
        Graphics.Display.FloatingText ft_LevelName;//Names of the levels.
        //Top Scores
        Graphics.Display.FloatingText ft_Top_Time;//Top Time.
        Graphics.Display.FloatingText ft_Top_DMG;//Top SUM DMG.
        Graphics.Display.FloatingText ft_Top_DPS;//Top Average DPS.
        Graphics.Display.FloatingText ft_Top_Path;//Top Longest Path.

        //Transition Attributes.
        int currentLevelCounter;//Saves the counter for the current level.
        /// <summary>
        /// Set in INITIALIZE from the count of level entries; CycleEntries wraps
        /// currentLevelCounter into 0..numberOfEntries-1 with it. If the file holds no levels it
        /// keeps its previous value.
        /// </summary>
        int numberOfEntries;//The amount of level data stored within the Highscore file.
        /// <summary>
        /// Draw adds this to the position of every FloatingText, so a nonzero X slides all the text
        /// sideways; during a slide its magnitude also sets the alpha of the rows and level name.
        /// </summary>
        Vector2 offsetOfDisplay;//Offset of all other Homescreen Items.
        /// <summary>
        /// Amount added to offsetOfDisplay.X on each IDLE update; zero means no slide is running.
        /// </summary>
        float changeInOffset;//Change in Offset of all other Homescreen Items.

        //Buttons!
        Graphics.Display.Buttons.Button leftBtn, rightBtn, upBtn, downBtn, toggleBtn;
        /// <summary>
        /// Used only in IDLE to highlight the button under a press and to clear all highlights.
        /// </summary>
        List<Graphics.Display.Buttons.Button> buttons;
        /// <summary>
        /// True while a slide runs; a tap on left or right during a slide switches the level at
        /// once before it restarts the slide.
        /// </summary>
        bool isCycling; //determines if an input is already being processed!

        /// <summary>
        /// Rank offset of the first shown row; rows show ranks _TopIndexNumber+1 to
        /// _TopIndexNumber+10, and it moves in steps of ScoresPerPage only in GLOBAL_AND_LOCAL
        /// mode.
        /// </summary>
        private int _TopIndexNumber; //the number of scores skipped at the top

        // Determines what scores should be shown
        private TOGGLE_TYPES _CurrentToggleType;

        /* Cached Data */
        private string _LastLoadedLevel;
        /// <summary>
        /// Set only by HighScoreCallback, true when a full page came back, and cleared by
        /// LoadUpLevel when it starts a database request; it decides whether the down button shows.
        /// </summary>
        private bool _MoreDataBelow;
        /// <summary>
        /// Replaced with a new list on every LoadUpLevel call and assigned to the scores of the
        /// entry built there.
        /// </summary>
        private List<GameMaterial.HighScores.ScoreData> _LastRequestedList = new List<GameMaterial.HighScores.ScoreData>();

        /* ********** CONSTRUCTOR-DESTRUCTOR-FUNCTIONS ********** */
        /// <summary>
        /// Screen Constructor, does nothing special
        /// </summary>
        public SCR_HighScores() : base("HIGHSCORES") { }

        /// <summary>
        /// This fucntion will load all graphics elemnts thatare essential to the highscores scrren.
        /// </summary>
        public override void LoadScreenContent()
        {
            // The IsLoaded guard makes repeat calls do nothing until UnloadScreenContent clears
            // the flag.
            if (!IsLoaded)
            {
                IsLoaded = true;

                //Initialize Animated Entities.
                background = new AnimatedEntity("Artwork\\Screens\\HighScore", 0.5f, false);
                highScore_TableBackdrop = new AnimatedEntity("Artwork\\Screens\\HighScore_Background", 1f, false);
                highScore_TableBackdrop.position = new Vector2(151, 92);
                ScreenComponents.Add(highScore_TableBackdrop);
                ScreenComponents.Add(background);

                //Create the Strings To Display.
                highScoreArray_Rank = new Graphics.Display.FloatingText[ScoresPerPage];
                highScoreArray_Name = new Graphics.Display.FloatingText[ScoresPerPage];
                highScoreArray_Score = new Graphics.Display.FloatingText[ScoresPerPage];
                
                //temp Bounds to draw HighScore Strings!
                Rectangle rank_bound = new Rectangle(153, 179, 101, 21);
                Rectangle name_bound = new Rectangle(257, 179, 172, 21);
                Rectangle score_bound = new Rectangle(432, 179, 211, 21);
                // Each pass builds one row across three side-by-side columns, then moves all three
                // bounds down by the row height of 21, so row i sits at y = 179 + 21*i (row 9 at
                // 368).
                for (int i = 0; i <  ScoresPerPage; i++)
                {
                    //Create the Ranks.
                    highScoreArray_Rank[i] = new Graphics.Display.FloatingText(Graphics.Display.FloatingText.Alignment.MIDDLE,
                        rank_bound, Game1.font_Sketch, Color.Black, 0.75f, 1f);

                    //Create the Names.                       
                    highScoreArray_Name[i] = new Graphics.Display.FloatingText(Graphics.Display.FloatingText.Alignment.MIDDLE,
                        name_bound, Game1.font_Sketch, Color.Black, 0.75f, 1f);

                    //Create the Score.
                    highScoreArray_Score[i] = new Graphics.Display.FloatingText(Graphics.Display.FloatingText.Alignment.MIDDLE,
                        score_bound, Game1.font_Sketch, Color.Black, 0.75f, 1f);

                    //Prepare boundries for next Highscore.
                    rank_bound.Y += rank_bound.Height;
                    name_bound.Y += name_bound.Height;
                    score_bound.Y += score_bound.Height;

                    //Add all new floatingStrings to Screen's FTList.
                    highScoreArray_Rank[i].Text = "--";
                    highScoreArray_Name[i].Text = "--";
                    highScoreArray_Score[i].Text = "--";
                    ScreenStrings.Add(highScoreArray_Rank[i]);
                    ScreenStrings.Add(highScoreArray_Name[i]);
                    ScreenStrings.Add(highScoreArray_Score[i]);
                }

                //These don't need to be an array,
                //because it doesn't matter much when the level name changes!
                //Create the Level Name.
                Rectangle ln_bound = new Rectangle(320, 115, 170, 124);
                ft_LevelName = new Graphics.Display.FloatingText(Graphics.Display.FloatingText.Alignment.MIDDLE,
                    ln_bound, Game1.font_Sketch, Color.Black, 0.75f, 1f);
                ScreenStrings.Add(ft_LevelName);

                // ln_bound is reused for the four top stats, laid out as a 2x2 grid with columns
                // at x 539 and 677 and rows at y 409 and 445: Time top left, DMG bottom left, Path
                // bottom right, DPS top right. Rectangle is a struct, so each text gets the bounds
                // as they stand at its creation.
                ln_bound.X = 539; ln_bound.Y = 409; ln_bound.Width = 69; ln_bound.Height = 27;
                ft_Top_Time = new Graphics.Display.FloatingText(Graphics.Display.FloatingText.Alignment.MIDDLE,
                    ln_bound, Game1.font_Sketch, Color.Black, 0.75f, 0.9f);
                ln_bound.Y = 445;
                ft_Top_DMG = new Graphics.Display.FloatingText(Graphics.Display.FloatingText.Alignment.MIDDLE,
                    ln_bound, Game1.font_Sketch, Color.Black, 0.75f, 0.9f);
                ln_bound.X = 677;
                ft_Top_Path = new Graphics.Display.FloatingText(Graphics.Display.FloatingText.Alignment.MIDDLE,
                    ln_bound, Game1.font_Sketch, Color.Black, 0.75f, 0.9f);
                ln_bound.Y = 409;
                ft_Top_DPS = new Graphics.Display.FloatingText(Graphics.Display.FloatingText.Alignment.MIDDLE,
                    ln_bound, Game1.font_Sketch, Color.Black, 0.75f, 0.9f);

                ScreenStrings.Add(ft_Top_Time);
                ScreenStrings.Add(ft_Top_DMG);
                ScreenStrings.Add(ft_Top_DPS);
                ScreenStrings.Add(ft_Top_Path);

                //Create the Buttons!!
                leftBtn = new Graphics.Display.Buttons.Button("LEFTBUTTON", "Artwork\\Buttons\\HighScores\\Btn_CycleArrow", 
                    new Vector2(68, 180), 2, 1, 0.4f);
                rightBtn = new Graphics.Display.Buttons.Button("RIGHTBUTTON", "Artwork\\Buttons\\HighScores\\Btn_CycleArrow",
                    new Vector2(667, 165), 2, 1, 0.4f);
                // The right arrow uses the left arrow's texture rotated by pi radians to point the
                // other way, and is moved by (60, 180), ending at (727, 345).
                rightBtn.rotation = (float)System.Math.PI; rightBtn.position.X += 60; rightBtn.position.Y += 180;

                ScreenComponents.Add(leftBtn);
                ScreenComponents.Add(rightBtn);

                //Create the lower and upper buttons
                upBtn = new Graphics.Display.Buttons.Button("UPBUTTON", "Artwork\\Buttons\\HighScores\\arrow_up",
                    new Vector2(177, 417), 1, 2, 0.4f);
                downBtn = new Graphics.Display.Buttons.Button("UPBUTTON", "Artwork\\Buttons\\HighScores\\arrow_down",
                    new Vector2(356, 417), 1, 2, 0.4f);
                ScreenComponents.Add(upBtn);
                ScreenComponents.Add(downBtn);

                // Create the type change button
                toggleBtn = new Graphics.Display.Buttons.Button("CHANGETYPE", "Artwork\\Buttons\\HighScores\\changetype",
                    new Vector2(18, 18), 2, 2, 0.4f);
                ScreenComponents.Add(toggleBtn);
                // Each load starts in local-only mode; nothing here sets the toggle button's frame
                // cycle, which SetToggleButtonTo does on the first toggle.
                _CurrentToggleType = TOGGLE_TYPES.LOCAL_ONLY;

                offsetOfDisplay = Vector2.Zero;

                //Create the list of buttons that are in the hand
                buttons = new List<Graphics.Display.Buttons.Button>();
                buttons.Add(leftBtn); buttons.Add(rightBtn);
                buttons.Add(upBtn); buttons.Add(downBtn);
                buttons.Add(toggleBtn);

                // Makes every component visible; FADEIN and IDLE then override up and down
                // visibility on each update.
                foreach (AnimatedEntity ae in ScreenComponents)
                {
                    ae.Visible = true;
                }

                base.LoadScreenContent();
            }
        }

        /// <summary>
        /// When the mode really changes, reloads the last shown level in the new mode and closes
        /// the file LoadUpLevel may have opened; in both cases it then sets the toggle button to
        /// frame cycle 2 for local-only or 1 for global.
        /// </summary>
        private void SetToggleButtonTo(TOGGLE_TYPES type) {
            if (_CurrentToggleType != type
                && toggleBtn != null) {
                _CurrentToggleType = type;
                // If no level has been shown yet, _LastLoadedLevel is null and LoadUpLevel returns
                // false without changing the rows.
                LoadUpLevel(_LastLoadedLevel);
                GameMaterial.HighScores.HighScores.GetInstance().CloseAndUnloadFile();    //We will unload the file now.
            }
            if (_CurrentToggleType == TOGGLE_TYPES.LOCAL_ONLY) {
                toggleBtn.SetSequenceCycle(2, Graphics.Display.Buttons.Button.ButtonState.UNPRESSED);
            } else if (_CurrentToggleType == TOGGLE_TYPES.GLOBAL_AND_LOCAL){
                toggleBtn.SetSequenceCycle(1, Graphics.Display.Buttons.Button.ButtonState.UNPRESSED);
            }
        }

        /// <summary>
        /// This fucntion will unload all graphics elemnts thatare not essential to the highscores screen.
        /// </summary>
        public override void UnloadScreenContent()
        {
            // Removes and nulls every element built in LoadScreenContent; Update and the cycle
            // methods dereference these, so LoadScreenContent must run again before the next
            // Update.
            IsLoaded = false;
            //Make both items available for GC.
            ScreenComponents.Remove(background);
            ScreenComponents.Remove(highScore_TableBackdrop);
            background = null;
            highScore_TableBackdrop = null;
            for (int i = 0; i < ScoresPerPage; i++)
            {
                ScreenStrings.Remove(highScoreArray_Rank[i]);
                ScreenStrings.Remove(highScoreArray_Score[i]);
                ScreenStrings.Remove(highScoreArray_Name[i]);
                highScoreArray_Name[i] = null;
                highScoreArray_Rank[i] = null;
                highScoreArray_Score[i] = null;
            }
            ScreenStrings.Remove(ft_LevelName);
            ft_LevelName = null;

            //Make the Left/Right buttons invalid
            ScreenComponents.Remove(leftBtn);
            ScreenComponents.Remove(rightBtn);
            leftBtn = null;
            rightBtn = null;

            //Vertical up/down buttons
            ScreenComponents.Remove(upBtn);
            ScreenComponents.Remove(downBtn);
            ScreenComponents.Remove(toggleBtn);
            upBtn = null; downBtn = null; toggleBtn = null;

            //Final things in Screen.
            ScreenStrings.Remove(ft_Top_Time);
            ScreenStrings.Remove(ft_Top_DMG);
            ScreenStrings.Remove(ft_Top_DPS);
            ScreenStrings.Remove(ft_Top_Path);
            ft_Top_Time = null;
            ft_Top_DMG = null;
            ft_Top_DPS = null;
            ft_Top_Path = null;

            buttons.Clear();
            buttons = null;

            base.UnloadScreenContent();
        }

        /* ********** UPDATE AND DRAW ********** */
        /// <summary>
        /// This fucntion will run the highscores screen's state machine.
        /// </summary>
        public override void Update()
        {
            #region State Machine
            switch (SS)
            {
                case ScreenStage.INITIALIZE:
                    {
                        Visible = true;
                        Graphics.InputManager.InputManager.ResetInputInfo();
                        // If the file cannot be opened the screen skips the fade and goes straight
                        // to EXIT, which closes the file and returns to TITLE.
                        if (!GameMaterial.HighScores.HighScores.GetInstance().OpenAndLoadFile())
                        {
                            SS = ScreenStage.EXIT;
                            break;
                        }
                        // With at least one level entry, the first level is shown and the level
                        // count stored; otherwise the rows keep their "--" placeholders.
                        if (GameMaterial.HighScores.HighScores.GetInstance().GetAllHSData() != null
                            && GameMaterial.HighScores.HighScores.GetInstance().GetAllHSData().Count != 0)
                        {
                            LoadUpLevel(GameMaterial.HighScores.HighScores.GetInstance().GetAllHSData()[0].LevelID);
                            numberOfEntries = GameMaterial.HighScores.HighScores.GetInstance().GetAllHSData().Count;
                            GameMaterial.HighScores.HighScores.GetInstance().CloseAndUnloadFile();    //We will unload the file now.
                        }

                        //Reset the Level Counter.
                        currentLevelCounter = 0;
                        offsetOfDisplay = Vector2.Zero;
                        isCycling = false;

                        SS = ScreenStage.FADEIN;
                        break;
                    }

                case ScreenStage.FADEIN:
                    {
                        // Up shows only when past the first page and down only after a full page
                        // came back, both only in global mode.
                        upBtn.Visible = _TopIndexNumber > 0
                            && _CurrentToggleType == TOGGLE_TYPES.GLOBAL_AND_LOCAL;
                        downBtn.Visible = _MoreDataBelow
                            && _CurrentToggleType == TOGGLE_TYPES.GLOBAL_AND_LOCAL;
                        // Once TransitionComponents reports the fade-in complete, the screen goes
                        // idle and the INGAME screen is unloaded.
                        if (TransitionComponents(11, fullColor, true))
                        {
                            SS = ScreenStage.IDLE;
                            Graphics.ScreenManager.ScreenManager.UnLoadScreen("INGAME");
                        }
                        break;
                    }

                case ScreenStage.IDLE:
                    {
                        #region Back Button
                        // The gamepad Back button marks the input as handled and starts the
                        // fade-out.
                        if(Microsoft.Xna.Framework.Input.GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One).Buttons.Back == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
                        {
                            Graphics.InputManager.InputManager.InputResolved = true;
                            SS = ScreenStage.FADEOUT;
                        }
                        #endregion

                        upBtn.Visible = _TopIndexNumber > 0 
                            && _CurrentToggleType == TOGGLE_TYPES.GLOBAL_AND_LOCAL;
                        downBtn.Visible = _MoreDataBelow
                            && _CurrentToggleType == TOGGLE_TYPES.GLOBAL_AND_LOCAL;

                        #region Buttons

                        if (Graphics.InputManager.InputManager.IsThereInput())
                        {
                            // While held, the button under the touch point is drawn pressed and
                            // every other button unpressed.
                            if (Graphics.InputManager.InputManager.IsPressed)
                            {
                                foreach (Graphics.Display.Buttons.Button b in buttons)
                                {
                                    if (b.boundingBox.Contains(Graphics.InputManager.InputManager.touchLocation))
                                    {
                                        b.ChangeState(true);
                                    }
                                    else
                                    {
                                        b.ChangeState(false);
                                    }
                                }
                            }
                            else if (!Graphics.InputManager.InputManager.IsPressed
                                            && Graphics.InputManager.InputManager.IsReleased)
                            {
                                // On release the first button, in this order, whose box holds the
                                // release point acts; the else-if chain lets only one act per
                                // release.
                                if (leftBtn.boundingBox.Contains(Graphics.InputManager.InputManager.touchLocation))
                                {
                                    //Left Yeilds a negative value.
                                    if (isCycling)
                                    {
                                        CycleEntries(-1);
                                    }
                                    leftBtn.ChangeState(false);
                                    // Trace of a left tap: X starts at 6.1 and this same update
                                    // adds 6, giving 12.1, 18.1 up to 54.1; at 50 or more it wraps
                                    // to -49 and calls CycleEntries(-1), then climbs -43, -37 up
                                    // to -1, where |X| ≤ 6 ends the slide.
                                    changeInOffset = 6.0f;
                                    offsetOfDisplay.X = 6.1f;
                                    isCycling = true;
                                }
                                else if (rightBtn.boundingBox.Contains(Graphics.InputManager.InputManager.touchLocation))
                                {
                                    //Right Yeilds a positive value.
                                    if (isCycling)
                                    {
                                        CycleEntries(1);
                                    }
                                    rightBtn.ChangeState(false);
                                    // Mirror of the left case: X falls past -50, wraps to 49 and
                                    // calls CycleEntries(1).
                                    changeInOffset = -6.0f;
                                    offsetOfDisplay.X = -6.1f;
                                    isCycling = true;
                                }
                                else if (upBtn.boundingBox.Contains(Graphics.InputManager.InputManager.touchLocation)
                                    && upBtn.Visible)
                                {
                                    // Pages back by one page of rows; the Visible check keeps a
                                    // hidden button from acting.
                                    CycleEntriesVertical(-ScoresPerPage);
                                    upBtn.ChangeState(false);
                                }
                                else if (downBtn.boundingBox.Contains(Graphics.InputManager.InputManager.touchLocation)
                                    && downBtn.Visible)
                                {
                                    CycleEntriesVertical(ScoresPerPage);
                                    downBtn.ChangeState(false);
                                }
                                else if (toggleBtn.boundingBox.Contains(Graphics.InputManager.InputManager.touchLocation))
                                {

                                    // Flips between the two modes; SetToggleButtonTo reloads the
                                    // level and sets the button frame.
                                    if (_CurrentToggleType == TOGGLE_TYPES.GLOBAL_AND_LOCAL) {
                                        SetToggleButtonTo(TOGGLE_TYPES.LOCAL_ONLY);
                                    } else if (_CurrentToggleType == TOGGLE_TYPES.LOCAL_ONLY) {
                                        SetToggleButtonTo(TOGGLE_TYPES.GLOBAL_AND_LOCAL);
                                    }
                                    toggleBtn.ChangeState(false);
                                }
                            }
                            else
                            {
                                // Input that is neither a press nor a release clears every button
                                // highlight.
                                foreach (Graphics.Display.Buttons.Button b in buttons)
                                {
                                    b.ChangeState(false);
                                }
                            }

                        }

                        #endregion

                        #region Cycle Transition
                        if (changeInOffset != 0)
                        {
                            // Moves the slide one step; crossing +50 or -50 wraps the offset to
                            // the other side and switches the level, so the new level slides in
                            // from the opposite edge.
                            offsetOfDisplay.X += changeInOffset;
                            if (offsetOfDisplay.X <= (-50))
                            {
                                offsetOfDisplay.X = 49.0f;
                                CycleEntries(1);
                            }
                            else if (offsetOfDisplay.X >= 50)
                            {
                                offsetOfDisplay.X = -49.0f;
                                CycleEntries(-1);
                            }

                            // Alpha falls off with distance from centre: X = 0 gives 255, X = 25
                            // gives 127, X = 49 gives 5. Only the rows and level name fade; the
                            // top stats keep full alpha but still slide.
                            byte alph = (byte)(255f * (50f - Math.Abs(offsetOfDisplay.X)) / 50f);
                            for (int i = 0; i < ScoresPerPage; i++)
                            {
                                highScoreArray_Name[i].curColor.A = alph;
                                highScoreArray_Rank[i].curColor.A = alph;
                                highScoreArray_Score[i].curColor.A = alph;
                            }
                            ft_LevelName.curColor.A = alph;

                            // Once within one step of zero the slide snaps to 0 and ends, and
                            // isCycling is cleared so the next tap starts a fresh slide.
                            if (Math.Abs(offsetOfDisplay.X) <= Math.Abs(changeInOffset))
                            {
                                changeInOffset = 0.0f;
                                offsetOfDisplay.X = 0.0f;
                                isCycling = false;
                            }
                        }
                        #endregion
                        break;
                    }

                case ScreenStage.FADEOUT:
                    {
                        // Fades the components to black; EXIT follows once the transition reports
                        // done.
                        if (TransitionComponents(11, Color.Black, false))
                        {
                            SS = ScreenStage.EXIT;
                        }
                        break;
                    }

                case ScreenStage.EXIT:
                    {
                        // Closes the file, goes to TITLE and resets SS so the next visit starts
                        // from INITIALIZE.
                        GameMaterial.HighScores.HighScores.GetInstance().CloseAndUnloadFile();    //We will unload the file now.
                        Graphics.ScreenManager.ScreenManager.GoToScreen("TITLE");
                        SS = ScreenStage.INITIALIZE;
                        break;
                    }


            }
            #endregion

            base.Update();
        }

        private void ScrollToUser()
        {
        }

        /// <summary>
        /// This Functionon will draw the screen
        /// </summary>
        public override void Draw()
        {
             ///<comment> Use this EXACT draw code for all screens. If
             ///          A different draw setup is needed, Then you 
             ///          will have to re=write this Function.</coment>
            //Start your spritebatch.
            spritebatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.BackToFront,
                Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend, null, null,
                Graphics.ScreenManager.Resolution.Resolutions.rasterizerState,
                null, Graphics.ScreenManager.Resolution.Resolutions.globalTransformation);
            //Draw all of your Basic Entities as well as your Toggle Entities.
            foreach (AnimatedEntity ae in ScreenComponents)
            {
                if (ae.Visible)
                {
                    spritebatch.Draw(ae.texture, ae.position, ae.frames[ae.currentFrame].image, ae.curColor, ae.rotation,
                        ae.origin, ae.scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, ae.depth);
                }
            }
            //Draw all of your FloatingText
            foreach (Graphics.Display.FloatingText ftext in ScreenStrings)
            {
                // offsetOfDisplay is added to every string here, so the whole text layer slides
                // together; unlike the components, strings are drawn without a Visible check.
                spritebatch.DrawString(ftext.font, ftext.Text, ftext.position + offsetOfDisplay + ftext.offset,
                    ftext.curColor, 0.0f, Microsoft.Xna.Framework.Vector2.Zero, ftext.scale,
                    Microsoft.Xna.Framework.Graphics.SpriteEffects.None, ftext.depth);
            }

            spritebatch.End();

            base.Draw();
        }
        #region Options
        /// <summary>
        /// This function Loads up the desired level into the display
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public bool LoadUpLevel(string ID)
        {
            // A null or empty ID returns false and leaves every field as it was.
            if (ID == null || ID.Length == 0)
            {
                return false;
            }

            // Local-only mode always shows the first page, and so does a change of level, so
            // paging survives only a reload of the same level in global mode.
            if (_CurrentToggleType == TOGGLE_TYPES.LOCAL_ONLY) {
                _TopIndexNumber = 0;
            }

            if (_LastLoadedLevel != ID) {
                _TopIndexNumber = 0;
            }
            _LastLoadedLevel = ID;

            int maxScoreCount;
            // Picks the count by ID length: an ID of four or more characters takes
            // largeScoreCount, a shorter one smallScoreCount.
            if (ID.Length >= 4)
            {
                maxScoreCount = HighScores.HighScores.GetInstance().largeScoreCount;
            }
            else
            {
                maxScoreCount = HighScores.HighScores.GetInstance().smallScoreCount;
            }

            for (int i = 0; i < ScoresPerPage; i++)
            {
                //Loop through, setting each entry as empty for now.
                highScoreArray_Rank[i].Text = ((_TopIndexNumber + i + 1) + "");
                highScoreArray_Name[i].Text = "";
                highScoreArray_Score[i].Text = "";
            }
            ft_LevelName.Text = ID;
            // A fresh entry with a new empty score list; when the database path is taken, the
            // top-stat fields below are read from this default entry.
            HighScores.LevelHSEntry data = new HighScores.LevelHSEntry();
            _LastRequestedList = new List<GameMaterial.HighScores.ScoreData>();
            data.scores = _LastRequestedList;

            // The && short-circuits, so DBManager is asked only in global mode; if it accepts the
            // request the rows are filled later by HighScoreCallback, and the down button stays
            // hidden until then.
            if (_CurrentToggleType == TOGGLE_TYPES.GLOBAL_AND_LOCAL
                && Doodle_Defense.DBManager.DBTryGetHighScores(ID, ScoresPerPage, _TopIndexNumber, HighScoreCallback))
            {
                _MoreDataBelow = false;
               
            }
            else {
                // Fallback and local path: if the file does not open, data stays the empty entry
                // and ProcessNewList gets an empty list, leaving the rows blank.
                if (GameMaterial.HighScores.HighScores.GetInstance().OpenAndLoadFile()) {
                    data = HighScores.HighScores.GetInstance().GetLevelData(ID);
                }
                ProcessNewList(data.scores);
            }

            // Shows top_time as minutes and seconds with 1800 units to a minute and 30 to a
            // second; e.g. 5430 gives 5430/1800 = 3 and 5430%1800/30 = 1, padded to "3:01".
            int secondsMinutes = data.top_time % 1800 / 30;
            string extraPad = (secondsMinutes >= 10) ? "" : "0";
            ft_Top_Time.Text = (data.top_time / 1800).ToString() + ":" + extraPad + secondsMinutes.ToString();
            ft_Top_DMG.Text = data.top_TotalDmg.ToString();
            ft_Top_DPS.Text = data.top_avgDPS.ToString();
            ft_Top_Path.Text = data.top_longestPath.ToString();
            return true;
        }

        /// <summary>
        /// Sorts the list with MiscHelper.SortList and writes up to ScoresPerPage names and scores
        /// into the rows from row 0, leaving ranks as LoadUpLevel set them. A null or empty list
        /// changes nothing, and any exception is swallowed, leaving the rows filled up to that
        /// point.
        /// </summary>
        private void ProcessNewList(List<GameMaterial.HighScores.ScoreData> tempList)
        {
            try
            {
                if (tempList != null
                    && tempList.Count > 0)
                {
                    List<GameMaterial.HighScores.ScoreData> data =
                        Doodle_Defense.GameMaterial.MiscHelper.SortList(tempList);
                    int count = 0;
                    foreach (GameMaterial.HighScores.ScoreData hsd in data)
                    {
                        highScoreArray_Name[count].Text = hsd.name;
                        highScoreArray_Score[count].Text = hsd.score.ToString();
                        count++;
                        if (count >= ScoresPerPage)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Receives one page from the database request: exactly ScoresPerPage rows sets
        /// _MoreDataBelow so the down button appears, and the rows are copied into a new list and
        /// written by ProcessNewList. A null or empty reply leaves the rows blank and down hidden.
        /// </summary>
        private void HighScoreCallback(List<GameMaterial.HighScores.ScoreData> callbackData) {
            _MoreDataBelow = false;
            List<GameMaterial.HighScores.ScoreData> tempList = new List<GameMaterial.HighScores.ScoreData>();
            if (callbackData != null
                && callbackData.Count > 0)
            {
                if (callbackData.Count == ScoresPerPage) {
                    _MoreDataBelow = true;
                }
                foreach (GameMaterial.HighScores.ScoreData hsd in callbackData)
                {
                    tempList.Add(hsd);
                }
                ProcessNewList(tempList);
            }
            else
            {
                _MoreDataBelow = false;
            }
        }

        /// <summary>
        /// This is the callback function for the left/right buttons!
        /// </summary>
        /// <param name="amountCycled"></param>
        public void CycleEntries(int amountCycled)
        {
            // Wraps the level index around both ends; e.g. with 5 levels, 0 - 1 gives -1 and then
            // 4, and 4 + 1 gives 5 and then 0. Only a step smaller than numberOfEntries lands back
            // in range.
            currentLevelCounter += amountCycled;
            if (currentLevelCounter < 0)
            {
                currentLevelCounter = numberOfEntries + currentLevelCounter;
            }
            else if (currentLevelCounter >= numberOfEntries)
            {
                currentLevelCounter -= numberOfEntries;
            }

            // Reopens the file to read the level list, shows the level at the new index, then
            // closes the file again.
            if (GameMaterial.HighScores.HighScores.GetInstance().OpenAndLoadFile())
            {
                List<GameMaterial.HighScores.LevelHSEntry> allData = GameMaterial.HighScores.HighScores.GetInstance().GetAllHSData();
                if (allData != null
                    && allData.Count != 0)
                {
                    LoadUpLevel(allData[currentLevelCounter].LevelID);
                }
                GameMaterial.HighScores.HighScores.GetInstance().CloseAndUnloadFile();    //We will unload the file now.
            }
        }

        /// <summary>
        /// This is the callback function for the top down lists
        /// </summary>
        public void CycleEntriesVertical(int amountCycled) {
            // Only global mode pages: down moves on only when _MoreDataBelow is set, up always
            // moves back and is clamped at 0, and a move triggers a reload. E.g. top 10 going up
            // gives 0 and reloads; top 0 going up gives -10, clamped to 0, and reloads the first
            // page again.
            bool shouldLoad = false;
            if (_CurrentToggleType == TOGGLE_TYPES.GLOBAL_AND_LOCAL) {
                if (amountCycled > 0) {
                    if (_MoreDataBelow) {
                        _TopIndexNumber += amountCycled;
                        shouldLoad = true;
                    }
                }
                if (amountCycled < 0) {
                    _TopIndexNumber += amountCycled;
                    shouldLoad = true;
                }
                if (_TopIndexNumber < 0) {
                    shouldLoad = true;
                    _TopIndexNumber = 0;
                }
                if (shouldLoad) LoadUpLevel(_LastLoadedLevel);
                // Closes the file even when no reload happened.
                GameMaterial.HighScores.HighScores.GetInstance().CloseAndUnloadFile();    //We will unload the file now.
            }
            else {
                // In local-only mode the page offset is only reset, with no reload.
                _TopIndexNumber = 0;
            }
        }
        #endregion
    }
}
