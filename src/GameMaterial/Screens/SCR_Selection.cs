#region Using Statements
using System;
using System.Collections.Generic;
using Doodle_Defense;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Graphics.ScreenManager;
using Graphics.Animation;
using Graphics.Display;
using Graphics.Display.Buttons;
using Graphics.InputManager;
using Graphics.ScreenManager.Resolution;
using GameMaterial.LevelLoader;
using GameMaterial.Levels;
#endregion

namespace GameMaterial.Screens
{
    /// <summary>
    /// Level selection screen, "SELECTION". Panel 0 holds a ten-level grid for the chosen world,
    /// and panel 1 a scrolling list of extra modes. The star total decides which entries are
    /// unlocked.
    /// </summary>
    class SCR_Selection : Screen
    {
        /// <summary>
        /// Static, so it outlives unloads of this screen and is shared with other screens. It holds
        /// one entry per level or mode ID.
        /// </summary>
        public static List<LevelProgression> StarProgress = new List<LevelProgression>();
        enum ScreenStage
        {
            INITIALIZE, FADEIN, IDLE, FADEOUT, CONTINUE
        }
        ScreenStage SS = ScreenStage.INITIALIZE;

        /// <summary>
        /// Upper-cased ID of the chosen entry. It is null until something is chosen, and reset in
        /// INITIALIZE.
        /// </summary>
        public static string SelectedLevelID;
        private AnimatedEntity fill;
        private List<Panel> panels;
        private FloatingText ft_StarCount;
        private List<TextButton> WorldButtons;
        /// <summary>
        /// World numbers start at 1, matching the "WORLD n" button IDs and the counters in Update
        /// and SelectWorld.
        /// </summary>
        private int _SelectedWorld = 1;
        bool canExitLoop = false;
        bool exiting = false;

        /// <summary>
        /// CONSTRUCTOR
        /// </summary>
        public SCR_Selection()
            : base("SELECTION")
        {
        }

        /// <summary>
        /// This method assigns a new value to ScreenComponents, ScreenStrings, and ScreenEvents
        /// Do not call this method, call the LoadContent in the ScreenManager.cs
        /// </summary>
        public override void LoadScreenContent()
        {
            if (IsLoaded == false)
            {
                panels = new List<Panel>();

                #region Background Information
                background = new AnimatedEntity("Artwork\\Screens\\Selection", 0.9f, false);
                background.Visible = true;
                ScreenComponents.Add(background);

                fill = new AnimatedEntity("Artwork\\Plain", 1f, false);
                fill.scale = 200;
                fill.Visible = true;
                ScreenComponents.Add(fill);
                #endregion

                #region Levels and Modes
                Vector2 spawnPos;
                TextButton TB;
                #region World Levels
                spawnPos = Vector2.Zero;
                LevelLoader.LevelLoader ll = new LevelLoader.LevelLoader();
                int worldNum = ll.GetLevelExpansions();
                _SelectedWorld = 1;
                spawnPos.X = 45;
                spawnPos.Y = 104;
                WorldButtons = new List<TextButton>();
                // At most four world buttons are made, two per row: worlds 1–2 on the first row,
                // 3–4 on the second. Further worlds get no button.
                for (int i = 0; i < worldNum; i++)
                {
                    TextButton worldButton = new TextButton("WORLD " + (i + 1).ToString(), "Artwork\\Buttons\\Selection\\btn_WorldSelect", spawnPos, 1, 2, .5f, 1f);
                    worldButton.text.Text = "World " + (i + 1).ToString();
                    worldButton.text.offset.Y += 12f;
                    ScreenComponents.Add(worldButton);
                    ScreenStrings.Add(worldButton.text);
                    WorldButtons.Add(worldButton);

                    spawnPos.X += (worldButton.boundingBox.Width + 10);

                    if (i + 1== 2)
                    {
                        spawnPos.Y += WorldButtons[0].boundingBox.Height + 5;
                        spawnPos.X = 45;
                    }

                    if (i + 1 >= 4)
                        break;
                }

                // Panel content height is 130 per world plus 10. Example: 2 worlds give 270
                // against a box 235 high, so minScrollPos is -35.
                Panel PP = new Panel(new List<TextButton>(), (worldNum * 130) + 10, new Rectangle(23, 104, 375, 235));
                panels.Add(PP);
                #endregion

                #region Extra Modes
                List<string> ModesList = ll.GetExtraModes();

                // 45 per mode plus 5. Example: 3 modes give 140, which is under 270, so the list
                // cannot scroll; 6 modes give 275, so minScrollPos is -5.
                Panel PP2 = new Panel(new List<TextButton>(), (ModesList.Count * 45) + 5, new Rectangle(403, 104, 375, 270));

                spawnPos = new Vector2(416, 109);
                foreach (string mode in ModesList)
                {
                    TB = new TextButton(mode, "Artwork\\Buttons\\Selection\\FreePlay", spawnPos, 2, 2, .95f, 1.5f);
                    TB.text.position.Y += 5;
                    TB.text.boundingBox.Y += 5;
                    PP2.items.Add(TB);

                    spawnPos.Y += 45; 
                }
                panels.Add(PP2);
                #endregion

                // This must follow the world buttons and panel 1, because the expected level count
                // is taken from both.
                LoadUpStarProgress(ll);

                // Run after StarProgress is loaded, because the new level buttons take their lock
                // state and star frame from it.
                SelectWorld("WORLD 1",1, false);
                ll = null;
                // Panel 1's buttons are added here once. Panel 0's are added and replaced inside
                // SelectWorld.
                foreach (TextButton TB2 in panels[1].items)
                {
                    ScreenComponents.Add(TB2);
                    ScreenStrings.Add(TB2.text);
                }
                #endregion

                #region Star Count
                // Created after SelectWorld, so the first star text is written by the SelectWorld
                // call in INITIALIZE.
                ft_StarCount = new FloatingText(FloatingText.Alignment.LEFT, new Rectangle(641, 415, 140, 42), Doodle_Defense.Game1.font_Sketch, Color.Black, 0f, 2.5f);
                ScreenStrings.Add(ft_StarCount);
                #endregion
                base.LoadScreenContent();
            }
        }

