/*
 * Base class for screen elements, holding a position, Enabled and Visible flags, a full colour and
 * a current colour that fades toward a goal. Initialize, Update and Draw are empty hooks that
 * subclasses override. Transition moves curColor one step per call and reports arrival, so a
 * caller repeats it each frame until it returns true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Graphics
{
    public class Component
    {
        public Color fullColor;
        public Color curColor;

        public Vector2 position;
        
        public bool Enabled;
        public bool Visible;

        /// <summary>
        /// Color.Transparent with alpha raised to 255 is opaque black, so a fade toward fullColor,
        /// opaque white, brightens the element from black.
        /// </summary>
        public Component()
        {
            fullColor = new Color(255,255,255,255);
            curColor = Color.Transparent;
            curColor.A = 255;
            position = new Vector2(0, 0);
        }

        public virtual void Initialize()
        {
            
        }

        public virtual void Update()
        {

        }

        public virtual void Draw()
        {

        }

        /// <summary>
        /// Transition the comp to the _toValue color, by the byte amount
        /// </summary>
        /// <returns>Is my fade done?</returns>
        public bool Transition(byte _transitionValue, Color _toValue)
        {
            // Red
            if (curColor.R != _toValue.R)
            {
                // Each channel moves toward its own target independently, so channels with small
                // gaps arrive first while the rest keep moving on later calls.
                if (curColor.R < _toValue.R)
                {
                    curColor.R += _transitionValue;
                    // Byte addition wraps, so a result below the step means it passed 255. With R
                    // 250, target 255 and step 10, 250 + 10 wraps to 4; 4 is below 10, so R snaps
                    // to 255. Overshooting the target also snaps to it.
                    if (curColor.R > _toValue.R || curColor.R < _transitionValue)
                        curColor.R = _toValue.R;
                }
                else if (curColor.R > _toValue.R)
                {
                    curColor.R -= _transitionValue;
                    // Subtraction wraps the other way: R 5, target 0 and step 10 give 251, which
                    // is above 245, so R snaps to 0.
                    if (curColor.R < _toValue.R || curColor.R > 255 - _transitionValue)
                        curColor.R = _toValue.R;
                }
            }

            // Green
            if (curColor.G != _toValue.G)
            {
                if (curColor.G < _toValue.G)
                {
                    curColor.G += _transitionValue;
                    if (curColor.G > _toValue.G || curColor.G < _transitionValue)
                        curColor.G = _toValue.G;
                }
                else if (curColor.G > _toValue.G)
                {
                    curColor.G -= _transitionValue;
                    if (curColor.G < _toValue.G || curColor.G > 255 - _transitionValue)
                        curColor.G = _toValue.G;
                }
            }

            // Blue
            if (curColor.B != _toValue.B)
            {
                if (curColor.B < _toValue.B)
                {
                    curColor.B += _transitionValue;
                    if (curColor.B > _toValue.B || curColor.B < _transitionValue)
                        curColor.B = _toValue.B;
                }
                else if (curColor.B > _toValue.B)
                {
                    curColor.B -= _transitionValue;
                    if (curColor.B < _toValue.B || curColor.B > 255 - _transitionValue)
                        curColor.B = _toValue.B;
                }
            }

            // Alpha
            if (curColor.A != _toValue.A)
            {
                if (curColor.A < _toValue.A)
                {
                    curColor.A += _transitionValue;
                    if (curColor.A > _toValue.A || curColor.A < _transitionValue)
                        curColor.A = _toValue.A;
                }
                else if (curColor.A > _toValue.A)
                {
                    curColor.A -= _transitionValue;
                    if (curColor.A < _toValue.A || curColor.A > 255 - _transitionValue)
                        curColor.A = _toValue.A;
                }
            }

            // The result is true only when all four channels equal the target; a step of 0 leaves
            // unequal channels unchanged, so it stays false.
            if (curColor != _toValue)
                return false;
            else
                return true;
        }
        public void Dispose(bool unmanagedResources)
        {
            
        }
    }
}
