/*
 * The title screen: it loads a backdrop, logo, five navigation buttons, mute, rate and account
 * buttons, and a set of enemy sprite templates. Update runs a stage machine: INITIALIZE resets the
 * controls, FADEIN runs until the transition finishes, IDLE handles touches and the enemy spawner,
 * FADEOUT fades to black, and EXIT navigates and returns to INITIALIZE. While idle, enemies of a
 * random kind enter at the left edge and move right until they pass x 800. Draw paints each moving
 * enemy with the sprite template its identifier indexes, then every screen component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameMaterial.Levels;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;

using Graphics;
using Graphics.ScreenManager;
using Resolution = Graphics.ScreenManager.Resolution;
using Graphics.Display.Buttons;
using Graphics.InputManager;
using Graphics.Animation;
using Graphics.Settings;

using Doodle_Defense.GameMaterial;
using Doodle_Defense.GameMaterial.Physics;

namespace GameMaterial.Screens
{
    class SCR_Title : Screen
    {
        /// <summary>
        /// Update handles exactly one stage per call; INITIALIZE and EXIT each last a single call,
        /// while FADEIN and FADEOUT repeat until their transition reports completion.
        /// </summary>
        enum ScreenStage
        {
            INITIALIZE,
            FADEIN,
            IDLE,
            FADEOUT,
            EXIT
        }
        /// <summary>
        /// Button IDs and screen tags are built from these names with ToString, so renaming a
        /// member changes which screen is requested.
        /// </summary>
        enum Destinations
        {
            // Destiations labeled must match SCR_ Tags
            NULL,
            INGAME,
            INDEX,
            SELECTION,
            CREDIT,
            HIGHSCORES,
            USERS,
            EXIT
        }
        ScreenStage SS;
        /// <summary>
        /// Holds the ID of the last released navigation button; it is cleared in INITIALIZE and
        /// read in the EXIT stage.
        /// </summary>
        string selectedChoice;
        /// <summary>
        /// Array order sets the left-to-right layout: the x positions run from 70 to 610 in steps
        /// of 135.
        /// </summary>
        Button[] buttons = new Button[5];
        Button muteBtn;
        Button rateBtn;
        Button userBtn;
        AnimatedEntity bg;
        AnimatedEntity ddLogo;
        private List<AnimatedEntity> enemySprites = new List<AnimatedEntity>();
        List<UPhysicsObject> objects = new List<UPhysicsObject>();
        /// <summary>
        /// X and Y are used as the minimum and maximum spawn height, not as a point.
        /// </summary>
        Vector2 startingYRange = new Vector2(10, 400);
        int endingXRange = 800;
        int currentEnemies = 0;
        /// <summary>
        /// Caps the number of live enemies; the spawner skips creation while currentEnemies has
        /// reached this value.
        /// </summary>
        int maxEnemies = 18;
        const int initialTimer = 60;
        /// <summary>
        /// Spawn interval, which shrinks by a random amount after every spawn, so enemies appear
        /// more often over time; ResetEnemies restores it to initialTimer.
        /// </summary>
        int resetToTimer = initialTimer;
        /// <summary>
        /// ResetEnemies overwrites this 10 with 60 in INITIALIZE before any IDLE frame, so the
        /// first spawn comes after 61 idle updates (60 counts down and spawns at -1).
        /// </summary>
        int currentTimer = 10;
        /// <summary>
        /// Out-of-range objects are collected here during the loop and removed afterwards, because
        /// removing from objects inside its foreach would throw.
        /// </summary>
        List<UPhysicsObject> listToDestroy = new List<UPhysicsObject>();
        /// <summary>
        /// Static, so the automatic login prompt appears at most once per run, even if a new title
        /// screen is created.
        /// </summary>
        static bool _AlreadyPromptedToLogin = false;
        public SCR_Title() : base("TITLE"){ }

        public override void LoadScreenContent()
        {
            // Guards against reloading, which would add every component to ScreenComponents a
            // second time.
            if (!IsLoaded)
            {
                background = new AnimatedEntity("Artwork\\Screens\\Title", .50f, false);
                ScreenComponents.Add(background);
                // A single texture stretched by a scale of 800 and drawn at (10, 10) as a backdrop
                // layer.
                bg = new AnimatedEntity("Artwork\\Buttons\\Index\\Pixel", .00f, false);
                bg.scale = 800;
                bg.position = new Vector2(10, 10);
                ScreenComponents.Add(bg);


                ddLogo = new AnimatedEntity("Artwork\\Screens\\DDLogo", .25f, false);
                ddLogo.position = new Vector2(50, 40);
                ScreenComponents.Add(ddLogo);


                // Each ID is a Destinations name; the IDLE and EXIT stages compare selectedChoice
                // against these same strings.
                buttons[0] = new Button(Destinations.INGAME.ToString(), "Artwork\\Buttons\\Play", new Vector2(70, 210), 1, 2, .25f);
                buttons[1] = new Button(Destinations.INDEX.ToString(), "Artwork\\Buttons\\Index", new Vector2(205, 210), 1, 2, .25f);
                buttons[2] = new Button(Destinations.HIGHSCORES.ToString(), "Artwork\\Buttons\\HighScores", new Vector2(340, 210), 1, 2, .25f);
                buttons[3] = new Button(Destinations.CREDIT.ToString(), "Artwork\\Buttons\\Credits", new Vector2(475, 210), 1, 2, .25f);
                buttons[4] = new Button(Destinations.EXIT.ToString(), "Artwork\\Buttons\\Exit", new Vector2(610, 210), 1, 2, .25f);
                foreach (Button b in buttons)
                {
                    ScreenComponents.Add(b);
                }

                // The mute button has two sequences; INITIALIZE selects sequence 1 when audio is
                // muted and sequence 2 otherwise.
                muteBtn = new Button("MUTE", "Artwork\\Buttons\\btn_Mute", new Vector2(703, 381), 2, 2, .6f);
                ScreenComponents.Add(muteBtn);

                rateBtn = new Button("RATE", "Artwork\\Buttons\\Rate", new Vector2(517, 386), 1, 2, .6f);
                ScreenComponents.Add(rateBtn);

                // Order matters: a list index is the identifier CreateEnemy stores in each physics
                // object, and its switch maps indexes 0 to 5 to speeds.
                enemySprites.Add(new AnimatedEntity("Artwork\\Enemies\\NORMAL", .2f, true));
                enemySprites.Add(new AnimatedEntity("Artwork\\Enemies\\ARMORED", .2f, true));
                enemySprites.Add(new AnimatedEntity("Artwork\\Enemies\\SPEED", .2f, true));
                enemySprites.Add(new AnimatedEntity("Artwork\\Enemies\\FLYING", .3f, true));
                // This sprite uses a different constructor, and the next line pins its current
                // frame to 2.
                enemySprites.Add(new AnimatedEntity("Artwork\\Enemies\\DIVIDING", 1,3,0, .2f, true));
                enemySprites[enemySprites.Count - 1].currentFrame = 2;
                enemySprites.Add(new AnimatedEntity("Artwork\\Enemies\\PARACHUTE", .3f, true));

                userBtn = new Button("USER", "Artwork\\Buttons\\accountbutton", new Vector2(711, 26), 1, 2, .6f);
                ScreenComponents.Add(userBtn);

                // The templates are also screen components, so they are parked at (-100, -100) to
                // keep their own drawing off screen while Draw reuses them for the moving enemies.
                foreach (AnimatedEntity a in enemySprites)
                {
                    ScreenComponents.Add(a);
                    a.position = new Vector2(-100, -100);
                    a.Visible = true;
                }

                
                base.LoadScreenContent();
            }
        }
        public override void Update()
        {
            switch (SS) 
            {
                #region INITIALIZE
                case ScreenStage.INITIALIZE:
                    background.Visible = true;
                    bg.Visible = true;
                    ddLogo.Visible = true;
                    
                    // Clearing input keeps a touch left over from the previous screen from
                    // pressing a button here.
                    InputManager.ResetInputInfo();
                    selectedChoice = null;

                    // Returns every control to its unpressed look, so a button held when the
                    // screen was left does not stay highlighted.
                    foreach (Button b in buttons)
                    {
                        b.ChangeState(false);
                        b.isPressed = false;
                    }

                    muteBtn.ChangeState(false);
                    muteBtn.isPressed = false;
                    rateBtn.ChangeState(false);
                    rateBtn.isPressed = false;
                    userBtn.ChangeState(false);
                    userBtn.isPressed = false;
                    if (GameSettings.mute_Audio)
                    {
                        muteBtn.SetSequenceCycle(1, Button.ButtonState.UNPRESSED);
                    }
                    else
                    {
                        muteBtn.SetSequenceCycle(2, Button.ButtonState.UNPRESSED);
                    }
                    Visible = true;

                    // The rate button is offered only if the game was not yet rated and the stars
                    // from all level progressions total more than 20. The loop stops once the
                    // total passes 20, so 21 stars is the first value that shows it.
                    if (!GameSettings.wasRated)
                    {
                        int currentScore = 0;
                        int minimumScore = 20;
                        foreach (LevelProgression lvlProg in LevelProgression.LoadLevelProgression())
                        {
                            currentScore += lvlProg.achievedStars;
                            if (currentScore > minimumScore)
                            {
                                break;
                            }
                        }
                        if (currentScore > minimumScore)
                        {
                            rateBtn.Visible = true;
                            rateBtn.Enabled = true;
                        }
                        else
                        {
                            rateBtn.Visible = false;
                            rateBtn.Enabled = false;
                        }
                    }
                    else
                    {
                        rateBtn.Visible = false;
                        rateBtn.Enabled = false;
                    }


                    // Clears any enemies left from the last visit, so each entry starts with an
                    // empty field and a 60-update spawn delay.
                    ResetEnemies();
                    SS = ScreenStage.FADEIN;
                break;
                #endregion
                #region FADEIN
                case ScreenStage.FADEIN:
                    if (TransitionComponents(11, fullColor, true))
                    {
                        SS = ScreenStage.IDLE;
                        // The flag is set before navigating, so the prompt is not repeated on
                        // later fades. GoToAndMinimize keeps this screen in its IDLE stage
                        // underneath.
                        if (User.LoggedInUser == null  && !_AlreadyPromptedToLogin && MiscHelper.IsNetworkAvailable())
                        {
                            _AlreadyPromptedToLogin = true;
                            ScreenManager.GoToAndMinimize("USER");
                        }
                    }
                break;
                #endregion
                #region IDLE
                case ScreenStage.IDLE:
                    // The spawner runs only while idle, so enemies stop moving during fades,
                    // although Draw still paints them.
                    HandleSpawner();

                    // The gamepad Back button quits the game straight from the title.
                    if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                    {
                        InputManager.InputResolved = true;
                        Doodle_Defense.Game1._instance.Exit();
                    }

                    // The first control whose box holds the touch, while input is still
                    // unresolved, claims it by setting InputResolved; later checks in this frame
                    // skip it. A press only changes the look, a release acts, and a control that
                    // lost the touch is drawn unpressed again.
                    foreach (Button b in buttons)
                    {
                        if (b.boundingBox.Contains(InputManager.touchLocation) && !InputManager.InputResolved)
                        {
                            InputManager.InputResolved = true;
                            if (InputManager.IsPressed)
                            {
                                if (!b.isPressed)
                                {
                                    b.ChangeState(true);
                                }
                            }
                            else if (InputManager.IsReleased)
                            {
                                selectedChoice = b.ID;
                                // The index screen opens over the title without a fade, while
                                // every other choice fades out first and is routed in the EXIT
                                // stage.
                                if (selectedChoice == Destinations.INDEX.ToString())
                                {
                                    ScreenManager.GoToAndMinimize("INDEX");
                                }
                                else
                                {
                                    SS = ScreenStage.FADEOUT;
                                }
                            }
                        }
                        else if( b.isPressed)
                        {
                            b.ChangeState(false);
                        }
                    }

                    // The account button follows the same press-then-release pattern and also
                    // marks the login prompt as done, so it will not pop up on its own later.
                    if (userBtn.boundingBox.Contains(InputManager.touchLocation) && !InputManager.InputResolved)
                    {
                        InputManager.InputResolved = true;
                        if (InputManager.IsPressed)
                        {
                            if (!userBtn.isPressed)
                            {
                                userBtn.ChangeState(true);
                            }
                        }
                        else if (InputManager.IsReleased)
                        {
                            ScreenManager.GoToAndMinimize("USER");
                            _AlreadyPromptedToLogin = true;
                        }
                    }
                    else if (userBtn.isPressed)
                    {
                        userBtn.ChangeState(false);
                    }


                    if (muteBtn.boundingBox.Contains(InputManager.touchLocation) && !InputManager.InputResolved)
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
                            // Advancing the sequence flips the icon to match the audio setting
                            // that is toggled on the next line.
                            muteBtn.AdvanceSequenceCycle();
                            GameSettings.ChangeAudio(!GameSettings.mute_Audio, true);
                        }
                    }
                    else if (muteBtn.isPressed)
                    {
                        muteBtn.ChangeState(false);
                    }


                    // Enabled is checked because a hidden rate button still has a bounding box
                    // that would otherwise catch touches.
                    if (rateBtn.Enabled && rateBtn.boundingBox.Contains(InputManager.touchLocation) && !InputManager.InputResolved)
                    {
                        InputManager.InputResolved = true;
                        if (InputManager.IsPressed)
                        {
                            if (!rateBtn.isPressed)
                            {
                                rateBtn.ChangeState(true);
                            }
                        }
                        else if (InputManager.IsReleased)
                        {
                            rateBtn.ChangeState(false);

                            // The game is marked as rated before the store is opened, so the
                            // button stays hidden even if launching the store throws.
                            GameSettings.ChangeWasRated(true, true);

                            try
                            {
                                // Builds an Android market URI from the app's package name and
                                // opens it with a view intent; any exception is swallowed and the
                                // screen carries on.
                                Android.Net.Uri uri = Android.Net.Uri.Parse("market://details?id=" + Microsoft.Xna.Framework.Game.Activity.PackageName);
                                Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView, uri);

                                Microsoft.Xna.Framework.Game.Activity.StartActivity(intent);
                            }
                            catch (Exception)
                            {
                            }
                            // Going back to INITIALIZE re-runs the rate check, which now hides the
                            // button; it also resets the enemies.
                            SS = ScreenStage.INITIALIZE;
                        }
                    }
                break;
                #endregion
                #region FADEOUT
                case ScreenStage.FADEOUT:
                    // Repeats each update until the components have faded to black, then routes in
                    // the next call.
                    if (TransitionComponents(11, Color.Black, false))
                    {
                        SS = ScreenStage.EXIT;
                    }
                break;
                #endregion
                #region EXIT
                case ScreenStage.EXIT:
                    // INGAME leads to the SELECTION screen, EXIT quits, and any other ID, such as
                    // CREDIT, is used directly as the screen tag.
                    if (selectedChoice == Destinations.EXIT.ToString())
                    {
                        Doodle_Defense.Game1._instance.Exit();
                    }
                    else if (selectedChoice == Destinations.INGAME.ToString())
                    {
                        ScreenManager.GoToScreen(Destinations.SELECTION.ToString());
                    }
                    else if (selectedChoice == Destinations.HIGHSCORES.ToString())
                    {
                        ScreenManager.GoToScreen(Destinations.HIGHSCORES.ToString());
                    }
                    else
                    {
                        ScreenManager.GoToScreen(selectedChoice);
                    }
                    // Resetting the stage means a return to this screen starts again with a fresh
                    // INITIALIZE pass.
                    SS = ScreenStage.INITIALIZE;
                break;
                #endregion
            }
            base.Update();
        }
        public override void Draw()
        {
            spritebatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, Resolution.Resolutions.rasterizerState, null, Resolution.Resolutions.globalTransformation);

            int curSprite;
            // Each enemy borrows its template's texture, current frame, color, origin and depth,
            // so all enemies of one kind share the template's animation frame; rotation is 0 and
            // scale 1.
            foreach (UPhysicsObject obj in objects)
            {
                curSprite = obj.GetIdentifier();
                if (enemySprites[curSprite].Visible)
                {
                    spritebatch.Draw(
                        enemySprites[curSprite].texture,
                        obj.GetPosition(),
                        enemySprites[curSprite].frames[enemySprites[curSprite].currentFrame].image,
                        enemySprites[curSprite].curColor,
                        0,
                        enemySprites[curSprite].origin,
                        Vector2.One,
                        SpriteEffects.None,
                        enemySprites[curSprite].depth
                        );
                }
            }

            // The foreach casts each component to AnimatedEntity, so every item in
            // ScreenComponents, buttons included, must be one.
            foreach (AnimatedEntity e in ScreenComponents)
            {
                if (e.Visible)
                {
                    spritebatch.Draw(
                       e.texture,
                       e.position,
                       e.frames[e.currentFrame].image,
                       e.curColor,
                       e.rotation,
                       e.origin,
                       e.scale,
                       SpriteEffects.None,
                       e.depth
                       );
                }
            }

            spritebatch.End();
            base.Draw();
        }
        #region Enemy Routines


        /// <summary>
        /// Moves every enemy, removes those past endingXRange, then counts down and spawns one
        /// enemy when the timer drops below zero and the cap allows it.
        /// </summary>
        private void HandleSpawner()
        {
            foreach (UPhysicsObject obj in objects)
            {
                obj.Update();
                if (obj.GetPosition().X > endingXRange)
                {
                    listToDestroy.Add(obj);
                }
            }
            for (int i = 0; i < listToDestroy.Count; ++i)
            {
                DestroyEnemy(listToDestroy[i]);
            }
            listToDestroy.Clear();
            currentTimer--;
            if(currentEnemies < maxEnemies && currentTimer < 0)
            {
                // The reduction is capped at 10% of the current interval, truncated: with 60 the
                // bound is 6, with 15 it is 1.
                int timerVariance = RandomNumberGenerator.GetRandInt((int)(resetToTimer * .10f));
                resetToTimer -= timerVariance;

                currentTimer = resetToTimer;
                CreateEnemy();
            }
        }


        /// <summary>
        /// Picks a random template index, starts the enemy at x 0 at a random height within
        /// startingYRange, and sends it right along (1, 0). Its speed comes from the index scaled
        /// by 0.9, so index 2 moves at 5.00 × 0.9 = 4.5.
        /// </summary>
        private void CreateEnemy()
        {
            currentEnemies++;
            int curSp = RandomNumberGenerator.GetRandInt(enemySprites.Count);
            Vector2 randomPos = new Vector2(0, RandomNumberGenerator.GetRandInt((int)startingYRange.X, (int)startingYRange.Y));
            UPhysicsObject physObj = new UPhysicsObject(curSp, randomPos, new Vector2(1f, 0));
            float speedBalance = .9f;
            switch (curSp)
            {
                case 0:
                    physObj.SetSpeed(2.25f * speedBalance);
                    break;
                case 1:
                    physObj.SetSpeed(1.25f * speedBalance);
                    break;
                case 2:
                    physObj.SetSpeed(5.00f * speedBalance);
                    break;
                case 3:
                    physObj.SetSpeed(2.6f * speedBalance);
                    break;
                case 4:
                    physObj.SetSpeed(1.75f * speedBalance);
                    break;
                case 5:
                    physObj.SetSpeed(1.8f * speedBalance);
                    break;
            }
            objects.Add(physObj);
        }

        /// <summary>
        /// The count drops only when the object was actually removed, so a repeated destroy cannot
        /// push currentEnemies out of step with objects.
        /// </summary>
        private void DestroyEnemy(UPhysicsObject obj)
        {
            if (objects.Remove(obj))
            {
                currentEnemies--;
            }
        }
        /// <summary>
        /// Restores the spawn timing to initialTimer and empties both lists, so no leftover object
        /// is drawn or updated.
        /// </summary>
        private void ResetEnemies()
        {
            currentEnemies = 0;
            resetToTimer = initialTimer;
            currentTimer = resetToTimer;
            listToDestroy.Clear();
            objects.Clear();
        }

    

        #endregion
    }
}
