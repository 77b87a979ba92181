/*
 * Drives a tab button through a per-frame state machine. The tab waits out a countdown, plays an
 * animated sprite to slide in, and then shows its text over the static button sprite. Hiding
 * reverses this: after the same countdown the animation rewinds to frame 0 and the tab returns to
 * its hidden idle state. ShowTab and HideTab only request a change from the matching idle state,
 * and Update carries out the transition over later frames.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Graphics;
using Graphics.Animation; //AnimatedEntity, Entity
using GameMaterial.Entities; //UserEntity
using GameMaterial.Entities.Enemies; //AIEnemy
#endregion

namespace Doodle_Defense.GameMaterial.Index
{
    internal class Tab: Graphics.Display.Buttons.TextButton
    {
        #region Terminology Glossary
        /// <summary>
        /// Starts as INITIALIZE, the enum's default value, so the first Update sets up the hidden
        /// sprite.
        /// </summary>
        private TabState _CurrentState;
        private int _popupDelay;
        private int _currentPopUpCounter;

        public enum TabState
        {
            INITIALIZE,
            IDLE_HIDDEN,
            FADEIN_SLIDE,
            IDLE_VISIBLE,
            FADEOUT_SLIDE,
            RESET,
        }

        public TabState CurrentState
        {
            get
            {
                return _CurrentState;
            }
        }
        #endregion
        #region Static Variables
        static private string _Animation_File = "Artwork\\Buttons\\Index\\Index-Tab-Animated";
        static private string _Button_File = "Artwork\\Buttons\\Index\\Index-Tab-Button";
        #endregion

        public Tab(
            string id,
            Vector2 pos, 
            float depth,
            float scale, 
            int popupDelay
            )
            : base(
            id,
            _Button_File, pos, 1, 2, depth, 
            scale
            )
        {
            _popupDelay = popupDelay; //The delay before it is loaded
            // The countdown starts full. The INITIALIZE step and the end of the slide-in reset it
            // again, so each show and each hide waits the full delay.
            _currentPopUpCounter = _popupDelay;

            text.curColor = text.fullColor;
            text.Visible = false;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update()
        {
            switch (_CurrentState)
            {
                case TabState.INITIALIZE:
                    {
                        Visible = false;
                        Enabled = true;
                        ChangeSprite(_Animation_File, 1, 5, 3, depth);
                        SetPlayState(AnimatedEntity.AnimationState.STOP);

                        // ShowTab only acts from IDLE_HIDDEN, so a call made before this first
                        // Update has run is ignored.
                        _CurrentState = TabState.IDLE_HIDDEN;

                        _currentPopUpCounter = _popupDelay;

                        text.Visible = false;
                        text.Enabled = true;
                        break;
                    }
                case TabState.FADEIN_SLIDE:
                    {
                        // The post-decrement compares first and decrements afterwards. With a
                        // delay of 3, the checks see 3, 2, 1, 0 and then -1, so the animation
                        // starts on the fifth Update. The counter keeps falling after that, so the
                        // condition stays true.
                        if (_currentPopUpCounter-- < 0) //Pop Up Delay
                        {
                            SetPlayState(AnimatedEntity.AnimationState.PLAY);

                            // The slide-in is complete once the playing animation reaches its last
                            // frame index.
                            if (currentFrame == frames.Length - 1)
                            {
                                SetPlayState(AnimatedEntity.AnimationState.STOP);
                                ChangeSprite(_Button_File, 1, 2, 0, depth);

                                _CurrentState = TabState.IDLE_VISIBLE;
                                // Re-arming the counter here gives the later FADEOUT_SLIDE its own
                                // full delay before rewinding.
                                _currentPopUpCounter = _popupDelay;

                                text.Visible = true;
                            }
                        }
                        break;
                    }
                case TabState.FADEOUT_SLIDE:
                    {
                        if (_currentPopUpCounter-- < 0) //Pop Up Delay
                        {
                            text.Visible = false;

                            SetPlayState(AnimatedEntity.AnimationState.REWIND);

                            // Rewinding counts down from the last frame that HideTab set, so
                            // reaching 0 means the slide-out has finished.
                            if(currentFrame == 0 )
                            {
                                SetPlayState(AnimatedEntity.AnimationState.STOP);

                                _CurrentState = TabState.RESET;
                            }
                        }
                        break;
                    }
                case TabState.RESET:
                    {
                        // RESET takes one frame, and INITIALIZE takes one more to reach
                        // IDLE_HIDDEN. ShowTab has no effect during those two Updates.
                        _CurrentState = TabState.INITIALIZE;
                        break;
                    }

            }

            base.Update();
        }//method Update

        public override void Draw()
        {
            base.Draw();
        }//method Draw

        public void ShowTab()
        {
            if( _CurrentState == TabState.IDLE_HIDDEN )
            {
                Visible = true;
                _CurrentState = TabState.FADEIN_SLIDE;
            }
        }//method Show

        public void HideTab()
        {
            if( _CurrentState == TabState.IDLE_VISIBLE)
            {
                _CurrentState = TabState.FADEOUT_SLIDE;
                ChangeSprite( _Animation_File, 1, 5, 3, depth );
                // The animated sprite is switched back in at its final frame, so that REWIND plays
                // the slide backwards from fully shown.
                currentFrame = frames.Length - 1;
            }
        }//method Hide
    }//class Tab
}//namespace Doodle_Defense.GameMaterial.Index
