/*
 * Shows a full-screen loading picture with one randomly chosen gameplay tip while the in-game,
 * pause and win/loss screens load their content, then hands control to the in-game screen. Update
 * drives a five-stage machine that moves at most one stage per call: fade in, load all three
 * screens in a single frame, try an ad once and wait while it stays open, fade to black, then
 * switch screens. EXIT sets the stage back to INITIALIZE, so each later visit repeats the whole
 * sequence and picks a fresh tip.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Doodle_Defense;
using Graphics.ScreenManager;
using Resolution = Graphics.ScreenManager.Resolution;
using Graphics.InputManager;
using Graphics.Settings;
using Graphics.Display.Buttons;
using Graphics.Display;
using Graphics.Animation;

namespace GameMaterial.Screens
{
    class SCR_Loading : Screen
    {
        /// <summary>
        /// Stages run in declaration order, and EXIT wraps back to INITIALIZE.
        /// </summary>
        enum ScreenStage
        {
            INITIALIZE,
            FADEIN,
            LOADING,
            FADEOUT,
            EXIT
        }

        /// <summary>
        /// Current stage. Only Update changes it, and the EXIT case resets it so the next visit
        /// starts over.
        /// </summary>
        ScreenStage SS = ScreenStage.INITIALIZE;
        /// <summary>
        /// Tip pool filled in LoadScreenContent. INITIALIZE copies one entry into the tip text on
        /// each visit.
        /// </summary>
        List<string> tips;
        FloatingText tip;


        public SCR_Loading()
            : base("LOADING")
        { }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void LoadScreenContent()
        {
            // Keeps repeated load calls from adding a second background and a second tip text to
            // the component lists.
            if (!IsLoaded)
            {
                background = new AnimatedEntity("Artwork\\Screens\\Loading", 0.5f, false);
                ScreenComponents.Add(background);
                tips = new List<string>();
                tips.Add("Elemental effects of the same type do not stack. The more powerful one is applied.");
                tips.Add("Selling towers will only give a % of the total invested price.");
                tips.Add("Arrow towers attack Ground and Air. Cannons and Sonic only Ground. AA only attacks Air.");
                tips.Add("Arrow towers are great starter towers. They have the greated elemental power.");
                tips.Add("Cannon towers have a small splash radius, but a more powerful one than the Sonic tower.");
                tips.Add("Though weak, the Sonic tower in good placement will generate more damage than any other tower.");
                tips.Add("When playing an infinite game mode, take your time. Time gives no added bonus.");
                tips.Add("Difficulty will change the Doodles' health and also your starting gold");
                tips.Add("Normal towers are cheaper than both Fire and Ice paths. They are average in all stats.");
                tips.Add("Fire towers do less initial damage, but fire faster. Burning can do a lot of damage though.");
                tips.Add("Ice towers are the weakest, but they have great slows for other towers to do more damage.");
                tips.Add("Freeplay ranks your score with star levels, but the stars do not add to your total stars.");

                // A single centred text area spans most of the screen width. Its Text is replaced
                // on each visit instead of creating a new object.
                tip = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(20, 350, 760, 40), Game1.font_Sketch, Color.Black, 0.6f, 0.9f);
                ScreenStrings.Add(tip);
                base.LoadScreenContent();
            }
        }

        /// <summary>
        /// _ShowedAd limits the ad attempt to one per FADEOUT, and _WaitingForAd holds the fade-out
        /// back while an ad is open. LOADING clears both, so each visit gets one new attempt.
        /// </summary>
        bool _WaitingForAd = false;
        bool _ShowedAd = false;
        public override void Update()
        {
            switch (SS)
            {
                case ScreenStage.INITIALIZE:
                    Visible = true;
                    SS = ScreenStage.FADEIN;

                    // The win/loss screen is unloaded here and loaded again in the LOADING stage,
                    // so its content is rebuilt for the new game.
                    ScreenManager.UnLoadScreen("WINLOSS");
                    // The tip is chosen when a visit begins, so each pass through the screen can
                    // show a different one.
                    tip.Text = tips[RandomNumberGenerator.GetRandInt(tips.Count - 1)];
                    break;
                case ScreenStage.FADEIN:
                    // Polled every frame. The stage advances only once TransitionComponents
                    // reports that the fade toward fullColor has finished.
                    if (TransitionComponents(11, fullColor, true))
                        SS = ScreenStage.LOADING;
                    break;
                case ScreenStage.LOADING:
                    // All three loads run synchronously within one Update call, so the screen
                    // stays frozen in its faded-in state until they return.
                    ScreenManager.LoadScreensContent("INGAME");
                    ScreenManager.LoadScreensContent("PAUSE");
                    ScreenManager.LoadScreensContent("WINLOSS");
                    SS = ScreenStage.FADEOUT;
                    _WaitingForAd = false;
                    _ShowedAd = false;
                    break;
                case ScreenStage.FADEOUT:
                    if (!_ShowedAd)
                    {
                        try
                        {
                            // The flag is set before ShowAd is called, so a call that throws is
                            // not retried on the next frame.
                            _ShowedAd = true;
                            if (Game1._instance.adManager != null)
                            {
                                // ShowAd's return value decides whether the fade-out waits. A
                                // false result lets the fade start in this same frame.
                                _WaitingForAd = Game1._instance.adManager.ShowAd();
                            }
                            else
                            {
                                _WaitingForAd = false;
                            }
                        }
                        catch (Exception)
                        {
                            // On failure, any ad that did open is closed and the screen carries on
                            // without waiting.
                            if (Game1._instance.adManager != null)
                                Game1._instance.adManager.CloseAd();
                            _WaitingForAd = false;
                            Console.WriteLine("Failed to launch ad");
                            _ShowedAd = true;
                        }
                    }
                    else if (Game1._instance.adManager == null || !Game1._instance.adManager.IsAdOpen)
                        _WaitingForAd = false;

                    // On later frames the wait ends once the ad manager is null or reports no open
                    // ad. Because && short-circuits, no fade step runs while the wait is on.
                    if (!_WaitingForAd && TransitionComponents(11, Color.Black, false))
                        SS = ScreenStage.EXIT;
                    break;
                case ScreenStage.EXIT:
                    // The switch happens only after the fade to black has finished. Resetting the
                    // stage afterwards prepares the next visit.
                    ScreenManager.GoToScreen("INGAME");
                    SS = ScreenStage.INITIALIZE;
                    break;
            }

            base.Update();
        }

        public override void Draw()
        {
            // FrontToBack orders sprites by their depth values instead of by call order.
            spritebatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null,
                Resolution.Resolutions.rasterizerState, null, Resolution.Resolutions.globalTransformation);

            // Only the background entity is drawn from the components. The texts are drawn below
            // and skipped when not Visible.
            spritebatch.Draw(background.texture, background.position,
                background.frames[background.currentFrame].image,
                background.curColor, background.rotation,
                background.origin, background.scale, SpriteEffects.None,
                background.depth);

            foreach (FloatingText strings in ScreenStrings)
            {
                if (strings.Visible)
                    spritebatch.DrawString(strings.font, strings.Text,
                        strings.position + strings.offset,
                        strings.curColor, 0f,
                        Vector2.Zero, strings.scale, SpriteEffects.None,
                        strings.depth);
            }

            spritebatch.End();

            base.Draw();
        }
    }
}
