/*
 * Pause overlay. On each entry it copies game statistics into text fields, fades in and waits for
 * a choice among main menu, resume, retry and mute. Update runs a stage machine: INITIALIZE resets
 * input and buttons and calls UpdateValues once, so the figures stay fixed while paused. IDLE
 * turns touch press/release pairs into a recorded choice, a fade stage follows, and EXIT acts on
 * the choice and resets the stage. Resuming fades only this screen, while every other way out also
 * forces the background screen to black. selectedChoice links IDLE to EXIT, and null means the
 * gamepad Back button was used.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Graphics.Animation;
using Graphics.Display;
using Graphics.ScreenManager;
using Resolution = Graphics.ScreenManager.Resolution;
using Graphics.InputManager;
using Graphics.Display.Buttons;
using Graphics.Settings;
using Path_Finding;
using Doodle_Defense;
using GameMaterial.Miscellaneous;

namespace GameMaterial.Screens
{
    class SCR_Pause : Screen
    {
        enum ScreenStage
        {
            INITIALIZE,
            FADEIN,
            IDLE,
            FADEOUT,
            FADEOUTANDEXIT,
            EXIT
        }

        /// <summary>
        /// These values become button IDs through ToString, and EXIT compares selectedChoice
        /// against the same strings. Renaming a member therefore changes both sides together.
        /// </summary>
        enum Destinations
        {
            RESUME,
            MAINMENU,
            RESTART
        }

        #region Variables
        ScreenStage SS = ScreenStage.INITIALIZE;
        FloatingText ft_lives, ft_waves, ft_gold, ft_timePlayed, ft_timeToNextWave, ft_gridLength;
        FloatingText ft_score, ft_eneLeaked, ft_eneKilled, ft_goldEarned;
        FloatingText ft_totalDmg, ft_avgDPS, ft_avgDPSThisRound;
        FloatingText ft_DMG_Norm, ft_DMG_Fire, ft_DMG_Frost;
        FloatingText ft_BurnDMG, ft_FrostDMG;
        FloatingText ft_longestPath;
        Button muteBtn;
        Button[] buttons = new Button[3];
        /// <summary>
        /// ID of the released button, or null when the player leaves through the gamepad Back
        /// button. EXIT sends a null choice to the selection screen.
        /// </summary>
        string selectedChoice = null;
        #endregion


        public SCR_Pause()
            : base("PAUSE")
        { }


        public override void LoadScreenContent()
        {
            // Keeps repeated load calls from adding duplicate buttons and texts to the component
            // lists.
            if (!IsLoaded)
            {
                Graphics.InputManager.InputManager.ResetInputInfo();
                background = new AnimatedEntity("Artwork\\Screens\\Pause", 0.2f, false);
                ScreenComponents.Add(background);
                #region Loading Buttons
                buttons[0] = new Button(Destinations.MAINMENU.ToString(), "Artwork\\Buttons\\Pause\\MainMenu", new Vector2(122, 313), 1, 2, 0.1f);
                buttons[1] = new Button(Destinations.RESUME.ToString(), "Artwork\\Buttons\\Pause\\Resume", new Vector2(425, 313), 1, 2, 0.1f);
                buttons[2] = new Button(Destinations.RESTART.ToString(), "Artwork\\Buttons\\Pause\\Retry", new Vector2(534, 226), 1, 2, 0.1f);
                // Adding the buttons to ScreenComponents means the shared fades and the Draw loop
                // act on them along with the background.
                foreach (Button btn in buttons)
                    ScreenComponents.Add(btn);
                muteBtn = new Button("MUTE", "Artwork\\Buttons\\btn_Mute", new Vector2(130, 51), 2, 2, 0f);
                ScreenComponents.Add(muteBtn);
                // Uses a step of 255, the same call FADEOUTANDEXIT makes after its fade has
                // finished. A newly loaded screen therefore enters its first FADEIN from the same
                // transition call as a reused one.
                TransitionComponents(255, Color.Transparent, false);
                #endregion
                base.LoadScreenContent();

                #region Loading Display Text
                // One Rectangle is reused for every text. It is a struct, so each FloatingText
                // gets a copy, and later edits do not move earlier texts. Fields left unchanged
                // carry over: ft_goldEarned keeps width 70 from ft_eneKilled, and every box keeps
                // height 21.
                Rectangle displayBounds = new Rectangle(708, 103, 45, 21);
                ft_lives = new FloatingText(FloatingText.Alignment.MIDDLE, displayBounds, Game1.font_Sketch, Color.Red, 0.1f, 1.1f);
                displayBounds.Y += 114;
                ft_waves = new FloatingText(FloatingText.Alignment.MIDDLE, displayBounds, Game1.font_Sketch, Color.Blue, 0.1f, 1.1f);
                displayBounds.Y += 116;
                ft_gold = new FloatingText(FloatingText.Alignment.MIDDLE, displayBounds, Game1.font_Sketch, Color.Green, 0.1f, 1.1f);
                // The left column mirrors the right one at X = 46, starting again at Y = 103 with
                // similar vertical steps.
                displayBounds.X = 46; displayBounds.Y = 103;
                ft_timePlayed = new FloatingText(FloatingText.Alignment.MIDDLE, displayBounds, Game1.font_Sketch, Color.Black, 0.1f, 1.1f);
                displayBounds.Y += 113;
                ft_timeToNextWave = new FloatingText(FloatingText.Alignment.MIDDLE, displayBounds, Game1.font_Sketch, Color.Black, 0.1f, 1.1f);
                displayBounds.Y += 116;
                ft_gridLength = new FloatingText(FloatingText.Alignment.MIDDLE, displayBounds, Game1.font_Sketch, Color.Black, 0.1f, 1.1f);

                // The centre-panel texts are left-aligned, and each is given its own width.
                displayBounds.X = 196; displayBounds.Y = 161; displayBounds.Width = 200;
                ft_score = new FloatingText(FloatingText.Alignment.LEFT, displayBounds, Game1.font_Sketch, Color.Black, 0.1f, 0.9f);
                displayBounds.X = 268; displayBounds.Y = 177; displayBounds.Width = 50;
                ft_eneLeaked = new FloatingText(FloatingText.Alignment.LEFT, displayBounds, Game1.font_Sketch, Color.Black, 0.1f, 0.9f);
                displayBounds.X = 256; displayBounds.Y = 192; displayBounds.Width = 70;
                ft_eneKilled = new FloatingText(FloatingText.Alignment.LEFT, displayBounds, Game1.font_Sketch, Color.Black, 0.1f, 0.9f);
                displayBounds.X = 247; displayBounds.Y = 207;
                ft_goldEarned = new FloatingText(FloatingText.Alignment.LEFT, displayBounds, Game1.font_Sketch, Color.Black, 0.1f, 0.9f);

                displayBounds.X = 441; displayBounds.Y = 159; displayBounds.Width = 150;
                ft_totalDmg = new FloatingText(FloatingText.Alignment.LEFT, displayBounds, Game1.font_Sketch, Color.Black, 0.1f, 0.9f);
                displayBounds.X = 434; displayBounds.Y = 175;
                ft_avgDPS = new FloatingText(FloatingText.Alignment.LEFT, displayBounds, Game1.font_Sketch, Color.Black, 0.1f, 0.9f);
                displayBounds.X = 491; displayBounds.Y = 190; displayBounds.Width = 35;
                ft_avgDPSThisRound = new FloatingText(FloatingText.Alignment.LEFT, displayBounds, Game1.font_Sketch, Color.Black, 0.1f, 0.9f);

                displayBounds.X = 332; displayBounds.Y = 238; displayBounds.Width = 62;
                ft_DMG_Norm = new FloatingText(FloatingText.Alignment.MIDDLE, displayBounds, Game1.font_Sketch, Color.Black, 0.1f, 0.9f);
                displayBounds.X = 395; displayBounds.Y = 238;
                ft_DMG_Fire = new FloatingText(FloatingText.Alignment.MIDDLE, displayBounds, Game1.font_Sketch, Color.Red, 0.1f, 0.9f);
                displayBounds.X = 458; displayBounds.Y = 238; displayBounds.Width = 54;
                ft_DMG_Frost = new FloatingText(FloatingText.Alignment.MIDDLE, displayBounds, Game1.font_Sketch, Color.Blue, 0.1f, 0.9f);

                displayBounds.X = 415; displayBounds.Y = 255; displayBounds.Width = 200;
                ft_BurnDMG = new FloatingText(FloatingText.Alignment.LEFT, displayBounds, Game1.font_Sketch, Color.Red, 0.1f, 0.9f);
                displayBounds.X = 435; displayBounds.Y = 270;
                ft_FrostDMG = new FloatingText(FloatingText.Alignment.LEFT, displayBounds, Game1.font_Sketch, Color.Blue, 0.1f, 0.9f);

                displayBounds.X = 638; displayBounds.Y = 180; displayBounds.Width = 60;
                ft_longestPath = new FloatingText(FloatingText.Alignment.LEFT, displayBounds, Game1.font_Sketch, Color.Black, 0.1f, 0.9f);

                ScreenStrings.Add(ft_lives);
                ScreenStrings.Add(ft_waves);
                ScreenStrings.Add(ft_gold);
                ScreenStrings.Add(ft_timePlayed);
                ScreenStrings.Add(ft_timeToNextWave);
                ScreenStrings.Add(ft_gridLength);

                ScreenStrings.Add(ft_score);
                ScreenStrings.Add(ft_eneLeaked);
                ScreenStrings.Add(ft_eneKilled);
                ScreenStrings.Add(ft_goldEarned);

                ScreenStrings.Add(ft_totalDmg);
                ScreenStrings.Add(ft_avgDPS);
                ScreenStrings.Add(ft_avgDPSThisRound);

                ScreenStrings.Add(ft_DMG_Norm);
                ScreenStrings.Add(ft_DMG_Fire);
                ScreenStrings.Add(ft_DMG_Frost);
                ScreenStrings.Add(ft_BurnDMG);
                ScreenStrings.Add(ft_FrostDMG);

                ScreenStrings.Add(ft_longestPath);

                // This is set after construction, so it replaces whatever scale the constructor
                // gave the waves text, which can hold a current/max pair.
                ft_waves.scale = 0.9f;
                #endregion
            }
        }

        /// <summary>
        /// Called only from INITIALIZE. It recomputes the derived statistics and writes every
        /// figure into its text. Times are counted in ticks and divided by 30 to get seconds,
        /// matching the 60 * 30 ticks per minute used for the clock below.
        /// </summary>
        private void UpdateValues()
        {
            // Marks the round's end as now, so the round DPS covers the span from rnd_start up to
            // the pause.
            Statistics.rnd_end = Statistics.timePlayed;
            // A zero quotient shows the raw total damage instead of dividing by zero. Example with
            // whole-number ticks: totalDmg 900 and 95 ticks since firstcontact give 95 / 30 = 3
            // and avgDPS 300, while 20 ticks give 0 and the 900 is shown as is.
            if ((Statistics.timePlayed - Statistics.firstcontact) / 30 != 0)
                Statistics.avgDPS = Statistics.totalDmg / ((Statistics.timePlayed - Statistics.firstcontact) / 30);
            else
                Statistics.avgDPS = Statistics.totalDmg;
            if ((Statistics.rnd_end - Statistics.rnd_start) / 30 != 0)
                Statistics.avgDPSThisRound = Statistics.rnd_dmg / ((Statistics.rnd_end - Statistics.rnd_start) / 30);
            else
                Statistics.avgDPSThisRound = Statistics.rnd_dmg;
            // Recomputes each path and keeps Statistics.gridLength as the largest pathNodeCount -
            // 2 seen so far. This code never lowers it.
            foreach (Pathing path in GameController.waveManager.pathing)
            {
                path.FindPath(path.GridPointStart, path.GridPointEnd, true);
                if (path.pathNodeCount - 2 > Statistics.gridLength)
                    Statistics.gridLength = path.pathNodeCount - 2;
            }
            ft_lives.Text = Statistics.lives.ToString();
            // A waves_max of -1 shows only the current wave. Otherwise the text reads current/max,
            // for example 4/20.
            if (Statistics.waves_max != -1)
                ft_waves.Text = Statistics.waves_cur.ToString() + '/' + Statistics.waves_max.ToString();
            else
                ft_waves.Text = Statistics.waves_cur.ToString();
            ft_gold.Text = Statistics.gold.ToString();
            // Seconds within the current minute, padded to two digits. With timePlayed 4000: 4000
            // % 1800 = 400, 400 / 30 = 13, and 4000 / 1800 = 2, so the clock reads 2:13. Five
            // seconds would read 05.
            int s = Statistics.timePlayed % (60 * 30) / 30;
            string ss;
            if (s < 10)
                ss = "0" + s.ToString();
            else
                ss = s.ToString();
            ft_timePlayed.Text = (Statistics.timePlayed / (60 * 30)).ToString() + ":" + ss;

            // A negative time to the next wave is shown as 0.
            ft_timeToNextWave.Text = Statistics.timeToNextWave / 30 >= 0 ? (Statistics.timeToNextWave / 30).ToString() : "0";
            // Cleared before building one a/b/... entry per path. The slash goes only before the
            // second and later values. These counts come from this second FindPath call, not from
            // the stored maximum.
            ft_gridLength.Text = string.Empty;
            foreach (Pathing path in GameController.waveManager.pathing)
            {
                path.FindPath(path.GridPointStart, path.GridPointEnd, true, true, true);
                if (!string.IsNullOrEmpty(ft_gridLength.Text))
                    ft_gridLength.Text += "/";
                ft_gridLength.Text += (path.pathNodeCount - 2).ToString();
            }
            ft_score.Text = Statistics.score.ToString();
            ft_eneLeaked.Text = Statistics.eneLeaked.ToString();
            ft_eneKilled.Text = Statistics.eneKilled.ToString();
            ft_goldEarned.Text = Statistics.goldEarned.ToString();
            ft_totalDmg.Text = Statistics.totalDmg.ToString();
            ft_avgDPS.Text = Statistics.avgDPS.ToString();
            ft_avgDPSThisRound.Text = Statistics.avgDPSThisRound.ToString();
            ft_DMG_Norm.Text = Statistics.DMG_Norm.ToString();
            ft_DMG_Fire.Text = Statistics.DMG_Fire.ToString();
            ft_DMG_Frost.Text = Statistics.DMG_Frost.ToString();
            ft_BurnDMG.Text = Statistics.BurnDMG.ToString();
            ft_FrostDMG.Text = Statistics.FrostDMG.ToString();
            ft_longestPath.Text = Statistics.longestPath.ToString();
        }

        public override void Update()
        {
            switch (SS)
            {
                case ScreenStage.INITIALIZE:
                    // Each entry clears leftover input, the previous choice and any pressed look
                    // on the controls, so a touch made before pausing does not carry over.
                    Graphics.InputManager.InputManager.ResetInputInfo();
                    selectedChoice = null;
                    foreach (Button button in buttons)
                    {
                        button.ChangeState(false);
                        button.isPressed = false;
                    }

                    muteBtn.ChangeState(false);
                    muteBtn.isPressed = false;
                    Visible = true;
                    // The mute button's image cycle follows the saved setting: cycle 1 when muted,
                    // 2 otherwise.
                    if (GameSettings.mute_Audio)
                        muteBtn.SetSequenceCycle(1, Button.ButtonState.UNPRESSED);
                    else
                        muteBtn.SetSequenceCycle(2, Button.ButtonState.UNPRESSED);
                    // Statistics are read once per pause here and are not refreshed during IDLE.
                    UpdateValues();
                    SS = ScreenStage.FADEIN;
                    break;
                case ScreenStage.FADEIN:
                    if (TransitionComponents(20, fullColor, true))
                        SS = ScreenStage.IDLE;
                    break;
                case ScreenStage.IDLE:
                    //Confirm inputs here
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back))
                    {
                        // Marks the input as handled, so the touch checks below ignore this frame.
                        // selectedChoice stays null, which EXIT treats as going to SELECTION.
                        InputManager.InputResolved = true;
                        SS = ScreenStage.FADEOUTANDEXIT;
                    }

                    // A touch is claimed by the first control whose box contains it while
                    // InputResolved is still false, so one touch acts on at most one control per
                    // frame. A press shows the pressed look, and a release inside the box commits
                    // the choice. A pressed button that no longer holds the touch goes back to
                    // unpressed, so sliding off cancels it.
                    foreach (Button button in buttons)
                    {
                        if (button.boundingBox.Contains(InputManager.touchLocation)
                            && !InputManager.InputResolved)
                        {
                            InputManager.InputResolved = true;
                            if (InputManager.IsPressed)
                            {
                                if (!button.isPressed)
                                {
                                    button.ChangeState(true);
                                }
                            }
                            else if (InputManager.IsReleased)
                            {
                                // RESUME fades only this screen. RESTART and MAINMENU both take
                                // FADEOUTANDEXIT, which also fades the background screen.
                                selectedChoice = button.ID;
                                if (button.ID == Destinations.RESUME.ToString())
                                    SS = ScreenStage.FADEOUT;
                                else if (button.ID == Destinations.RESTART.ToString())
                                    SS = ScreenStage.FADEOUTANDEXIT;
                                else
                                    SS = ScreenStage.FADEOUTANDEXIT;
                            }
                        }
                        else
                        {
                            if (button.isPressed)
                                button.ChangeState(false);
                        }
                    }

                    if (muteBtn.boundingBox.Contains(InputManager.touchLocation)
                        && !InputManager.InputResolved)
                    {
                        InputManager.InputResolved = true;
                        if (InputManager.IsPressed)
                        {
                            if (!muteBtn.isPressed)
                            {
                                muteBtn.ChangeState(true);
                            }
                        }
                        else if (InputManager.IsReleased)
                        {
                            // On release, the image cycle and the mute setting are toggled
                            // together, keeping them in step with the cycle chosen in INITIALIZE.
                            muteBtn.AdvanceSequenceCycle();
                            GameSettings.ChangeAudio(!GameSettings.mute_Audio, true);
                        }
                    }
                    else
                    {
                        if (muteBtn.isPressed)
                            muteBtn.ChangeState(false);
                    }
                    break;
                case ScreenStage.FADEOUT:
                    // Resume path: fades to transparent and leaves the background screen alone.
                    if (TransitionComponents(20, Color.Transparent, false))
                        SS = ScreenStage.EXIT;
                    break;
                case ScreenStage.FADEOUTANDEXIT:
                    // Called on every frame of this stage, alongside this screen's own fade to
                    // black.
                    ScreenManager.ForceFadeBackgroundScreen(20, Color.Black);
                    if (TransitionComponents(20, Color.Black, false))
                    {
                        SS = ScreenStage.EXIT;
                        // Once the fade has finished, a single 255-step transition to transparent
                        // runs before EXIT.
                        TransitionComponents(255, Color.Transparent, false);
                    }
                    break;
                case ScreenStage.EXIT:
                    // Every branch calls UnMinimize first. The choice decides what else happens.
                    if (selectedChoice == Destinations.RESUME.ToString())
                    {
                        ScreenManager.UnMinimize();
                    }
                    else if (selectedChoice == Destinations.MAINMENU.ToString())
                    {
                        ScreenManager.UnMinimize();
                        ScreenManager.UnLoadScreen("INGAME");
                        ScreenManager.GoToScreen("TITLE");
                    }
                    else if (selectedChoice == Destinations.RESTART.ToString())
                    {
                        ScreenManager.UnMinimize();
                        ScreenManager.UnLoadScreen("INGAME");
                        // Restart unloads INGAME and goes through LOADING, whose loading stage
                        // loads the INGAME, PAUSE and WINLOSS content again.
                        ScreenManager.GoToScreen("LOADING");
                    }
                    else
                    {
                        // Reached with a null choice from the gamepad Back button. Here GoToScreen
                        // runs before UnLoadScreen, the reverse of the two branches above.
                        ScreenManager.UnMinimize();
                        ScreenManager.GoToScreen("SELECTION");
                        ScreenManager.UnLoadScreen("INGAME");
                    }
                    // Resetting the stage makes the next pause start by refreshing the values and
                    // the buttons.
                    SS = ScreenStage.INITIALIZE;
                    break;
            }

            base.Update();
        }

        public override void Draw()
        {
            // Deferred mode draws in call order, so components appear in ScreenComponents order
            // and then the texts. The depth values passed do not reorder them.
            spritebatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null,
                Resolution.Resolutions.rasterizerState, null, Resolution.Resolutions.globalTransformation);

            foreach (AnimatedEntity ent in ScreenComponents)
                spritebatch.Draw(ent.texture, ent.position,
                    ent.frames[ent.currentFrame].image,
                    ent.curColor, ent.rotation,
                    ent.origin, ent.scale, SpriteEffects.None,
                    ent.depth);
            // Every text is drawn with Game1.font_Sketch and without a Visible check, unlike the
            // loop in the loading screen.
            foreach (FloatingText strings in ScreenStrings)
                spritebatch.DrawString(Game1.font_Sketch, strings.Text,
                    strings.position + strings.offset,
                    strings.curColor, 0f,
                    Vector2.Zero, strings.scale, SpriteEffects.None,
                    strings.depth);

            spritebatch.End();

            base.Draw();
        }
    }
}