        /// <summary>
        /// Allows the game screen to run logic.
        /// Ideally, this should only be called by the screen manager.
        /// </summary>
        public override void Update()
        {
            switch (SS)
            {
                #region INITIALIZE
                case ScreenStage.INITIALIZE:
                    #region Prepare for Screen Transition
                    exiting = false;
                    ScreenManager.UnLoadScreen("WINLOSS");
                    SelectedLevelID = null;

                    InputManager.ResetInputInfo();
                    Visible = true;

                    foreach (Panel P in panels)
                    {
                        foreach (TextButton B in P.items)
                        {
                            B.ChangeState(false);
                        }
                    }

                    #endregion

                    #region Start The Screen
                    // Rebuilds the grid for the last chosen world without showing it at once, so
                    // the new buttons fade in with the screen.
                    SelectWorld("WORLD " + _SelectedWorld.ToString(), _SelectedWorld, false);
                    SS = ScreenStage.FADEIN;
                    #endregion

                    //reset
                    foreach (Panel P in panels)
                    {
                        foreach (TextButton B in P.items)
                        {
                            B.ChangeState(false);
                        }
                    }
                    break;
                #endregion

                #region FADEIN
                case ScreenStage.FADEIN:
                    #region Transition the Graphic Components
                    if (TransitionComponents(11, fullColor, true))
                    {
                        SS = ScreenStage.IDLE;
                    }
                    #endregion
                    break;
                #endregion

                #region IDLE
                case ScreenStage.IDLE:
                    // Back sets exiting, which makes FADEOUT go to "TITLE".
                    if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                    {
                        InputManager.InputResolved = true;
                        SS = ScreenStage.FADEOUT;
                        exiting = true;
                    }

                    #region Update Panels
                    // Only the extra-modes panel is updated, so only it scrolls.
                    if (panels.Count > 1)
                    {
                        if (panels[1] != null)
                            panels[1].Update();
                    }
                    #endregion

                    #region Proccess Input
                    canExitLoop = false;
                    int worldCount = 1;

                    // The press phase only highlights. The release phase below selects a world or
                    // opens an entry.
                    if (InputManager.IsPressed && !InputManager.IsReleased && !InputManager.InputResolved)
                    {
                        #region World Selected
                        foreach (Button B in WorldButtons)
                        {
                            if (B.boundingBox.Contains(InputManager.touchLocation))
                            {
                                InputManager.InputResolved = true;

                                if (!B.isPressed)
                                {
                                    B.ChangeState(true);
                                }
                                canExitLoop = true;
                            }
                            else
                            {
                                // worldCount runs from 1 like _SelectedWorld, so the current
                                // world's button keeps its highlight when the touch is elsewhere.
                                if (_SelectedWorld != worldCount && B.isPressed)
                                {
                                    B.ChangeState(false);
                                }

                            }

                            worldCount++;
                        }

                        if (!InputManager.InputResolved)
                        {
                            foreach (Panel P in panels)
                            {
                                if (P.boundingBox.Contains(InputManager.touchLocation))
                                {
                                    foreach (TextButton TB in P.items)
                                    {
                                        if (TB.boundingBox.Contains(InputManager.touchLocation))
                                        {
                                            InputManager.InputResolved = true;
                                            if (!TB.isPressed)
                                            {
                                                TB.ChangeState(true);
                                            }
                                            canExitLoop = true;
                                        }
                                        else
                                        {
                                            if (TB.isPressed)
                                            {
                                                TB.ChangeState(false);
                                            }
                                        }
                                    }
                                }
                            }

                        }

                        if (canExitLoop) break;
                        #endregion
                    }
                    else if (InputManager.IsReleased && !InputManager.InputResolved && !InputManager.IsMoving)
                    {
                        foreach (TextButton B in WorldButtons)
                        {
                            if (B.boundingBox.Contains(InputManager.touchLocation))
                            {
                                InputManager.InputResolved = true;
                                // Takes the last two characters of "World n". Example: "World 3"
                                // gives " 3", which int.Parse accepts with its leading space,
                                // giving 3; "World 12" gives 12.
                                int worldNumber = int.Parse(B.text.Text.Substring(B.text.Text.Count() - 2));

                                SelectWorld(B.text.Text, worldNumber, true);

                            }
                        }

                        if (!InputManager.InputResolved)
                        {
                            foreach (Panel P in panels)
                            {
                                if (P.boundingBox.Contains(InputManager.touchLocation))
                                {
                                    foreach (TextButton TB in P.items)
                                    {
                                        if (TB.boundingBox.Contains(InputManager.touchLocation))
                                        {
                                            bool dontAllowSelect = false;
                                            // While the panel is still moving faster than 1 per
                                            // tick, a tap does not open an entry, so the end of a
                                            // fling cannot choose a level.
                                            if (Math.Abs(P.yVel) > 1 || Math.Abs(P.yAccel) > 1)
                                            {
                                                dontAllowSelect = true;
                                            }

                                            if (!dontAllowSelect)
                                            {
                                                InputManager.InputResolved = true;
                                                SelectedLevelID = TB.ID.ToUpper(); 
                                                ScreenManager.LoadScreensContent("LEVELCONFIRMATION");
                                                ScreenManager.GoToAndMinimize("LEVELCONFIRMATION");

                                                LevelLoader.LevelLoader ll = new LevelLoader.LevelLoader();
                                                SS = ScreenStage.FADEOUT;


                                                // The star label reads ":" followed by the total, so
                                                // Substring(1) gives the number. Example: ":27"
                                                // gives 27.
                                                SCR_LevelConfirmation.SetSelectedLevel(SelectedLevelID, ll.GetLevelsRequiredStars(TB.ID), int.Parse(ft_StarCount.Text.Substring(1)));

                                            }

                                        }
                                    }
                                }
                            }

                        }
                    }
                    #endregion
                    break;
                #endregion

                #region FADEOUT
                case ScreenStage.FADEOUT:
                    #region Transition the Graphic Components
                    // If play was not chosen and the screen is not exiting, it passes through
                    // CONTINUE back to INITIALIZE. That resets the buttons and SelectedLevelID.
                    if (SCR_LevelConfirmation.WasPlaySelected || exiting)
                    {
                        if (TransitionComponents(11, Color.Black, false))
                        {
                            // With no selected level, the fade always ends at "TITLE".
                            if (SelectedLevelID != null)
                            {
                                if (exiting)
                                {
                                    SS = ScreenStage.INITIALIZE;
                                    ScreenManager.GoToScreen("TITLE");
                                }
                                else
                                {
                                    SS = ScreenStage.CONTINUE;
                                }
                            }
                            else
                            {
                                if (SelectedLevelID == null || exiting)
                                {
                                    SS = ScreenStage.INITIALIZE;
                                    ScreenManager.GoToScreen("TITLE");
                                }
                            }
                        } 
                    }
                    else
                    {
                        SS = ScreenStage.CONTINUE;
                    }
                    #endregion
                    break;
                #endregion

                #region CONTINUE
                case ScreenStage.CONTINUE:
                    SS = ScreenStage.INITIALIZE;
                    break;
                #endregion
            }

            base.Update();
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// Ideally, this should only be called by the screen manager.
        /// </summary>
        public override void Draw()
        {
            spritebatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null,
                                    Resolutions.rasterizerState, null, Resolutions.globalTransformation);

            foreach (AnimatedEntity E in ScreenComponents)
            {
                if (E.Visible)
                {
                    spritebatch.Draw(E.texture, E.position, E.frames[E.currentFrame].image, E.curColor,
                        E.rotation, E.origin, E.scale, SpriteEffects.None, E.depth);
                }
            }

            foreach (FloatingText T in ScreenStrings)
            {
                if (T.Visible)
                {
                    spritebatch.DrawString(T.font, T.Text, T.position
                        + T.offset, T.curColor, 0f, Vector2.Zero,
                        T.scale, SpriteEffects.None, T.depth);
                }
            }
            spritebatch.End();

            base.Draw();
        }

