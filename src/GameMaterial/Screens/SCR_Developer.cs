using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Graphics.Animation;
using Graphics.Display;
using Graphics.Display.Buttons;
using Graphics.InputManager;
using Graphics.ScreenManager;
using Graphics.ScreenManager.Resolution;

namespace GameMaterial.Screens
{
    /// <summary>
    /// Splash screen: fades in, holds for a count of updates, fades out, then goes to the title
    /// screen. A touch skips ahead.
    /// </summary>
    class SCR_Developer : Screen
    {
        #region Screen Stage

        enum ScreenStage
        {
            INITIALIZE,
            FADEIN,
            WAIT,
            FADEOUT,
            EXIT
        }

        #endregion

        #region Variables

        ScreenStage SS;
        /// <summary>
        /// Update counter used by Wait, reset to 0 each time Wait returns true.
        /// </summary>
        int counter;

        #endregion
        
        #region Constructor

        public SCR_Developer()
            : base("DEVELOPER")
        {

        }

        public override void Initialize()
        {
            base.Initialize();
        }

        #endregion

        #region Load/Unload Methods

        public override void LoadScreenContent()
        {
            // Loads the background only once per load cycle.
            if (!IsLoaded)
            {
                background = new AnimatedEntity("Artwork\\Screens\\Developer", 1f, false);
                ScreenComponents.Add(background);

                base.LoadScreenContent();
            }
        }

        #endregion

        #region Update Method

        /// <summary>
        ///staging update method here
        /// </summary>
        public override void Update()
        {
            switch (SS)
            {
                case ScreenStage.INITIALIZE:
                    //reset the input manager
                    InputManager.ResetInputInfo();

                    //make visible so that it can be drawn
                    Visible = true;

                    SS = ScreenStage.FADEIN;
                    break;

                case ScreenStage.FADEIN:
                    // A press during the fade-in jumps to EXIT. If the fade also finishes in this
                    // same update, the check below overrides that with WAIT.
                    if (InputManager.IsPressed)
                    {
                        SS = ScreenStage.EXIT;
                    }

                    if (TransitionComponents(11, fullColor, true))
                    {
                        SS = ScreenStage.WAIT;
                    }
                    break;

                case ScreenStage.WAIT:
                    // Here a release, not a press, skips ahead. A press made during the fade-in is
                    // therefore caught when it is let go.
                    if (InputManager.IsReleased)
                    {
                        SS = ScreenStage.EXIT;
                    }

                    // Holds for 50 update calls before fading out.
                    if (Wait(50))
                    {
                        SS = ScreenStage.FADEOUT;
                    }
                    break;

                case ScreenStage.FADEOUT:
                    if (InputManager.IsReleased)
                    {
                        SS = ScreenStage.EXIT;
                    }

                    if (TransitionComponents(11, Color.Black, false))
                    {
                        SS = ScreenStage.EXIT;
                    }
                    break;

                case ScreenStage.EXIT:
                    // Unlike the other screens, the stage is not reset here.
                    Shutdown();
                    //go to the title screen
                    ScreenManager.GoToScreen("TITLE");
                    break;
            }

            base.Update();
        }

        #endregion

        #region Draw Method

        public override void Draw()
        {
            // FrontToBack sort. Only the background is drawn on this screen.
            spritebatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null, Resolutions.rasterizerState, null, Resolutions.globalTransformation);
            spritebatch.Draw(background.texture, background.position, background.frames[background.currentFrame].image, background.curColor, background.rotation, background.origin, background.scale, SpriteEffects.None, background.depth);
            spritebatch.End();
            base.Draw();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Counts calls and returns true on the call that reaches ticks, then starts over. With
        /// ticks = 50 it is true on every 50th call. A value of 1 or less is true on every call.
        /// </summary>
        private bool Wait(int ticks)
        {
            counter++;
            if (counter >= ticks)
            {
                counter = 0;
                return true;
            }
            return false;
        }

        #endregion
    }
}
