/*
 * Draws a bar whose inner fill grows with a percentage and shades from red at 0 to green at 100,
 * with a centred label over it. RecalculateFill sizes and colours the fill, and its shorter
 * overloads use the percentage as the label.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Graphics;
using Graphics.Animation;
using Graphics.InputManager;
using Graphics.Display;

namespace Doodle_Defense.GameMaterial.Index
{
    class Page_Bar : AnimatedEntity
    {
        private int _PercentFill;
        private AnimatedEntity fill;
        private FloatingText text;

        public AnimatedEntity Fill { get { return fill; } }
        public FloatingText Text { get { return text; } }
        /// <summary>
        /// The fill sits 3 pixels in from the border's top-left, and the label spans the border's
        /// bounds.
        /// </summary>
        public Page_Bar(float depth, int percentFill, Vector2 pos) : base("Artwork\\Buttons\\Index\\Bar_Border", depth, false)
        {
            position = pos;
            _PercentFill = percentFill;

            fill = new AnimatedEntity("Artwork\\Buttons\\Index\\Pixel", depth + .01f, false);
            fill.position = new Vector2(pos.X + 3, pos.Y + 3);

            text = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle((int)position.X, (int)position.Y,
                                                                          boundingBox.Width, boundingBox.Height),
                                                                          Game1.font_Sketch, Color.Black, depth - .1f, scale);
        }
        public override void Initialize()
        {
            base.Initialize();

        }

        public void RecalculateFill()
        {
            RecalculateFill(_PercentFill, _PercentFill.ToString());
        }
        public void RecalculateFill(int fillPercent)
        {
            RecalculateFill(fillPercent, fillPercent.ToString());
        }
        /// <summary>
        /// The percentage is stored as given, but its fraction is clamped to 0 to 1, so 150 fills
        /// fully and -10 shows empty. The fill is 6 pixels narrower and shorter than the border, 3
        /// per side. A value of 25 gives frac 0.25 and colour (191, 63, 0).
        /// </summary>
        public void RecalculateFill(int fillPercent, string textToShow)
        {
            _PercentFill = fillPercent;

            float frac= (float)fillPercent / 100f;
            
            if(frac < 0)
            {
                frac = 0;
            }
            if(frac > 1)
            {
                frac = 1;
            }

            fill.scale2D = new Vector2((boundingBox.Width - 6) * frac, boundingBox.Height - 6);
            fill.fullColor = new Color((int)(255 - 255 * frac), (int)(255 * frac), 0);

            // A transparent fill stays transparent so that a fade-in starting from transparent is
            // not skipped; the new colour waits in fullColor.
            if (fill.curColor != Color.Transparent)
            {
                fill.curColor = fill.fullColor;
            }

            text.Text = textToShow;
        }
    }
}