        /// <summary>
        /// The expected count is 10 per world button plus one per extra mode. Example: 2 worlds and
        /// 3 modes give 23. If the static list already has that many entries, nothing is reloaded.
        /// </summary>
        private void LoadUpStarProgress(LevelLoader.LevelLoader loader)
        {
            int levelCount = 0;

            levelCount += WorldButtons.Count * 10;
            levelCount += panels[1].items.Count;

            if (StarProgress.Count == levelCount)
                return;

            StarProgress = new List<LevelProgression>(LevelProgression.LoadLevelProgression());

            bool ShouldSave = false;
            int requiredStars = -1;
            // IDs with no entry are added with 0 stars, but only if the loader returns a
            // required-star value other than -1. World levels use IDs "1" up to ten times the
            // number of world buttons.
            if (StarProgress.Count != levelCount)
            {
                LevelProgression.totalStars = 0;
                bool Found;
                List<string> LevelIDList = new List<string>();
                int loadingPanel = 0;

                foreach (Panel P in panels)
                {
                    LevelIDList.Clear();
                    if (loadingPanel == 0)
                    {
                        for (int j = 1; j <= (WorldButtons.Count * 10); j++)
                        {
                            LevelIDList.Add(j.ToString());
                        }
                    }
                    else
                    {
                        foreach (TextButton TB in P.items)
                        {
                            LevelIDList.Add(TB.ID);
                        }
                    }

                    foreach (string ID in LevelIDList)
                    {
                        Found = false;
                        foreach (LevelProgression LP in StarProgress)
                        {
                            if (LP.ID == ID)
                            {
                                Found = true;
                                LevelProgression.totalStars += LP.achievedStars;
                                requiredStars = loader.GetLevelsRequiredStars(LP.ID);
                                if (LP.requiredStars != requiredStars)
                                {
                                    // A save is triggered only by a changed requiredStars on an
                                    // existing entry. Entries added above do not trigger one by
                                    // themselves.
                                    ShouldSave = true;
                                    LP.requiredStars = requiredStars;
                                }
                                break;
                            }
                        }

                        if (!Found)
                        {
                            int reqStar = loader.GetLevelsRequiredStars(ID);
                            if (reqStar != -1)
                                StarProgress.Add(new LevelProgression(ID, reqStar, 0));
                        }
                    }

                    loadingPanel++;
                }

                if (ShouldSave)
                {
                    LevelProgression.SaveLevelProgression(StarProgress);
                }
            }
            else
            {
                LevelProgression.totalStars = 0;
                foreach (LevelProgression LP in StarProgress)
                {
                    LevelProgression.totalStars += LP.achievedStars;
                    requiredStars = loader.GetLevelsRequiredStars(LP.ID);
                    if (LP.requiredStars != requiredStars)
                    {
                        ShouldSave = true;
                        LP.requiredStars = requiredStars;
                    }

                }
                if (ShouldSave)
                {
                    LevelProgression.SaveLevelProgression(StarProgress);
                }
            }

        }

