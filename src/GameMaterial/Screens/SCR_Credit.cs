/*
 * Shows the credits screen and steps it through a fade-in, an idle stage that handles input, a
 * fade-out and a return to the title screen, advancing at most one stage per Update call.
 * LoadScreenContent builds the background and two text buttons once and registers them in
 * ScreenComponents and ScreenStrings, which Draw then renders each frame. In the idle stage a
 * touch over either button shows its pressed look, and lifting the touch there hands off to an
 * Android activity for email or the browser. The gamepad Back button starts the fade-out, and
 * reaching EXIT resets the stage so a later visit fades in again.
 */
using System;
using System.Linq;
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
    class SCR_Credit : Screen
    {
        #region Screen Stage

        /// <summary>
        /// Stages run in declared order; Update moves forward one stage at a time, and EXIT wraps
        /// back to INITIALIZE.
        /// </summary>
        enum ScreenStage
        { 
            INITIALIZE,
            FADEIN,
            IDLE,
            FADEOUT,
            EXIT
        }

        #endregion

        #region Variables

        /// <summary>
        /// Starts as INITIALIZE, the enum's default value, so the first Update resets input and
        /// begins the fade-in.
        /// </summary>
        ScreenStage SS;

        TextButton emailContactBtn;
        TextButton websiteBtn;

        /// <summary>
        /// Label shown on the email button; the recipient string below is used only when the email
        /// intent is built.
        /// </summary>
        string emailDisplay = "Click to email me.";
        string email = "support@studio.example";

        string websiteDisplay = "Click to visit the blog."; 
        /// <summary>
        /// Parsed into an Android Uri when the site button is released.
        /// </summary>
        string website = "http://studio.example/blog/doodle-defense";

        #endregion
        
        #region Constructor

        public SCR_Credit()
            : base("CREDIT")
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
            // Guard keeps repeat loads from adding the background and buttons to the component
            // lists a second time.
            if (!IsLoaded)
            {
                background = new AnimatedEntity("Artwork\\Screens\\Credits", 1f, false);
                ScreenComponents.Add(background);

                //Initialize Buttons
                emailContactBtn = new TextButton("EMAIL", "Artwork\\Buttons\\Credits\\contactBtn", new Vector2(505, 238), 1, 2, .5f, 1f);
                websiteBtn = new TextButton("SITE", "Artwork\\Buttons\\Credits\\contactBtn", new Vector2(505, 278), 1, 2, .5f, 1f);

                //Add Components
                ScreenStrings.Add(emailContactBtn.text);
                ScreenStrings.Add(websiteBtn.text);
                // Draw renders only what ScreenComponents and ScreenStrings contain, so the
                // buttons and their labels are registered in both.
                ScreenComponents.Add(emailContactBtn);
                ScreenComponents.Add(websiteBtn);

                emailContactBtn.text.Text = emailDisplay;
                websiteBtn.text.fullColor = new Color(163, 73, 164, 255); //purple color
                emailContactBtn.text.fullColor = new Color(34, 177, 76, 255); //green color
                websiteBtn.text.Text = websiteDisplay;
                // Shifts each label 7 pixels down from where the button placed it.
                emailContactBtn.text.position.Y += 7;
                websiteBtn.text.position.Y += 7;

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
                    // Visible is set before the fade starts so the transition frames are drawn.
                    SS = ScreenStage.FADEIN;
                    break;

                case ScreenStage.FADEIN:
                    // Called every frame with a step of 11 and the target colour; it returns true
                    // once the fade is done, and only then does the screen accept button input.
                    if (TransitionComponents(11, fullColor, true))
                    {
                        SS = ScreenStage.IDLE;
                    }
                    break;

                case ScreenStage.IDLE:
                    #region Exit Screen

                    // Marking input resolved here stops either button from reacting to the same
                    // frame's touch while the screen starts fading out.
                    if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                    {
                        InputManager.InputResolved = true;
                        SS = ScreenStage.FADEOUT;
                    }
                    
                    #endregion

                    #region Buttons

                    // InputResolved lets only one handler consume a touch per frame: once the
                    // email button claims it, the site button check below fails and falls to its
                    // else branch.
                    if (emailContactBtn.boundingBox.Contains(InputManager.touchLocation) && !InputManager.InputResolved)
                    {
                        InputManager.InputResolved = true;
                        if (InputManager.IsPressed)
                        {
                            // Switches to the pressed look only on the first frame of a press, not
                            // on every frame it is held.
                            if (!emailContactBtn.isPressed)
                            {
                                emailContactBtn.ChangeState(true);
                            }
                        }
                        else if (InputManager.IsReleased)
                        {
                            // The action fires on release over the button; dragging off before
                            // lifting sends control to the else branch, which just resets the
                            // look.
                            emailContactBtn.ChangeState(false);

                            //Launch the email application.
                            try
                            {
                                // The local name hides the recipient field, hence this.email
                                // below.
                                var email = new Android.Content.Intent(Android.Content.Intent.ActionSend);
                                // The rfc822 type narrows the chooser to email apps, and the
                                // recipient extra has to be a string array.
                                email.SetType("message/rfc822");
                                email.PutExtra(Android.Content.Intent.ExtraEmail, new[] { this.email });
                                email.PutExtra(Android.Content.Intent.ExtraSubject, "Support for Doodle Defense Android");
                                email.PutExtra(Android.Content.Intent.ExtraText, "");
                                try
                                {
                                    // Any failure to start the activity is swallowed, leaving the
                                    // screen in IDLE with the button released.
                                    Microsoft.Xna.Framework.Game.Activity.StartActivity(Android.Content.Intent.CreateChooser(email, "Send mail..."));
                                }
                                catch (Exception)
                                {
                                    //I don't know if there's anything that needs to be done here, but there's no failsafe method that exists.
                                }
                            }
                            catch (Exception)
                            {
                                //I don't know if there's anything that needs to be done here, but there's no failsafe method that exists.
                            }
                        }
                    }
                    else
                    {
                        // Runs when the touch is off the button or already consumed, clearing any
                        // pressed look left from an earlier frame.
                        emailContactBtn.ChangeState(false);
                    }

                    if (websiteBtn.boundingBox.Contains(InputManager.touchLocation) && !InputManager.InputResolved)
                    {
                        InputManager.InputResolved = true;
                        if (InputManager.IsPressed)
                        {
                            if (!websiteBtn.isPressed)
                            {
                                websiteBtn.ChangeState(true);
                            }
                        }
                        else if (InputManager.IsReleased)
                        {
                            websiteBtn.ChangeState(false);

                            //Launch the browser.
                            try
                            {
                                // ActionView with a web Uri lets Android pick an app to open the
                                // page.
                                var i = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(website));
                                Microsoft.Xna.Framework.Game.Activity.StartActivity(i);
                            }
                            catch (Exception)
                            {
                                //I don't know if there's anything that needs to be done here, but there's no failsafe method that exists.
                            }
                        }
                    }
                    else
                    {
                        websiteBtn.ChangeState(false);
                    }

                    #endregion
                    break;

                case ScreenStage.FADEOUT:
                    // Fades to black with the same step value before leaving.
                    if (TransitionComponents(11, Color.Black, false))
                    {
                        SS = ScreenStage.EXIT;
                    }
                    break;

                case ScreenStage.EXIT:
                    // Resetting to INITIALIZE before switching screens means a later visit
                    // restarts at the fade-in.
                    SS = ScreenStage.INITIALIZE;
                    ScreenManager.GoToScreen("TITLE");
                    break;
            }
            base.Update();
        }

        #endregion

        #region Draw Method

        public override void Draw()
        {
            // BackToFront sorting orders sprites by each element's depth rather than list order,
            // and the resolution transform maps the fixed layout coordinates onto the screen.
            spritebatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, Resolutions.rasterizerState, null, Resolutions.globalTransformation);
            // foreach casts every component to AnimatedEntity, so any other type in the list
            // throws here.
            foreach (AnimatedEntity element in ScreenComponents)
            {
                spritebatch.Draw(element.texture, element.position, element.frames[element.currentFrame].image, element.curColor, element.rotation, element.origin, element.scale, SpriteEffects.None, element.depth);
            }
            foreach (FloatingText element in ScreenStrings)
            {
                // The label's position plus its offset gives the drawn point; rotation is fixed at
                // 0 with no origin.
                spritebatch.DrawString(element.font, element.Text, element.position + element.offset, element.curColor, 0,
                    Vector2.Zero, element.scale, SpriteEffects.None, element.depth);
            }
            spritebatch.End();
            base.Draw();
        }

        #endregion
    }
}
