/*
 * Shows a preview of the selected level before play, then lets the player start it or back out.
 * The static SetSelectedLevel records the level name and whether it is locked. On the next Update
 * the INITIALIZE stage calls LoadSelectedLevel, which reads LevelLoader.LoadedLevel and fills the
 * text fields, dims disallowed features, and builds the tower map and wave strip. Update then
 * moves through FADEIN, IDLE, a fade-out stage and EXIT, and EXIT sets the stage back to
 * INITIALIZE. All lists are created in LoadScreenContent, so it must run before Update or Draw.
 */
using System;
using System.Collections.Generic;
using Graphics.Animation;
using Graphics.Display;
using Graphics.Display.Buttons;
using Graphics.InputManager;
using Graphics.ScreenManager;
using Graphics.ScreenManager.Resolution;
using Graphics.Settings;
using Doodle_Defense;
using GameMaterial.LevelLoader;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameMaterial.Screens
{
    using LevelLoader = GameMaterial.LevelLoader.LevelLoader;

    /// <summary>
    /// Owns several parallel lists, each indexed by an enum's integer value, so enum order and list
    /// order must stay in step.
    /// </summary>
    class SCR_LevelConfirmation : Screen
    {
        /// <summary>
        /// Left at its default, which is INITIALIZE, the first enum value, so the first Update
        /// after the screen appears loads the level.
        /// </summary>
        private ScreenStage SS;

        //To set the animations
        List<Button> difficultyButtons;
        /// <summary>
        /// Images is indexed by EImages and Texts by ETexts. Both are filled with nulls first so
        /// that slots can be assigned by index.
        /// </summary>
        List<AnimatedEntity> Images;
        /// <summary>
        /// Each entry is added to ScreenStrings and drawn through it; LoadSelectedLevel and
        /// LoadStartAndEndPoints only change Text and position.
        /// </summary>
        List<FloatingText> Texts;
        /// <summary>
        /// Static, so SetSelectedLevel can set it before any instance loads. LoadSelectedLevel
        /// reads it to enable or disable the Accept button.
        /// </summary>
        static bool _LockedLevel = false; //Is this level unlocked yet or do we need more stars?

        /// <summary>
        /// Holds a Destinations name as a string, or null after INITIALIZE. EXIT goes to the
        /// loading screen only when it equals LOADLEVEL.
        /// </summary>
        string selectedChoice; //String to store which buttonthe player pressed

        /// <summary>
        /// Towers is indexed by ETowerArt. These are template sprites whose texture, frame and
        /// colour Draw reuses for every placed tower.
        /// </summary>
        List<AnimatedEntity> Towers;
        /// <summary>
        /// Indexed by the WaveManager.Enemies value, with one extra last slot holding Infinity,
        /// which LoadEnemies reaches as Enemies.Count - 1.
        /// </summary>
        List<AnimatedEntity> Enemies;
        AnimatedEntity Infinity;
        List<Button> Choices;

        /// <summary>
        /// Its integer value doubles as the index into difficultyButtons and as the value passed to
        /// GameSettings.ChangeDifficulty.
        /// </summary>
        DifficultySelected selectedDifficulty;

        //Constant for setting towers and enemies
        Vector2 TowerTopLeftcorner = new Vector2(429, 50);
        /// <summary>
        /// Spacing used only when building TowerLocations; LoadTowers places towers with TowerSize
        /// instead.
        /// </summary>
        Vector2 TowerSpacing = new Vector2(22.5f, 22.5f);
        /// <summary>
        /// Grid step and target width in LoadTowers. With X = 20 the tower scale becomes 20 / 49,
        /// about 0.408.
        /// </summary>
        Vector2 TowerSize = new Vector2(20, 20);
        /// <summary>
        /// Grid of 14 columns by 7 rows, indexed [column, row], filled in LoadScreenContent.
        /// </summary>
        public Vector2[,] TowerLocations;

        /// <summary>
        /// Rebuilt on each level load by LoadTowers and LoadEnemies, and emptied by ClearUpMemory.
        /// They are null before the first load, which is why Draw checks for null.
        /// </summary>
        List<PositionAndID> LevelTowers;
        List<PositionAndID> LevelEnemies;
        /// <summary>
        /// One drawn copy of a template sprite. Identifier indexes Towers or Enemies, and Position,
        /// depth and scale replace the template's own values when drawing.
        /// </summary>
        private class PositionAndID
        {
            public Vector2 Position;
            public int Identifier;
            public float depth;
            public float scale;

            /// <summary>
            /// Scale starts at 1.0. LoadEnemies raises it above 1.0 to mark boss and infinity
            /// icons, and later tests that to lay them out differently.
            /// </summary>
            public PositionAndID(Vector2 _pos, int _identity, float _depth)
            {
                Position = _pos;
                Identifier = _identity;
                depth = _depth;
                scale = 1.0f;
            }
        }

        //Select Destinations
        enum Destinations { LOADLEVEL, DONOTLOADLEVEL };

        /// <summary>
        /// The order EASY, NORMAL, HARD must match both the int from GameSettings.GameDifficulty
        /// and the order in which difficultyButtons are added.
        /// </summary>
        enum DifficultySelected { EASY, NORMAL, HARD };

        /// <summary>
        /// Values index the Choices list, and the names serve as button IDs and as artwork file
        /// names.
        /// </summary>
        enum EChoices { Accept, Deny };

        /// <summary>
        /// Stage machine driven by Update. Only HandleInput and the gamepad Back check leave IDLE.
        /// </summary>
        private enum ScreenStage { INITIALIZE, FADEIN, IDLE, FADEOUT, FADEOUTANDLOAD, EXIT };

        /// <summary>
        /// Order equals the index into Images. TOTALIMAGES is the slot count, not an image.
        /// </summary>
        public enum EImages { FIRST_UPGRADE, FINAL_UPGRADE, ELEMENT_FIRE, ELEMENT_ICE, ARROW, CANNON, SONIC, ANTIAIR, WALL, SELL, TOTALIMAGES };

        /// <summary>
        /// Order equals the index into Texts. TOTALTEXTS is the slot count.
        /// </summary>
        public enum ETexts {TITLE,
                            MONEY,LIVES, TBFW, TBW, STAR1, STAR2, STAR3, STAR4, STAR5, START1, START2, END1, END2,
                            TOTALTEXTS };

        /// <summary>
        /// From ARROW_NORMAL onward, names become texture paths by turning '_' into a space, so
        /// ARROW_NORMAL loads "ARROW NORMAL". WALL and BLOCK are loaded by hand and must stay at
        /// indices 0 and 1.
        /// </summary>
        public enum ETowerArt { WALL, BLOCK,
                                ARROW_NORMAL, CANNON_NORMAL, SONIC_NORMAL, ANTIAIR_NORMAL,

                                TOTALTOWERS};

        /// <summary>
        /// Cleared in INITIALIZE each time the screen opens, and set only in EXIT when Accept was
        /// chosen, just before switching to "LOADING".
        /// </summary>
        public static bool WasPlaySelected = false;

        public SCR_LevelConfirmation() :
            base("LEVELCONFIRMATION")
        {

        }

        /// <summary>
        /// Builds everything only when IsLoaded is false. Every entity starts transparent so the
        /// FADEIN stage can bring it up from nothing.
        /// </summary>
        public override void LoadScreenContent()
        {
            if (!IsLoaded)
            {
                // Drops any input state left over from the previous screen before the buttons
                // exist.
                InputManager.ResetInputInfo();

                #region Background - Buttons

                // The background is the first component added, so it comes first in
                // ScreenComponents.
                background = new AnimatedEntity("Artwork\\Screens\\confirmation_background", 0, false);
                background.curColor = Color.Transparent;
                ScreenComponents.Add(background);

                Images = new List<AnimatedEntity>();
                Texts = new List<FloatingText>();
                Enemies = new List<AnimatedEntity>();
                Towers = new List<AnimatedEntity>();
                Choices = new List<Button>();

                #region FloatingText
                // Placeholders let the code below assign by ETexts index. Every slot is then
                // filled, which matters because the loop at the end sets curColor on each entry.
                for (int i = 0; i < (int)ETexts.TOTALTEXTS; i++)
                {
                    Texts.Add(null);
                }

                FloatingText title = new FloatingText(FloatingText.Alignment.LEFT, new Rectangle(67, 35, 325, 30), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.TITLE] = title;

                FloatingText money = new FloatingText(FloatingText.Alignment.LEFT, new Rectangle(136, 81, 81, 26), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.MONEY] = money;
                FloatingText lives = new FloatingText(FloatingText.Alignment.LEFT, new Rectangle(136, 111, 81, 26), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.LIVES] = lives;

                FloatingText TBFW = new FloatingText(FloatingText.Alignment.LEFT, new Rectangle(168, 164, 51, 26), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.TBFW] = TBFW;
                FloatingText TBW = new FloatingText(FloatingText.Alignment.LEFT, new Rectangle(168, 203, 51, 26), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.TBW] = TBW;

                FloatingText star1 = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(64, 360, 60, 20), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.STAR1] = star1;
                FloatingText star2 = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(131, 360, 60, 20), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.STAR2] = star2;
                FloatingText star3 = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(198, 360, 60, 20), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.STAR3] = star3;
                FloatingText star4 = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(266, 360, 60, 20), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.STAR4] = star4;
                FloatingText star5 = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(331, 360, 64, 20), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.STAR5] = star5;

                FloatingText start1 = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(430, 174, 16, 15), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.START1] = start1;

                FloatingText start2 = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(430, 53, 16, 15), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.START2] = start2;

                FloatingText end1 = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(693, 174, 18, 15), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.END1] = end1;

                // Shares END1's rectangle. LoadStartAndEndPoints moves it when the level has a
                // second start.
                FloatingText end2 = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(693, 174, 18, 15), Game1.font_Sketch, Color.Black, 0.5f, 1.0f);
                Texts[(int)ETexts.END2] = end2;

                #endregion

                #region Images
                // Same placeholder pattern as Texts. Every EImages slot is assigned below.
                for (int i = 0; i < (int)EImages.TOTALIMAGES; i++)
                {
                    Images.Add(null);
                }
                AnimatedEntity FirstUpgrade = new AnimatedEntity("Artwork\\Buttons\\Confirmation\\FirstUpgrade", 0.5f, false);
                FirstUpgrade.position = new Vector2(95, 244);
                Images[(int)EImages.FIRST_UPGRADE] = FirstUpgrade;

                AnimatedEntity FinalUpgrade = new AnimatedEntity("Artwork\\Buttons\\Confirmation\\FinalUpgrade", 0.5f, false);
                FinalUpgrade.position = new Vector2(95, 286);
                Images[(int)EImages.FINAL_UPGRADE] = FinalUpgrade;

                AnimatedEntity ElementFire = new AnimatedEntity("Artwork\\Buttons\\Index\\flame", 0.5f, false);
                ElementFire.position = new Vector2(291, 75);
                Images[(int)EImages.ELEMENT_FIRE] = ElementFire;

                AnimatedEntity ElementIce = new AnimatedEntity("Artwork\\Buttons\\Index\\ice", 0.5f, false);
                ElementIce.position = new Vector2(343, 75);
                Images[(int)EImages.ELEMENT_ICE] = ElementIce;

                AnimatedEntity Arrow = new AnimatedEntity("Artwork\\Towers\\ARROW NORMAL", 0.5f, false);
                AnimatedEntity Cannon = new AnimatedEntity("Artwork\\Towers\\CANNON NORMAL", 0.5f, false);
                AnimatedEntity Sonic = new AnimatedEntity("Artwork\\Towers\\SONIC NORMAL", 0.5f, false);
                AnimatedEntity AntiAir = new AnimatedEntity("Artwork\\Towers\\ANTIAIR NORMAL", 0.5f, false);
                // Wall is the legend icon. Wallnorm is a second instance of the same art used as
                // the map template, so the two have separate positions and colours.
                AnimatedEntity Wall = new AnimatedEntity("Artwork\\Towers\\WALL NORMAL", 6, 1, 0, 0.5f, false);
                AnimatedEntity Block = new AnimatedEntity("Artwork\\Towers\\BLOCK", 6, 1, 0, 0.5f, false);
                AnimatedEntity Wallnorm = new AnimatedEntity("Artwork\\Towers\\WALL NORMAL", 6, 1, 0, 0.5f, false);

                Arrow.position = new Vector2(250, 139);
                Images[(int)EImages.ARROW] = Arrow;
                Cannon.position = new Vector2(318, 139);
                Images[(int)EImages.CANNON] = Cannon;
                Sonic.position = new Vector2(250, 203);
                Images[(int)EImages.SONIC] = Sonic;
                AntiAir.position = new Vector2(318, 203);
                Images[(int)EImages.ANTIAIR] = AntiAir;
                Wall.position = new Vector2(249, 267);
                Images[(int)EImages.WALL] = Wall;
                AnimatedEntity SellTower = new AnimatedEntity("Artwork\\Buttons\\Confirmation\\Sell_Tower", 0.5f, false);
                SellTower.position = new Vector2(318, 267);
                Images[(int)EImages.SELL] = SellTower;
                #endregion

                #region Level Layout

                for (int i = 0; i < (int)ETowerArt.TOTALTOWERS; i++)
                {
                    Towers.Add(null);
                }

                // Templates are parked off screen because Draw still draws every ScreenComponents
                // entry at its own position. Map copies are drawn at LevelTowers positions
                // instead.
                Block.position = new Vector2(-100, -100);
                Towers[(int)ETowerArt.BLOCK] = Block;
                Wallnorm.position = new Vector2(-100, -100);
                Towers[(int)ETowerArt.WALL] = Wallnorm;

                // Starts at 2 to skip WALL and BLOCK, which were created above with a different
                // constructor.
                for (int i = 2; i < (int)ETowerArt.TOTALTOWERS; i++)
                {
                    AnimatedEntity temp = new AnimatedEntity("Artwork\\Towers\\" + ((ETowerArt)i).ToString().Replace('_', ' ').ToUpper(), 0.5f, false);
                    temp.position = new Vector2(-100, -100);
                    Towers[i] = temp;
                }

                // Slots 0 to 6 take enemy art by WaveManager.Enemies value, and slot 7 takes
                // Infinity, for 8 entries in all.
                int totalMonsters = 7;
                for (int i = 0; i < totalMonsters + 1; i++)
                {
                    Enemies.Add(null);
                }
                for (int i = 0; i < totalMonsters; i++)
                {
                    // DIVIDING art uses the multi-frame constructor and is fixed on frame 2. Every
                    // other enemy uses the simple constructor.
                    if (i == (int)WaveManager.Enemies.DIVIDING)
                    {
                        AnimatedEntity temp = new AnimatedEntity("Artwork\\Enemies\\" + WaveManager.Enemies.DIVIDING.ToString().ToUpper(), 1, 3, 0, 0.5f, true);
                        temp.currentFrame = 2;
                        temp.position = new Vector2(-100, -100);
                        Enemies[i] = temp;
                    }
                    else
                    {
                        AnimatedEntity temp = new AnimatedEntity("Artwork\\Enemies\\" + ((WaveManager.Enemies)i).ToString().ToUpper(), 0.5f, true);
                        temp.position = new Vector2(-100, -100);
                        Enemies[i] = temp;
                    }
                }
                Infinity = new AnimatedEntity("Artwork\\Buttons\\Confirmation\\infinity", 0.5f, true);
                Infinity.position = new Vector2(-100, -100);
                Enemies[totalMonsters] = Infinity;

                #endregion

                #region Choices
                // Two placeholders so Accept and Deny can be stored at their EChoices indices.
                Choices = new List<Button>();
                Choices.Add(null);
                Choices.Add(null);

                Button Accept = new Button(EChoices.Accept.ToString(), "Artwork\\Buttons\\Confirmation\\" + EChoices.Accept.ToString(), new Vector2(405, (320 + 7)), 1, 2, 0.5f);
                Choices[(int)EChoices.Accept] = Accept;

                // Placed 5 units right of Accept's bounding box on the same row (y = 327), so it
                // depends on Accept's texture width.
                Button Deny = new Button(EChoices.Deny.ToString(), "Artwork\\Buttons\\Confirmation\\" + EChoices.Deny.ToString(), new Vector2(405 + Accept.boundingBox.Width + 5, (320 + 7)), 1, 2, 0.5f);
                Deny.Enabled = true;
                Choices[(int)EChoices.Deny] = Deny;
                #endregion

                #region Tower Locations
                // Fills the grid column by column: TowerLocations[x, y] = (429 + 22.5x, 50 +
                // 22.5y). For example, [2, 1] = (474, 72.5).
                Vector2 tempLocation = TowerTopLeftcorner;

                TowerLocations = new Vector2[14, 7];
                for (int x = 0; x < 14; x++)
                {
                    // Y is reset at the start of each column, while X keeps growing across
                    // columns.
                    tempLocation.Y = TowerTopLeftcorner.Y;
                    for (int y = 0; y < 7; y++)
                    {
                        TowerLocations[x, y] = tempLocation;
                        tempLocation.Y += TowerSpacing.Y;
                    }
                    tempLocation.X += TowerSpacing.X;
                }
                #endregion

                #region Difficulty Buttons
                difficultyButtons = new List<Button>();

                // Buttons step 120 × 0.9 = 108 to the right, so EASY, NORMAL and HARD sit at x =
                // 404, 512 and 620 on y = 277.
                Vector2 difficultyButtonPos = new Vector2(404 , 277);
                Vector2 scale = new Vector2(0.9f, 1.0f);
                Vector2 increment = new Vector2(120f * scale.X, 0.0f);
                difficultyButtons.Add(new Button(DifficultySelected.EASY.ToString(), "Artwork\\Buttons\\Selection\\Btn_Easy", difficultyButtonPos, 1, 2, 0.80f));
                difficultyButtons[difficultyButtons.Count - 1].scale2D = scale;
                difficultyButtonPos += increment;

                difficultyButtons.Add(new Button(DifficultySelected.NORMAL.ToString(), "Artwork\\Buttons\\Selection\\Btn_Normal", difficultyButtonPos, 1, 2, 0.80f));
                difficultyButtons[difficultyButtons.Count - 1].scale2D = scale;
                difficultyButtonPos += increment;

                difficultyButtons.Add(new Button(DifficultySelected.HARD.ToString(), "Artwork\\Buttons\\Selection\\Btn_Hard", difficultyButtonPos, 1, 2, 0.80f));
                difficultyButtons[difficultyButtons.Count - 1].scale2D = scale;

                // Starts from the stored difficulty. SetDifficulty then marks the matching button
                // pressed and writes the value back through GameSettings.ChangeDifficulty.
                selectedDifficulty = (DifficultySelected)GameSettings.GameDifficulty;
                SetDifficulty(selectedDifficulty.ToString());
                #endregion

                #endregion

                #region Assign to list

                // Order of adding sets draw order only within the same depth, since Draw sorts by
                // depth.
                foreach (Button b in difficultyButtons)
                {
                    b.curColor = Color.Transparent;
                    ScreenComponents.Add(b);
                }

                foreach (AnimatedEntity i in Images)
                {
                    i.curColor = Color.Transparent;
                    ScreenComponents.Add(i);
                }

                // Map tower templates get a light grey fullColor rather than white.
                foreach (AnimatedEntity i in Towers)
                {
                    i.curColor = Color.Transparent;
                    i.fullColor = new Color(225, 225, 225, 255);
                    ScreenComponents.Add(i);
                }
                foreach (AnimatedEntity i in Enemies)
                {
                    i.curColor = Color.Transparent;
                    ScreenComponents.Add(i);
                }
                foreach (AnimatedEntity i in Choices)
                {
                    i.curColor = Color.Transparent;
                    ScreenComponents.Add(i);
                }
                // Texts go to ScreenStrings, not ScreenComponents, and Draw renders them with
                // DrawString.
                foreach (FloatingText i in Texts)
                {
                    i.curColor = Color.Transparent;
                    ScreenStrings.Add(i);
                }

                #endregion

                // The base call comes last, after every list is filled.
                base.LoadScreenContent();
            }
        }

        /// <summary>
        /// Runs one step of the stage machine per call, then the base update.
        /// </summary>
        public override void Update()
        {
            switch (SS)
            {
                case ScreenStage.INITIALIZE:
                    {
                        // Clears input again on each entry, so a touch that opened this screen is
                        // not taken as a button press.
                        InputManager.ResetInputInfo();

                        selectedChoice = null;

                        // If the level fails to load, the fades are skipped and EXIT runs next.
                        // With selectedChoice null there, the screen does not switch to LOADING.
                        if (LoadSelectedLevel())
                        {
                            SS = ScreenStage.FADEIN;
                        }
                        else
                        {
                            SS = ScreenStage.EXIT;
                        }

                        WasPlaySelected = false;
                    }
                    break;
                case ScreenStage.FADEIN:
                    {
                        // Steps every component toward fullColor by 20 per call. Once
                        // TransitionComponents reports done, input is accepted.
                        if (TransitionComponents(20, fullColor, true))
                        {
                            SS = ScreenStage.IDLE;
                        }
                    }
                    break;
                case ScreenStage.IDLE:
                    {
                        // HandleInput may move SS to FADEOUT or FADEOUTANDLOAD during this stage.
                        HandleInput();

                        // Gamepad Back leaves without loading, and it marks input resolved so
                        // nothing else reacts to the same press.
                        if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                        {
                            InputManager.InputResolved = true;
                            SS = ScreenStage.FADEOUT;
                        }

                        // Selection here tests only touchLocation against each box, not IsPressed
                        // or InputResolved. SetDifficulty is called again on every frame the
                        // location stays inside a box.
                        foreach (Button b in difficultyButtons)
                        {
                            if (b.boundingBox.Contains(InputManager.touchLocation))
                            {
                                SetDifficulty(b.ID);
                            }
                        }

                    }
                    break;
                case ScreenStage.FADEOUT:
                    {
                        // Plain exit: fade to transparent, then EXIT.
                        if (TransitionComponents(20, Color.Transparent, false))
                        {
                            SS = ScreenStage.EXIT;
                        }
                    }
                    break;
                case ScreenStage.FADEOUTANDLOAD:
                    {
                        // When loading, the background screen is faded to black as well as this
                        // screen's components.
                        ScreenManager.ForceFadeBackgroundScreen(20, Color.Black);

                        // After the black fade finishes, a step of 255 snaps every component to
                        // transparent at once.
                        if (TransitionComponents(20, Color.Black, false))
                        {
                            SS = ScreenStage.EXIT;
                            TransitionComponents(255, Color.Transparent, false);
                        }
                    }
                    break;
                case ScreenStage.EXIT:
                    {
                        // EXIT restores the screen manager, empties the per-level lists, and then
                        // decides whether to open the loading screen.
                        ScreenManager.UnMinimize();

                        ClearUpMemory();

                        if (selectedChoice == Destinations.LOADLEVEL.ToString())
                        {
                            WasPlaySelected = true;
                            ScreenManager.GoToScreen("LOADING");
                        }

                        // Going back to INITIALIZE means the next time this screen updates, it
                        // reloads whatever level SetSelectedLevel last stored.
                        SS = ScreenStage.INITIALIZE;
                    }
                    break;
            }

            base.Update();
        }

        /// <summary>
        /// Draws the templates and texts, then one copy of an enemy or tower template for each
        /// entry in LevelEnemies and LevelTowers, using each entry's position, scale and depth.
        /// </summary>
        public override void Draw()
        {
            // BackToFront sorts sprites by their depth value, so the depths set in LoadTowers and
            // LoadEnemies control overlap.
            spritebatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, Resolutions.rasterizerState, null, Resolutions.globalTransformation);

            foreach (AnimatedEntity a in ScreenComponents)
            {
                // Also draws the off-screen templates, which fall outside the view.
                spritebatch.Draw(a.texture, a.position, a.frames[a.currentFrame].image,
                    a.curColor, a.rotation, a.origin, a.scale2D, SpriteEffects.None, a.depth);
            }
            foreach (FloatingText f in ScreenStrings)
            {
                spritebatch.DrawString(Game1.font_Sketch, f.Text, (f.position + f.offset), f.curColor,
                    0.0f, Vector2.Zero, f.scale, SpriteEffects.None, f.depth);
            }

            if (LevelEnemies != null)
            {
                foreach (PositionAndID PI in LevelEnemies)
                {
                    // Enemy icons share their template's texture, frame and colour, and are
                    // rotated by 4.710 radians, about three-quarters of a turn.
                    spritebatch.Draw(Enemies[PI.Identifier].texture, PI.Position, Enemies[PI.Identifier].frames[Enemies[PI.Identifier].currentFrame].image,
                        Enemies[PI.Identifier].curColor, 4.710f, Enemies[PI.Identifier].origin, PI.scale, SpriteEffects.None, PI.depth);
                }
            }

            if (LevelTowers != null)
            {
                foreach (PositionAndID PI in LevelTowers)
                {
                    // Tower copies are drawn unrotated at the grid positions from LoadTowers.
                    spritebatch.Draw(Towers[PI.Identifier].texture, PI.Position, Towers[PI.Identifier].frames[Towers[PI.Identifier].currentFrame].image,
                        Towers[PI.Identifier].curColor, 0.0f, Towers[PI.Identifier].origin, PI.scale, SpriteEffects.None, PI.depth);
                }
            }

            spritebatch.End();
            base.Draw();
        }

        #region Unload methods

        /// <summary>
        /// Empties both base lists and every local list, so LoadScreenContent must rebuild
        /// everything before the screen can be used again.
        /// </summary>
        public override void UnloadScreenContent()
        {
            ScreenStrings.Clear();
            ScreenComponents.Clear();
            ClearUpMemory();

            Towers.Clear();
            Enemies.Clear();
            Images.Clear();
            Texts.Clear();

            difficultyButtons.Clear();
            Choices.Clear();

            Infinity = null;

            base.UnloadScreenContent();
        }

        /// <summary>
        /// Empties the lists without nulling them, so Draw's null checks pass and simply draw
        /// nothing.
        /// </summary>
        private void ClearUpMemory()
        {
            if (LevelTowers != null)
            {
                LevelTowers.Clear();
            }
            if (LevelEnemies != null)
            {
                LevelEnemies.Clear();
            }
        }

        #endregion

        #region Extrabutton Methods
        /// <summary>
        /// Any ID other than "EASY" or "NORMAL", including one that matches no button, selects
        /// HARD.
        /// </summary>
        private void SetDifficulty(string ID)
        {
            if (ID == DifficultySelected.EASY.ToString())
            {
                selectedDifficulty = DifficultySelected.EASY;
            }
            else if(ID == DifficultySelected.NORMAL.ToString())
            {
                selectedDifficulty = DifficultySelected.NORMAL;
            }
            else
            {
                selectedDifficulty = DifficultySelected.HARD;
            }

            // Every button is released first, so exactly one difficulty shows as pressed
            // afterwards.
            foreach (Button b in difficultyButtons)
            {
                b.ChangeState(false);
            }

            // Indexing by the enum value relies on the buttons being added in EASY, NORMAL, HARD
            // order.
            difficultyButtons[(int)selectedDifficulty].ChangeState(true);
            GameSettings.ChangeDifficulty((int)selectedDifficulty, true);
        }
        #endregion

        #region Level Info Methods

        static string selectedLevel;
        /// <summary>
        /// Static, so it can be called before this screen is shown. The level is locked when
        /// acquired stars fall short: required 10 with 9 acquired is locked, while 10 with 10 is
        /// open.
        /// </summary>
        public static void SetSelectedLevel(string _level, int requiredStars, int acquiredStars)
        {
            selectedLevel = _level;
            _LockedLevel = acquiredStars < requiredStars;
        }

        /// <summary>
        /// Returns false on a null or empty name or when LevelLoader.LoadLevel fails. In that case
        /// no text or image is changed, and the previous level's values stay. On success,
        /// everything is read from the static LevelLoader.LoadedLevel, and StarScores must hold at
        /// least five entries.
        /// </summary>
        private bool LoadSelectedLevel()
        {
            bool levelLoaded = false;

            LevelLoader levelControl = new LevelLoader();

            string level = selectedLevel;
            if (!String.IsNullOrEmpty(level) && levelControl.LoadLevel(level))
            {
                Texts[(int)ETexts.MONEY].Text = LevelLoader.LoadedLevel.gold.ToString();
                Texts[(int)ETexts.LIVES].Text = LevelLoader.LoadedLevel.lives.ToString();
                Texts[(int)ETexts.TBFW].Text = LevelLoader.LoadedLevel.timeBeforeFirstWave.ToString();
                Texts[(int)ETexts.TBW].Text = LevelLoader.LoadedLevel.timeBetweenWaves.ToString();
                Texts[(int)ETexts.STAR1].Text = LevelLoader.LoadedLevel.StarScores[0].ToString();
                Texts[(int)ETexts.STAR2].Text = LevelLoader.LoadedLevel.StarScores[1].ToString();
                Texts[(int)ETexts.STAR3].Text = LevelLoader.LoadedLevel.StarScores[2].ToString();
                Texts[(int)ETexts.STAR4].Text = LevelLoader.LoadedLevel.StarScores[3].ToString();
                Texts[(int)ETexts.STAR5].Text = LevelLoader.LoadedLevel.StarScores[4].ToString();

                #region Set Title and Images
                // Names longer than 3 characters are shown as they are. Otherwise the name is
                // parsed as a level number, and if parsing fails the title keeps its previous
                // text.
                if (LevelLoader.LoadedLevel.ID_NAME.Length > 3)
                {
                    Texts[(int)ETexts.TITLE].Text = LevelLoader.LoadedLevel.ID_NAME;
                }
                else
                {
                    int ID = 0;
                    if (Int32.TryParse(LevelLoader.LoadedLevel.ID_NAME, out ID))
                    {
                        // Groups levels in tens: IDs 1–10 give world 1 and 11–20 give world 2. For
                        // example, ID 14 gives ((14 − 1) / 10) + 1 = 2, shown as "WORLD 2 - 14:
                        // name".
                        int wID = ((ID - 1) / 10) + 1;
                        Texts[(int)ETexts.TITLE].Text = string.Format("WORLD {0} - {1}: {2}", wID, ID, LevelLoader.LoadedLevel.Name);
                    }
                }
                // Each of these checks LoadedLevel for null, and each rebuilds its own data from
                // scratch.
                LoadTowers();
                LoadStartAndEndPoints();
                LoadEnemies();

                // Translucent dark grey used to dim features this level does not allow.
                Color color = new Color(50, 50, 50, 180);

                // Every image is reset to white first, so dimming from a previously shown level
                // does not carry over.
                foreach (AnimatedEntity ae in Images)
                {
                    ae.fullColor = Color.White;
                }

                if (!LevelLoader.LoadedLevel.CanInitialUpgrade)
                {
                    Images[(int)EImages.FIRST_UPGRADE].fullColor = color;
                }
                if (!LevelLoader.LoadedLevel.CanFinalUpgrade)
                {
                    Images[(int)EImages.FINAL_UPGRADE].fullColor = color;
                }
                if (!LevelLoader.LoadedLevel.Fire)
                {
                    Images[(int)EImages.ELEMENT_FIRE].fullColor = color;
                }
                if (!LevelLoader.LoadedLevel.Ice)
                {
                    Images[(int)EImages.ELEMENT_ICE].fullColor = color;
                }
                if (!LevelLoader.LoadedLevel.Arrow)
                {
                    Images[(int)EImages.ARROW].fullColor = color;
                }
                if (!LevelLoader.LoadedLevel.Cannon)
                {
                    Images[(int)EImages.CANNON].fullColor = color;
                }
                if (!LevelLoader.LoadedLevel.Sonic)
                {
                    Images[(int)EImages.SONIC].fullColor = color;
                }
                if (!LevelLoader.LoadedLevel.AntiAir)
                {
                    Images[(int)EImages.ANTIAIR].fullColor = color;
                }
                if (!LevelLoader.LoadedLevel.Wall)
                {
                    Images[(int)EImages.WALL].fullColor = color;
                }
                if (!LevelLoader.LoadedLevel.Sell)
                {
                    Images[(int)EImages.SELL].fullColor = color;
                }

                // A locked level disables and greys Accept. HandleInput ignores disabled buttons,
                // so only Deny or gamepad Back can leave the screen.
                if (_LockedLevel)
                {
                    Choices[(int)EChoices.Accept].Enabled = false;
                    Choices[(int)EChoices.Accept].fullColor = new Color(125, 125, 125, 255);
                }
                else
                {
                    Choices[(int)EChoices.Accept].Enabled = true;
                    Choices[(int)EChoices.Accept].fullColor = Color.White;
                }

                levelLoaded = true;
                #endregion
            }

            return levelLoaded;
        }

        /// <summary>
        /// Expects at least one start and one end. The first pair is always labelled A1 and A2, and
        /// a second pair is shown only when Starts has more than one entry, which also reads
        /// Ends[1].
        /// </summary>
        private void LoadStartAndEndPoints()
        {
            if (LevelLoader.LoadedLevel != null)
            {
                #region A for master 
                Texts[(int)ETexts.START1].Text = "A1";
                Texts[(int)ETexts.END1].Text = "A2";

                Texts[(int)ETexts.START1].position = GetStartEndPosition(LevelLoader.LoadedLevel.Starts[0]);
                Texts[(int)ETexts.END1].position = GetStartEndPosition(LevelLoader.LoadedLevel.Ends[0]);
                #endregion
                #region B for master
                if (LevelLoader.LoadedLevel.Starts.Count > 1)
                {
                    Texts[(int)ETexts.START2].Text = "B1";
                    Texts[(int)ETexts.END2].Text = "B2";

                    Texts[(int)ETexts.START2].position = GetStartEndPosition(LevelLoader.LoadedLevel.Starts[1]);
                    Texts[(int)ETexts.END2].position = GetStartEndPosition(LevelLoader.LoadedLevel.Ends[1]);
                }
                else
                {
                    // With one path, the B labels are blanked but keep their old positions, so
                    // nothing visible remains.
                    Texts[(int)ETexts.START2].Text = string.Empty;
                    Texts[(int)ETexts.END2].Text = string.Empty;
                }
                #endregion
            }
        }
        /// <summary>
        /// Converts a level grid point into a label position around the edge of the preview map,
        /// using tiles 20.5 units wide.
        /// </summary>
        Vector2 GetStartEndPosition(Pt point)
        {
            Vector2 outPut = Vector2.Zero;
            Vector2 topLeft = new Vector2(428, 34);
            Vector2 leftWall = new Vector2(407, 52);
            Vector2 bottomLeft = new Vector2(428, 196);
            Vector2 rightWall = new Vector2(715, 52);
            float tilesize = 20.5f;

            // A point on column 0 sits on the left wall, moving down 20.5 per row. For example,
            // (0, 2) gives (407, 93).
            if (point.X == 0)
            {
                outPut.X = leftWall.X;
                outPut.Y = leftWall.Y + (tilesize * point.Y);
            }
            else if (point.X == Level.MAX_WIDTH)
            {
                outPut.X = rightWall.X;
                outPut.Y = rightWall.Y + (tilesize * point.Y);
            }
            else
            {
                // Any other column puts the label on the top or bottom edge. Rows below 3 go to
                // the top (y = 34) and the rest to the bottom (y = 196). For example, (5, 4) gives
                // (530.5, 196).
                outPut.X = topLeft.X + (tilesize * point.X);

                if (point.Y < 3)
                {
                    outPut.Y = topLeft.Y;
                }
                else
                {
                    outPut.Y = bottomLeft.Y;
                }
            }

            return outPut;
        }

        /// <summary>
        /// Places one template copy per tower in the level at TowerTopLeftcorner plus the grid cell
        /// times 20. For example, a tower at (3, 2) lands at (489, 90), all at depth 0.5 and scale
        /// 20 / 49.
        /// </summary>
        private void LoadTowers()
        {
            if (LevelLoader.LoadedLevel != null)
            {
                LevelTowers = new List<PositionAndID>();

                Vector2 tempLocation = Vector2.Zero;

                float scale = TowerSize.X / 49f;

                foreach (Twr twr in LevelLoader.LoadedLevel.listOfTowers)
                {
                    tempLocation.X = TowerTopLeftcorner.X + (twr.x * TowerSize.X);
                    tempLocation.Y = TowerTopLeftcorner.Y + (twr.y * TowerSize.Y);

                    LevelTowers.Add(new PositionAndID(tempLocation, (int)GetTowerType(twr.type), 0.5f));
                    LevelTowers[LevelTowers.Count - 1].scale = scale;
                }
            }
        }

        /// <summary>
        /// Maps a level file character to a tower template: 'w', 'a', 'c', 's' and 'f' each have
        /// their own art. Any other character, including an unknown one, falls back to BLOCK.
        /// </summary>
        private ETowerArt GetTowerType(char b)
        {
            if (b == 'w')
            {
                return ETowerArt.WALL;
            }
            else if (b == 'a')
            {
                return ETowerArt.ARROW_NORMAL;
            }
            else if (b == 'c')
            {
                return ETowerArt.CANNON_NORMAL;
            }
            else if (b == 's')
            {
                return ETowerArt.SONIC_NORMAL;
            }
            else if (b == 'f')
            {
                return ETowerArt.ANTIAIR_NORMAL;
            }

            return ETowerArt.BLOCK;
        }

        /// <summary>
        /// Lays out one icon per wave in a strip starting at (420, 247). The first pass adds up the
        /// strip width, the second shrinks the icon size if that width exceeds 310, and the last
        /// pass assigns final positions and scales.
        /// </summary>
        private void LoadEnemies()
        {
            Vector2 origin = new Vector2(420, 247);
            float depth = 0.5f;
            // Each normal wave lowers the next depth by 0.001. After a boss the net change is
            // +0.001 (−(−0.002) − 0.001), which changes how neighbouring icons overlap under
            // BackToFront sorting.
            float inc = -0.001f;
            int offset = 0;

            int imageSize = 310;
            int size = 20;

            if (LevelLoader.LoadedLevel != null)
            {
                LevelEnemies = new List<PositionAndID>();

                foreach (Wave wave in LevelLoader.LoadedLevel.listOfWaves)
                {
                    // Identifier is the wave's enemy type value, which indexes Enemies. Position
                    // starts at the strip origin and is replaced in the layout pass.
                    LevelEnemies.Add(new PositionAndID(origin, (int)wave.type, depth));

                    if (wave.boss)
                    {
                        // Bosses get scale 1.5, which marks them for the layout pass, and take
                        // (int)(20 × 1.4) = 28 units of width.
                        LevelEnemies[LevelEnemies.Count - 1].scale = 1.5f;
                        offset += (int)(size * 1.4f);
                        depth -= inc * 2;
                    }
                    else
                    {
                        offset += size;
                    }

                    depth += inc;
                }

                if (LevelLoader.LoadedLevel.infinite)
                {
                    // Infinite levels get one extra icon from the last Enemies slot, at scale
                    // 1.25, taking (int)(20 × 1.6) = 32 units.
                    LevelEnemies.Add(new PositionAndID(origin, Enemies.Count - 1, depth));
                    LevelEnemies[LevelEnemies.Count - 1].scale = 1.25f;
                    offset += (int)(size * 1.6f);
                    depth -= inc * 2;
                }

                // Size is shrunk in proportion, one time only. For example, 16 normal waves give
                // an offset of 320, and (int)(310 / 320 × 20) = 19, so size becomes 19.
                if (offset > imageSize)
                {
                    int resize = (int)(((float)imageSize / (float)offset) * size);

                    if (resize == size)
                    {
                        size--;
                    }
                    else
                    {
                        size = resize;
                    }

                }

                float scale = 1.0f;

                // Chooses an overall scale from the final size: 20 gives 1.0, 16–19 give 0.9,
                // 11–15 give 0.7, 6–10 give 0.5 and 5 or less give 0.35. The two smallest ranges
                // also start the strip 10 units further left.
                if (size < 20 && size > 15)
                {
                    scale = 0.9f;
                }
                else if (size <= 15 && size > 10)
                {
                    scale = 0.7f;
                }
                else if (size <= 10 && size > 5)
                {
                    scale = 0.5f;
                    origin.X -= 10;
                }
                else if (size <= 5)
                {
                    scale = 0.35f;
                    origin.X -= 10;
                }

                // Walks the icons left to right. Each advance uses the marker scale before it is
                // overwritten. For example, with size 20 and scale 1, a normal icon sits at 420
                // and moves the origin to 440, then a following boss sits at 445 and moves it to
                // 470.
                foreach (PositionAndID p in LevelEnemies)
                {
                    if (p.scale > 1.0f)
                    {
                        // Only X is set for bosses and the infinity icon, so their Y stays at the
                        // original strip origin of 247.
                        p.Position.X = origin.X + size * 0.25f;
                        origin.X += (int)(size * p.scale);
                        p.scale = p.scale * scale;
                    }
                    else
                    {
                        p.Position = origin;
                        origin.X += (int)(size * p.scale);
                        // Normal icons end at 80 percent of the overall scale. Boss and infinity
                        // icons keep their marker scale times the overall scale.
                        p.scale = 0.8f * scale;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Handle the input of the touch 
        /// </summary>
        private void HandleInput()
        {
            // Press phase: an enabled button under the touch is shown pressed and marks the input
            // resolved, and any other pressed button is released. Disabled buttons are never shown
            // pressed.
            if (InputManager.IsPressed && !InputManager.InputResolved)
            {
                foreach (Button b in Choices)
                {
                    if (b.Enabled && (b.boundingBox.Contains(InputManager.touchLocation)))
                    {
                        InputManager.InputResolved = true;

                        if (!b.isPressed)
                        {
                            b.ChangeState(true);
                        }
                    }
                    else
                    {
                        if (b.isPressed)
                        {
                            b.ChangeState(false);
                        }
                    }
                }
            }

            // Release phase: releasing over an enabled button fires it. Accept starts the fade and
            // load, and Deny fades out without loading. A release anywhere else releases any
            // button still shown pressed.
            if (InputManager.IsReleased && !InputManager.InputResolved)
            {
                foreach (Button b in Choices)
                {
                    if (b.Enabled && (b.boundingBox.Contains(InputManager.touchLocation)))
                    {
                        InputManager.InputResolved = true;
                        b.ChangeState(false);

                        if (b.ID == EChoices.Accept.ToString())
                        {
                            // Storing the destination here is what later lets EXIT switch to the
                            // loading screen once the fade completes.
                            selectedChoice = Destinations.LOADLEVEL.ToString();
                            SS = ScreenStage.FADEOUTANDLOAD;
                        }
                        else if (b.ID == EChoices.Deny.ToString())
                        {
                            selectedChoice = Destinations.DONOTLOADLEVEL.ToString();
                            SS = ScreenStage.FADEOUT;
                        }
                    }
                    else
                    {
                        if (b.isPressed)
                        {
                            b.ChangeState(false);
                        }
                    }
                }
            }
        }
    }
}