        /// <summary>
        /// An entry is locked while the total stars are below its requiredStars. Each button is
        /// matched to its progress entry by ID.
        /// </summary>
        private void LoadCurrentLevelButtonStates(bool showImmediately)
        {
            foreach (TextButton TB in panels[0].items)
            {
                foreach (LevelProgression LP in SCR_Selection.StarProgress)
                {

                    if (LP.ID == TB.ID)
                    {
                        if (LevelProgression.totalStars < LP.requiredStars)
                        {
                            // A locked level shows "x" and the stars it needs, in yellow, using
                            // cycle 6. An unlocked level uses its achievedStars as the cycle
                            // index.
                            TB.text.Text = "x" + LP.requiredStars.ToString();
                            TB.text.fullColor = Color.Yellow;
                            if (showImmediately)
                                TB.text.curColor = TB.text.fullColor;
                            TB.SetSequenceCycle(6, Button.ButtonState.UNPRESSED);
                        }
                        else
                        {
                            TB.text.Text = LP.ID;
                            TB.text.fullColor = Color.Black;
                            if (showImmediately)
                                TB.text.curColor = TB.text.fullColor;
                            TB.SetSequenceCycle(LP.achievedStars, Button.ButtonState.UNPRESSED);

                        }

                    }
                }
            }

            foreach (TextButton TB in panels[1].items)
            {
                foreach (LevelProgression LP in SCR_Selection.StarProgress)
                {

                    if (LP.ID == TB.ID)
                    {
                        if (LevelProgression.totalStars < LP.requiredStars)
                        {
                            // A locked mode shows "ID xN" and uses cycle 1. An unlocked mode uses
                            // cycle 0.
                            TB.text.Text = TB.ID + " x" + LP.requiredStars;
                            TB.text.fullColor = Color.Yellow;
                            TB.SetSequenceCycle(1, Button.ButtonState.UNPRESSED);
                        }
                        else
                        {
                            TB.text.Text = TB.ID;
                            TB.text.fullColor = Color.Black;
                            TB.SetSequenceCycle(0, Button.ButtonState.UNPRESSED);

                        }

                    }
                }
            }

            if (ft_StarCount != null)
            {
                // The ":" prefix is removed again with Substring(1) when a level is opened, so
                // change both together.
                ft_StarCount.Text = ":" + LevelProgression.totalStars;
            }
        }

