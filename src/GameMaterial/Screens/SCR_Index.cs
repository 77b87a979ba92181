using System;
using Doodle_Defense;
using Doodle_Defense.GameMaterial.Index;
using Graphics.Animation;
using Graphics.ScreenManager;
using Graphics.Display;
namespace GameMaterial.Screens
{
    /// <summary>
    /// Screen that shows the index book. Its stages run in the order INITIALIZE, FADEIN, IDLE,
    /// FADEOUT, EXIT, then back to INITIALIZE, so each new showing replays the fade-in.
    /// </summary>
    class SCR_Index : Screen
    {

        /* ************************************    Enums and Delegates    ************************************ */
        /// <summary>
        /// Describes the state machine of the Screen!
        /// </summary>
        private enum ScreenStage
        {
            INITIALIZE = 0, 
            FADEIN, 
            IDLE,
            FADEOUT,
            EXIT,
        };

        private enum Destinations
        {
            RESUME = 0,

        }

        /* ************************************    Variable Declaration   ************************************ */
        /// <summary>
        /// Holds current Index Screen Stage
        /// </summary>
        private ScreenStage SS;

        /// <summary>
        /// Holds the INDEX book System
        /// </summary>
        private Book book;

        /* ************************************    General Purpose Screen Functions    ************************************ */
        /// <summary>
        /// captures the index name of the screen.
        /// </summary>
        public SCR_Index() : base("INDEX"){}

        /// <summary>
        /// Loads all of the assets for this screen
        /// </summary>
        public override void LoadScreenContent()
        {
            // Guard so that loading again does not add the book, tabs and pages to the component
            // lists a second time.
            if (!IsLoaded)
            {

                //Create a new book
                book = new Book();
                // The book's close request is routed here so that closing goes through the FADEOUT
                // and EXIT stages.
                book.CloseBookDelegate += BookCloseTriggered;
                
                //Add the book to this screen
                ScreenComponents.Add(book);
                ScreenComponents.Add(book.BookOpen);
                ScreenComponents.Add(book.BookOpening);

                Tab[] tabs = book.GetTabs;
                // Only the first TotalTabs entries of the tab array are added, not the whole
                // array.
                for (int i = 0; i < book.TotalTabs; i++){
                    ScreenComponents.Add(tabs[i]);
                    ScreenStrings.Add(tabs[i].text);
                }

                //Add the Enemy Pages to this screen
                foreach (Page_Enemy pe in book.Pages_Enemy)
                {
                    //Add the AnimatedEntities
                    foreach (AnimatedEntity ae in pe.Images)
                    {
                        ScreenComponents.Add(ae);
                    }
                    //Add the floatingTexts
                    foreach (FloatingText ft in pe.Texts)
                    {
                        ScreenStrings.Add(ft);
                    }
                }

                //Add the Tower Pages to this screen
                foreach (Page_Tower pe in book.Pages_Tower)
                {
                    //Add the AnimatedEntities
                    foreach (AnimatedEntity ae in pe.Images)
                    {
                        ScreenComponents.Add(ae);
                    }
                    //Add the floatingTexts
                    foreach (FloatingText ft in pe.Texts)
                    {
                        ScreenStrings.Add(ft);
                    }
                }
                ScreenComponents.Add(book.LeftArrow);
                ScreenComponents.Add(book.RightArrow);
                
                Graphics.InputManager.InputManager.ResetInputInfo();

                background = new AnimatedEntity("Artwork\\Transparent", 0.2f
                   , false);
                ScreenComponents.Add(background);
                //all base content is loaded, so call the base LoadScreenContent Function
                base.LoadScreenContent();
            }
        }

        public override void Update()
        {
            // The book is updated every frame, in every stage, before the state machine runs.
            book.Update();

            #region State Machine
            switch (SS)
            {
                case ScreenStage.INITIALIZE:
                    {
                        Graphics.InputManager.InputManager.ResetInputInfo();
                        Visible = true;   //set the screen as visible
                        SS = ScreenStage.FADEIN;
                        break;
                    }

                case ScreenStage.FADEIN:
                    {
                        // ShowBook is called on every FADEIN frame until IsShown is true, so it
                        // must tolerate repeated calls.
                        book.ShowBook();
                        if (book.IsShown)
                        {
                            SS = ScreenStage.IDLE;
                        }
                        break;
                    }

                case ScreenStage.IDLE:
                    {
                        // The Back button is only polled while IDLE, so a press during a fade is
                        // ignored.
                        if (Microsoft.Xna.Framework.Input.GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One).Buttons.Back == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
                        {
                            BookCloseTriggered();                            
                        }
                        break;
                    }

                case ScreenStage.FADEOUT:
                    {
                        // HideBook is called on every FADEOUT frame until IsHidden is true.
                        book.HideBook();
                        if (book.IsHidden)
                        {
                            SS = ScreenStage.EXIT;
                        }
                        break;
                    }

                case ScreenStage.EXIT:
                    {
                        Graphics.ScreenManager.ScreenManager.UnMinimize();
                        // Resetting to INITIALIZE makes the next showing reset input and fade in
                        // again.
                        SS = ScreenStage.INITIALIZE;
                        break;
                    }

            }

            #endregion
            base.Update();
        }

        public override void Draw()
        {
            //Start your spritebatch.
            spritebatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.BackToFront,
                Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend, null, null,
                Graphics.ScreenManager.Resolution.Resolutions.rasterizerState,
                null, Graphics.ScreenManager.Resolution.Resolutions.globalTransformation);

            //Draw all visible entities
            foreach (AnimatedEntity ae in ScreenComponents)
            {
                // Every entry in ScreenComponents is drawn as an AnimatedEntity, so anything added
                // there, the book included, must be one.
                if (ae.Visible)
                {
                    spritebatch.Draw(ae.texture, ae.position, ae.frames[ae.currentFrame].image, ae.curColor, ae.rotation,
                        ae.origin, ae.scale2D, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, ae.depth);
                }
            }
            //Draw all visible FloatingText
            foreach (FloatingText ft in ScreenStrings)
            {
                if (ft.Visible)
                {
                    // The text is drawn at its position shifted by its offset.
                    spritebatch.DrawString(Doodle_Defense.Game1.font_Sketch,
                        ft.Text, ft.position + ft.offset, ft.curColor, 0.0f, Microsoft.Xna.Framework.Vector2.Zero, ft.scale,
                        Microsoft.Xna.Framework.Graphics.SpriteEffects.None, ft.depth);
                }
            }
            spritebatch.End();
            base.Draw();
        }

        /// <summary>
        /// Intercept the event from the book to close as a screen instead
        /// of by processing it within the book.
        /// </summary>
        private void BookCloseTriggered() {
            // The triggering input is marked as resolved before the book begins hiding.
            Graphics.InputManager.InputManager.InputResolved = true;
            book.HideBook();
            // This can be reached from the Back button in IDLE or from the book's delegate. Either
            // way the book leaves through FADEOUT.
            SS = ScreenStage.FADEOUT;
        }
    }
}
