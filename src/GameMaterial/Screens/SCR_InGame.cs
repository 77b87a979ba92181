/*
 * Builds the in-game playfield, advances a stage machine once per Update, and draws every visible
 * sprite and floating string in one sorted batch. LoadScreenContent empties GameController's
 * static queues, adds the background and grid, lets the controller add its own data, then places
 * start and end markers on the grid edge. Update goes INITIALIZE, FADEIN, PLAYING, then FADEOUT,
 * which leads to RESETTING (reload through LOADING) or EXIT (WINLOSS); PAUSED returns to
 * INITIALIZE. While PLAYING, the controller's static add and remove queues are flushed into
 * ScreenComponents and ScreenStrings, with extra simulation passes when GameSpeed is above 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace GameMaterial.Screens
{
	class SCR_InGame : Graphics.ScreenManager.Screen
	{
		/// <summary>
		/// Stages of the screen's lifecycle; Update handles exactly one stage per call and switches
		/// to the next by assigning SS.
		/// </summary>
		enum ScreenStage { INITIALIZE, FADEIN, PLAYING, PAUSED, RESETTING, FADEOUT, EXIT }
		/// <summary>
		/// Starts at INITIALIZE and is set back to INITIALIZE after pausing, resetting or exiting,
		/// so the next time this screen updates it re-initializes and fades in again.
		/// </summary>
		ScreenStage SS = ScreenStage.INITIALIZE;
		//Game Specific stuff begins here.
		GameController gameController;
		//Methods defined in this class
		public SCR_InGame()
            : base("INGAME")
        {

        }
		/// <summary>
		/// Builds everything drawn during play; later stages read gameController, which is only
		/// created here.
		/// </summary>
		public override void LoadScreenContent()
		{
			// Runs only while IsLoaded is false, which UnloadScreenContent sets. The queues are
			// static on GameController, so leftovers from an earlier game are cleared before a new
			// controller starts filling them.
			if (!IsLoaded)
			{
                //Clear Queues
                GameController.QueueAdditionalContent.Clear();
                GameController.QueueAdditionalStrings.Clear();
                GameController.QueueRemoveContent.Clear();
                GameController.QueueRemoveStrings.Clear();
                //Load Common Graphics
				gameController = new GameController();
                // Stored in the inherited background field so UnloadScreenContent can remove this
                // exact entity by reference.
                background = new Graphics.Animation.AnimatedEntity("Artwork\\Screens\\InGame", 0.9f, false);
                background.Visible = true;
                ScreenComponents.Add(background);
                // The grid's depth is set to 0.89 below, which under BackToFront sorting puts it
                // in front of the background (0.9) and behind the path markers (0.88).
                Graphics.Animation.AnimatedEntity grid = new Graphics.Animation.AnimatedEntity("Artwork\\Screens\\Miscellaneous\\Grid", 1.0f, false);
                grid.position = new Vector2(73f, 23f);
                grid.Visible = true;
                grid.depth = 0.89f;
                ScreenComponents.Add(grid);
                //Load Screen Specific Graphics
                gameController.LoadGameData(ScreenStrings, ScreenComponents);
                //Draw StartNodes && EndNodes
                int pathIndex = 0;
                // Tint used only for the markers of the second path (pathIndex 1); other paths
                // keep their default color.
                Color PathColor = new Color(200, 255, 200, 255);
                // Each start point gets a marker on the grid edge, turned to face the direction
                // GetGridRotation picks for that edge.
                LevelLoader.Pt[] PathStart = GameMaterial.LevelLoader.LevelLoader.LoadedLevel.Starts.ToArray();
                foreach (LevelLoader.Pt point in PathStart)
                {
                    Graphics.Animation.AnimatedEntity NodeStart = new Graphics.Animation.AnimatedEntity(@"Artwork\nodestart", 0.88f, true);
                    NodeStart.position = GetGridPosition(point, grid.position, 50.25f);
                    NodeStart.rotation = GetGridRotation(point);
                    NodeStart.Visible = true;
                    NodeStart.depth = 0.88f;
                    // Only index 1 is tinted, so with three starts the first and third stay
                    // untinted.
                    if (pathIndex == 1) { NodeStart.fullColor = PathColor; }
                    ScreenComponents.Add(NodeStart);
                    pathIndex++;
                }
                // Reset so end markers are counted from zero too and the second end gets the same
                // tint as the second start.
                pathIndex = 0;
                LevelLoader.Pt[]PathEnd = GameMaterial.LevelLoader.LevelLoader.LoadedLevel.Ends.ToArray();
                foreach (LevelLoader.Pt point in PathEnd)
                {
                    Graphics.Animation.AnimatedEntity NodeEnd = new Graphics.Animation.AnimatedEntity(@"Artwork\nodeend", 0.88f, true);
                    NodeEnd.position = GetGridPosition(point, grid.position, 50.25f);
                    NodeEnd.rotation = GetGridRotation(point);
                    NodeEnd.depth = 0.88f;
                    NodeEnd.Visible = true;
                    if (pathIndex == 1) { NodeEnd.fullColor = PathColor; }
                    ScreenComponents.Add(NodeEnd);
                    pathIndex++;
                }
                // Moves anything placed on the static content queue since it was cleared above
                // onto the screen right away, so it appears from the first drawn frame.
                if (GameController.QueueAdditionalContent.Count != 0)
                {
                    foreach (Graphics.Animation.AnimatedEntity item in GameController.QueueAdditionalContent)
                    {
                        ScreenComponents.Add(item);
                    }
                    GameController.QueueAdditionalContent.Clear();
                }
                //Execute generic LoadScreenContents()
				base.LoadScreenContent();
			}
		}

        /// <summary>
        /// Chooses a marker angle from the edge a point lies on. Column 0 is checked first, so the
        /// corner (0,0) gets 0; column 13 gets Pi, row 0 gets Pi/2, and every other point,
        /// including an interior one, falls through to 3Pi/2. Example: (5,0) gives Pi/2.
        /// </summary>
        private float GetGridRotation(LevelLoader.Pt point)
        {
            float rotation = 0.0f;
            if (point.X == 0) //Left
            { rotation = 0.0f; }
            else if (point.X == 13) //Right
            { rotation = MathHelper.Pi; }
            else if (point.Y == 0) //Top
            { rotation = MathHelper.PiOver2; }
            else //Bottom
            { rotation = MathHelper.PiOver2 * 3f; }
            return rotation;
        }

        /// <summary>
        /// Starts from the pixel position stored in Pathing.nodeGrid for the point and pushes it
        /// one nodesize outward off its edge. Example: with nodesize 50.25, a point in column 13
        /// whose cell sits at (700,200) returns (750.25,200). A point on none of the four edges
        /// keeps the cell position unchanged.
        /// </summary>
        private Vector2 GetGridPosition(LevelLoader.Pt point, Vector2 startposition, float nodesize)
        {
            Point gridPoint = Path_Finding.Pathing.nodeGrid[point.X, point.Y].pos;
            Vector2 projectPosition = new Vector2(gridPoint.X, gridPoint.Y);
            //Top Bottom Comparison(Short)
            if (point.X == 0) { projectPosition.X -= nodesize; } //Left
            else if (point.X == (13))//Right
            { projectPosition.X += nodesize; }
            else if (point.Y == 0) //Top
            { projectPosition.Y -= nodesize; }
            else if (point.Y == 7)//Bottom
            { projectPosition.Y += nodesize; }
            return projectPosition;
        }
        
		/// <summary>
		/// Advances the current stage once; the transitions between stages all happen in this
		/// switch.
		/// </summary>
		public override void Update()
		{
            switch (SS)
            {
                // Resets input, sets GameSpeed back to 1 and rewinds buttons[1] to its 0UNPRESSED
                // sequence before fading in, both on first entry and on return from the pause
                // screen.
                case ScreenStage.INITIALIZE:
                    {
                        Graphics.InputManager.InputManager.ResetInputInfo();
                        Visible = true;
                        SS = ScreenStage.FADEIN;
                        Graphics.Settings.GameSettings.GameSpeed = 1;
                        gameController.buttons[1].sequenceCounter = 0;
                        gameController.buttons[1].SetCurrentSequence("0UNPRESSED");
                        break;
                    }
                case ScreenStage.FADEIN:
                    {
                        // Stays in FADEIN, calling TransitionComponents each frame toward
                        // fullColor, until it reports the transition as finished.
                        if (TransitionComponents(11, fullColor, true))
                        {
                            SS = ScreenStage.PLAYING;
                        }
                        break;
                    }
                case ScreenStage.PLAYING:
                    {
                        //Main Ingame Loop.
                        base.Update();
                        // A restart request or a finished game starts the fade-out; the victory
                        // sound plays only when the game completed without a restart and at least
                        // one life is left.
                        if (gameController.shouldBeRestarted ||
                            gameController.IsGameComplete())
                        {
                            SS = ScreenStage.FADEOUT;
                            if (!gameController.shouldBeRestarted && Miscellaneous.Statistics.lives > 0) { Audio.SoundManager.PlaySound("Victory"); }
                        }
                        // Back on the first gamepad marks the input as resolved, switches to the
                        // PAUSE screen and leaves this screen in PAUSED, so on return it goes
                        // through INITIALIZE again.
                        if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                        {
                            Graphics.InputManager.InputManager.InputResolved = true;
                            SS = ScreenStage.PAUSED;
                            Graphics.ScreenManager.ScreenManager.GoToAndMinimize("PAUSE");
                            Graphics.Settings.GameSettings.GameSpeed = 1;
                            gameController.buttons[1].sequenceCounter = 0;
                            gameController.buttons[1].SetCurrentSequence("0UNPRESSED");
                        }
                        // Counts PLAYING frames, not simulation passes, so it grows by one per
                        // Update whatever GameSpeed is.
                        Miscellaneous.Statistics.timePlayed += 1;
                        // Runs GameSpeed minus one extra passes before the final pass below:
                        // GameSpeed 1 gives none, GameSpeed 3 gives two (i = 2 and 3), so the
                        // controller updates three times that frame. Queues are flushed before the
                        // foreach so ScreenComponents is not changed while it is being iterated.
                        for (int i = 2; i <= Graphics.Settings.GameSettings.GameSpeed; i++ )
                        {
                            if (GameController.QueueAdditionalContent.Count != 0)
                            {
                                foreach (Graphics.Animation.AnimatedEntity item in GameController.QueueAdditionalContent)
                                {
                                    ScreenComponents.Add(item);
                                }
                                GameController.QueueAdditionalContent.Clear();
                            }
                            if (GameController.QueueRemoveContent.Count != 0)
                            {
                                foreach (Graphics.Animation.AnimatedEntity item in GameController.QueueRemoveContent)
                                {
                                    ScreenComponents.Remove(item);
                                }
                                GameController.QueueRemoveContent.Clear();
                            }
                            if (GameController.QueueAdditionalStrings.Count != 0)
                            {
                                foreach (Graphics.Display.FloatingText item in GameController.QueueAdditionalStrings)
                                {
                                    ScreenStrings.Add(item);
                                }
                                GameController.QueueAdditionalStrings.Clear();
                            }
                            if (GameController.QueueRemoveStrings.Count != 0)
                            {
                                foreach (Graphics.Display.FloatingText item in GameController.QueueRemoveStrings)
                                {
                                    ScreenStrings.Remove(item);
                                }
                                GameController.QueueRemoveStrings.Clear();
                            }
                            if (Graphics.InputManager.InputManager.IsThereInput())
                            {
                                gameController.HandleInput(Graphics.InputManager.InputManager.touchLocation);
                            }
                            gameController.Update();
                            foreach (Graphics.Animation.AnimatedEntity item in ScreenComponents)
                            {
                                if (item.Enabled) { item.Update(); }
                            }
                        }
                        // Final pass of the frame: flush queued additions and removals, handle
                        // input, then update the controller. Items queued by this last
                        // gameController.Update stay queued until the next frame's flush.
                        if (GameController.QueueAdditionalContent.Count != 0)
                        {
                            foreach (Graphics.Animation.AnimatedEntity item in GameController.QueueAdditionalContent)
                            {
                                ScreenComponents.Add(item);
                            }
                            GameController.QueueAdditionalContent.Clear();
                        }
                        if (GameController.QueueRemoveContent.Count != 0)
                        {
                            foreach (Graphics.Animation.AnimatedEntity item in GameController.QueueRemoveContent)
                            {
                                ScreenComponents.Remove(item);
                            }
                            GameController.QueueRemoveContent.Clear();
                        }

                        if (GameController.QueueAdditionalStrings.Count != 0)
                        {
                            foreach (Graphics.Display.FloatingText item in GameController.QueueAdditionalStrings)
                            {
                                ScreenStrings.Add(item);
                            }
                            GameController.QueueAdditionalStrings.Clear();
                        }
                        if (GameController.QueueRemoveStrings.Count != 0)
                        {
                            foreach (Graphics.Display.FloatingText item in GameController.QueueRemoveStrings)
                            {
                                ScreenStrings.Remove(item);
                            }
                            GameController.QueueRemoveStrings.Clear();
                        }
                        if (Graphics.InputManager.InputManager.IsThereInput())
                        {
                            gameController.HandleInput(Graphics.InputManager.InputManager.touchLocation);
                        }
                        gameController.Update();
                        break;
                    }
                // Reached when this screen updates again after PAUSE; returning to INITIALIZE
                // resets speed and input and replays the fade-in.
                case ScreenStage.PAUSED:
                    {
                        SS = ScreenStage.INITIALIZE;
                        break;
                    }
                // Switches to LOADING and unloads this screen, which clears IsLoaded so the next
                // LoadScreenContent rebuilds the level from scratch.
                case ScreenStage.RESETTING:
                    {
                        Graphics.ScreenManager.ScreenManager.GoToScreen("LOADING");
                        Graphics.ScreenManager.ScreenManager.UnLoadScreen("INGAME");
                        SS = ScreenStage.INITIALIZE;
                        break;
                    }
                // While the end condition still holds, enabled components keep animating during
                // the fade to black. Once the fade finishes, a restart request or a lost tutorial
                // that was not skipped leads to RESETTING; anything else leads to EXIT. Example:
                // tutorial active, lives 0, not skipped gives RESETTING; the same with wasSkipped
                // true gives EXIT.
                case ScreenStage.FADEOUT:
                    {
                        if (gameController.shouldBeRestarted ||
                            gameController.IsGameComplete())
                        {
                            foreach (Graphics.Animation.AnimatedEntity item in ScreenComponents)
                            {
                                if (item.Enabled) { item.Update(); }
                            }
                        }
                        if (TransitionComponents(11, Color.Black, false))
                        {
                            if (gameController.shouldBeRestarted ||
                                (gameController.tutorial.isTutActive
                                && Miscellaneous.Statistics.lives < 1
                                && !gameController.tutorial.wasSkipped))
                            {
                                SS = ScreenStage.RESETTING;
                            }
                            else { SS = ScreenStage.EXIT; }
                        }
                        break;
                    }
                case ScreenStage.EXIT:
                    {
                        // Hands control to the WINLOSS screen; SS is reset so a later visit to
                        // this screen starts from INITIALIZE.
                        Graphics.ScreenManager.ScreenManager.GoToScreen("WINLOSS");
                        SS = ScreenStage.INITIALIZE;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
		}


		/// <summary>
		/// Clearing IsLoaded lets LoadScreenContent run again. UnloadGameData must run before
		/// gameController is set to null, because it is called on that instance.
		/// </summary>
		public override void UnloadScreenContent()
		{
			IsLoaded = false;
            ScreenComponents.Remove(background);
			background = null;
			gameController.UnloadGameData(ScreenStrings, ScreenComponents);
			gameController = null;
			base.UnloadScreenContent();
		}

		public override void Draw()
		{
			// BackToFront sorting draws higher depth first, so markers (0.88) land over the grid
			// (0.89), which lands over the background (0.9). The resolution rasterizer state and
			// globalTransformation apply to every sprite and string in this batch.
			spritebatch.Begin(SpriteSortMode.BackToFront,
                BlendState.AlphaBlend,
                null,
                null,
                Graphics.ScreenManager.Resolution.Resolutions.rasterizerState, null, Graphics.ScreenManager.Resolution.Resolutions.globalTransformation);
			foreach (Graphics.Animation.AnimatedEntity item in ScreenComponents)
            {
				if (item.Visible) {
					spritebatch.Draw(
						item.texture,
						item.position,
                        item.frames[item.currentFrame].image,
						item.curColor,
						item.rotation,
                        item.origin,
						item.scale,
						SpriteEffects.None,
						item.depth
						);
				}
			}
			foreach (Graphics.Display.FloatingText item in ScreenStrings)
			{
				if (item.Visible) {
					// Strings are drawn at position plus offset, with no rotation and a zero
					// origin, sorted by their own depth among the sprites.
					spritebatch.DrawString(
						item.font, 
                        item.Text,
                        item.position + item.offset,
                        item.curColor, 
                        0f, 
                        Vector2.Zero, 
                        item.scale, 
                        SpriteEffects.None, 
                        item.depth
                        );
                }
			}
			// The batch is closed before base.Draw, so anything the base draws is not part of this
			// sorted batch.
			spritebatch.End();
			base.Draw();
		}
	}
}