        /// <summary>
        /// Replaces panel 0's buttons with the chosen world's ten levels, numbered (world - 1) * 10
        /// + 1 onward. Example: world 3 gives 21–30, in two rows of five spaced 65 apart, starting
        /// at (45, 208).
        /// </summary>
        private void SelectWorld(string worldName, int worldNumber, bool showImmediately)
        {
            Panel toPanel;
            Vector2 spawnPos = Vector2.Zero;

            if (panels != null)
            {
                if (panels.Count > 1)
                {
                    toPanel = panels[0];

                    if (toPanel != null)
                    {
                        int curAlpha = 0;

                        foreach (TextButton TB in panels[0].items)
                        {
                            // Only the last old button's red channel is kept. A value of 255 means
                            // the grid was fully shown, so the new buttons appear at once instead
                            // of fading.
                            curAlpha = TB.curColor.R;
                            // Old buttons leave the draw lists before the panel is cleared, so no
                            // stale buttons are drawn.
                            ScreenComponents.Remove(TB);
                            ScreenStrings.Remove(TB.text);

                        }
                        toPanel.items.Clear();
                        spawnPos.X = 45;
                        spawnPos.Y = 208;
                        int levelNumber = (worldNumber - 1) * 10 + 1;
                        _SelectedWorld = worldNumber;
                        for (int i = 0; i < 10; i++)
                        {
                            TextButton TB = new TextButton(levelNumber.ToString(), "Artwork\\Buttons\\Selection\\Small", spawnPos, 2, 7, .95f, 1.7f);
                            TB.text.position.Y += 12;
                            TB.text.boundingBox.Y += 12;
                            toPanel.items.Add(TB);

                            spawnPos.X += 65;

                            if (i == 4)
                            {
                                spawnPos.Y += 65;
                                spawnPos.X = 45;
                            }

                            if ((showImmediately) || (curAlpha == 255))
                            {
                                // Set to true so that LoadCurrentLevelButtonStates also applies
                                // the text colour at once.
                                showImmediately = true;
                                TB.Visible = true;
                                TB.curColor = Color.White;
                                TB.text.curColor = Color.White;
                                TB.text.Visible = true;
                                TB.text.Enabled = true;
                            }
                            levelNumber++;
                        }

                        foreach (TextButton TB in panels[0].items)
                        {
                            ScreenComponents.Add(TB);
                            ScreenStrings.Add(TB.text);
                        }

                        int counter = 1;
                        foreach (TextButton TB in WorldButtons)
                        {
                            if (counter != _SelectedWorld)
                            {
                                TB.ChangeState(false);
                            }
                            else
                            {
                                TB.ChangeState(true);
                            }
                            counter++;
                        }
                        LoadCurrentLevelButtonStates(showImmediately);
                    }
                }
            }

        }


    }

