/*
 * Base screen that owns a list of animated entities and a list of floating texts, updates the
 * enabled entities each frame, and fades all of its pieces together. LoadScreenContent creates the
 * SpriteBatch and sets IsLoaded, and UnloadScreenContent only clears that flag. Shutdown hides and
 * disables the screen, then passes its name to ScreenManager.RemoveScreen.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Doodle_Defense;
using Graphics.Display;
using Graphics.Animation;

namespace Graphics.ScreenManager
{
    public class Screen : Component
    {
        public string name;
        public AnimatedEntity background;

        public SpriteBatch spritebatch;

        protected List<AnimatedEntity> ScreenComponents;
        protected List<FloatingText> ScreenStrings;

        public bool IsLoaded;

        private bool _isFadeComplete;

        /// <summary>
        /// A new screen is neither visible nor enabled until other code turns those flags on.
        /// </summary>
        public Screen(string _name)
        {
            ScreenComponents = new List<AnimatedEntity>();
            ScreenStrings = new List<FloatingText>();
            name = _name;
            Visible = false;
            Enabled = false;
        }

        public override void Initialize()
        {
            IsLoaded = false;
        }

        public virtual void LoadScreenContent()
        {
            spritebatch = new SpriteBatch(Game1._instance.GraphicsDevice);
            IsLoaded = true;
        }

        public virtual void UnloadScreenContent()
        {
            
            IsLoaded = false;
        }

        public override void Update()
        {
            // Only entities are updated here; entries in ScreenStrings are faded by
            // TransitionComponents but never updated.
            foreach (AnimatedEntity comp in ScreenComponents)
            {
                if (comp.Enabled)
                    comp.Update();
            }
        }

        public override void Draw()
        {
        }

        /// <summary>
        /// One call advances every entity and string by one Transition step. It returns true only
        /// when no piece still differs from its target, so with both lists empty it returns true at
        /// once. When _toFull is true, each piece fades toward its own fullColor and _toValue is
        /// ignored.
        /// </summary>
        public bool TransitionComponents(byte _transitionRate, Color _toValue, bool _toFull)
        {
             _isFadeComplete = true;

            foreach (Component comp in ScreenComponents)
            {
                if (_toFull)
                {
                    if (comp.Transition(_transitionRate, comp.fullColor) == false)
                        _isFadeComplete = false;
                }
                else
                {
                    if (comp.Transition(_transitionRate, _toValue) == false)
                        _isFadeComplete = false;
                }
            }

             foreach (Component comp in ScreenStrings)
             {
                 if (_toFull)
                 {
                     if (comp.Transition(_transitionRate, comp.fullColor) == false)
                         _isFadeComplete = false;
                 }
                 else
                 {
                     if (comp.Transition(_transitionRate, _toValue) == false)
                         _isFadeComplete = false;
                 }
             }   

           

            return _isFadeComplete;
        }

        public virtual void Shutdown()
        {
            Enabled = false;
            Visible = false;
            ScreenManager.RemoveScreen(name);
        }
    }
}
