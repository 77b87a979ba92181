/*
 * Base for an index page that fades a set of images and texts in and out together. Update drives a
 * small state machine over the Images and Texts lists. SetPageVisiblity only requests a fade,
 * which then takes effect over the following Updates.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Graphics.Animation;
using Graphics;
using Graphics.Display;

namespace Doodle_Defense.GameMaterial.Index
{
    class Page : Component
    {
        /// <summary>
        /// FADEIN ends in IDLE. FADEOUT goes through RESET back to INITIALIZE, so a hidden page is
        /// set up again before it can be shown.
        /// </summary>
        public enum PageStatus
        {
            INITIALIZE,
            IDLE_HIDDEN,
            FADEIN,
            IDLE,
            FADEOUT,
            RESET,
        }

        private PageStatus pageStatus = PageStatus.INITIALIZE;

        public List<AnimatedEntity> Images;
        public List<FloatingText> Texts;
        public const int Width = 236, Height = 281;
        public float depth;
        private bool transitionDone = false;

        public Page(float _depth)
        {
            depth = _depth;
            Images = new List<AnimatedEntity>();
            Texts = new List<FloatingText>();
        }

        public override void Update()
        {
            #region Page Status
            switch (pageStatus)
            {
                // Only elements already in the lists are made visible and transparent here; this
                // state runs on the first Update and after every fade-out.
                case PageStatus.INITIALIZE:
                    {
                        foreach (AnimatedEntity entity in Images)
                        {
                            entity.Visible = true;
                            entity.Enabled = true;
                            entity.curColor = Color.Transparent;
                        }
                        foreach (FloatingText obj in Texts)
                        {
                            obj.Visible = true;
                            obj.Enabled = true;
                            obj.curColor = Color.Transparent;
                        }

                        pageStatus = PageStatus.IDLE_HIDDEN;
                        break;
                    }
                case PageStatus.FADEIN:
                    {
                        // Every element's Transition is called each frame with no early exit, so
                        // all elements fade together. The state moves on only in a frame where
                        // each call returned true; FADEOUT below works the same way.
                        transitionDone = true;
                        foreach (AnimatedEntity entity in Images)
                        {
                            if (!entity.Transition(14, entity.fullColor))
                            {
                                transitionDone = false;
                            }
                        }
                        foreach (FloatingText text in Texts)
                        {
                            if (!text.Transition(14, text.fullColor))
                            {
                                transitionDone = false;
                            }
                        }

                        if (transitionDone)
                        {
                            pageStatus = PageStatus.IDLE;
                        }
                        break;
                    }
                case PageStatus.FADEOUT:
                    {
                        transitionDone = true;
                        foreach (AnimatedEntity entity in Images)
                        {
                            if (!entity.Transition(14, Color.Transparent))
                            {
                                transitionDone = false;
                            }
                        }
                        foreach (FloatingText text in Texts)
                        {
                            if (!text.Transition(14, Color.Transparent))
                            {
                                transitionDone = false;
                            }
                        }

                        if (transitionDone)
                        {
                            pageStatus = PageStatus.RESET;
                        }
                        break;
                    }
                case PageStatus.RESET:
                    {
                        pageStatus = PageStatus.INITIALIZE;
                        break;
                    }
            }
            #endregion

            base.Update();
        }

        /// <summary>
        /// Showing is accepted from IDLE_HIDDEN or mid fade-out, and hiding from IDLE or mid
        /// fade-in, so a fade can be reversed partway. A request made while in INITIALIZE or RESET
        /// is dropped.
        /// </summary>
        public void SetPageVisiblity(bool visible)
        {
            if (visible)
            {
                if (pageStatus == PageStatus.IDLE_HIDDEN || pageStatus == PageStatus.FADEOUT)
                {
                    pageStatus = PageStatus.FADEIN;
                }
            }
            else
            {
                if(pageStatus == PageStatus.IDLE || pageStatus == PageStatus.FADEIN)
                {
                    pageStatus = PageStatus.FADEOUT;
                }
            }
        }
    }
}