    /// <summary>
    /// Vertical list that follows a drag and then eases back. currentScrollPos stays between
    /// minScrollPos and 0 once it settles.
    /// </summary>
    class Panel
    {
        public List<TextButton> items;
        private float previousScrollPos;
        public float currentScrollPos;
        public float minScrollPos;
        public float yAccel;
        public float yVel;
        public Rectangle boundingBox;
        private float damp;

        public Panel(List<TextButton> _list, int _listHeight, Rectangle _boundingBox)
        {
            items = _list;
            currentScrollPos = 0;
            yAccel = 0;
            yVel = 0;
            boundingBox = _boundingBox;
            // minScrollPos is the box height minus the content height, capped at 0, so content
            // shorter than the box cannot scroll. Example: 235 - 270 = -35.
            minScrollPos = boundingBox.Height - _listHeight;
            if (minScrollPos > 0)
                minScrollPos = 0;
            damp = .4f;
        }

        public void Update()
        {
            previousScrollPos = currentScrollPos;

            if (InputManager.IsThereInput())
            {
                if (boundingBox.Contains(InputManager.touchLocation))
                {
                    if (InputManager.currTouchState == Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Moved)
                    {
                        if (InputManager.touchCollection.Count != 0 && InputManager.lastTouchCollection.Count != 0)
                        {
                            yVel = InputManager.touchCollection[0].Position.Y - InputManager.lastTouchCollection[0].Position.Y;

                            // Moves of 4 pixels or less are ignored. Larger drags scroll the list
                            // and claim the input, so they are not read as taps.
                            if (yVel > 4 || yVel < -4)
                            {
                                currentScrollPos += yVel;
                                InputManager.InputResolved = true;
                            }
                        }
                    }
                    else if (InputManager.currTouchState == Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Released)
                    {
                        if ((InputManager.lastTouchState == Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Moved || InputManager.lastTouchState == Microsoft.Xna.Framework.Input.Touch.TouchLocationState.Pressed))
                        {
                            if (InputManager.touchCollection.Count != 0 && InputManager.lastTouchCollection.Count != 0)
                            {
                                // On release, the last move is damped by 0.4 and added to the
                                // velocity, giving a fling. Example: a last move of 20 adds 8.
                                yAccel = InputManager.touchCollection[0].Position.Y - InputManager.lastTouchCollection[0].Position.Y;

                                if (yAccel > 4 || yAccel < -4)
                                {
                                    yAccel *= damp;

                                    yVel += yAccel;

                                    currentScrollPos += yVel;

                                    InputManager.InputResolved = true;
                                }
                            }

                        }
                    }
                }
            }
            else
            {
                // With no input, scrolling past either end sets the velocity to half the
                // overshoot, pointing back. Example: a position of 20 gives -10 before damping.
                if (currentScrollPos <= minScrollPos)
                {
                    yVel = (minScrollPos - currentScrollPos) / 2;
                }

                if (currentScrollPos >= 0)
                {
                    yVel = (-currentScrollPos) / 2;
                }

                yAccel *= damp;

                // The velocity decays by 0.4 on each tick with no input. Example: 10, then 4, then
                // 1.6, plus whatever fling remains.
                yVel = yVel * damp + yAccel;

                currentScrollPos += yVel;

            }

            // Items are moved by the change since the last tick, not placed absolutely, so each
            // stays at its spawn offset. Bounding boxes take the position truncated to an int.
            foreach (TextButton TB in items)
            {
                TB.position.Y += currentScrollPos - previousScrollPos;
                TB.boundingBox.Y = (int)TB.position.Y;
                TB.text.position.Y += currentScrollPos - previousScrollPos;
                TB.text.boundingBox.Y = (int)TB.text.position.Y;
            }
        }
  
    }

}
