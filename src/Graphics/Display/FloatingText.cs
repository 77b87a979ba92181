using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Doodle_Defense;


using Graphics.InputManager;
using Graphics.ScreenManager.Resolution;


namespace Graphics.Display
{
   public class FloatingText : Component
   {
      public SpriteFont font { get; private set; }
      public float depth;
      private string text;

      public Vector2 offset;

      public Rectangle boundingBox;
      public float scale;
      public bool scaleToFit;
      private float givenScale;     // the scale asked for, before any decrease to fit
      private float formattedScale; // the scale the last format left



      // Enum used for setting alignment
      public enum Alignment
      {
         LEFT     = 0,
         MIDDLE   = 1,
         RIGHT    = 2,
      }
      private Alignment alignment;

      private Vector2 length;



      public string Text
      {
         get
         {
            return text;
         }

         set
         {
            // Every assignment reformats, even with the same string. Until the first assignment,
            // offset and length stay zero.
            text = value;
            FormatAlignment();
         }
      }



      //--------------------------------------------------------------------------------//
      // Constructor:
      public FloatingText( FloatingText.Alignment _alignment, Rectangle _boundingBox, SpriteFont _font, Color _color, float _depth, float _scale )
      {
         this.Visible = true;

         this.text = "";
         this.scale = _scale;

         alignment = _alignment;

         // Starts at the box corner. FormatAlignment resets it there on every format.
         position.X = _boundingBox.X;
         position.Y = _boundingBox.Y;

         boundingBox = _boundingBox;

         font = _font;

         fullColor = _color;
         curColor = Color.Transparent;

         depth = _depth;

         offset = Vector2.Zero;

         scaleToFit = true;
      }
      public FloatingText( FloatingText.Alignment _alignment, Rectangle _boundingBox, SpriteFont _font, Color _color, float _depth )
         : this( _alignment, _boundingBox, _font, _color, _depth, 1f )
      {
      }



      //--------------------------------------------------------------------------------//
      // Description : Format alignment is called everytime this.Text is set
      private void FormatAlignment()
      {
         position.X = boundingBox.X;
         position.Y = boundingBox.Y;

         // a scale decreased to fit a longer text goes back to the one asked for, unless it was set since
         if( this.scale != formattedScale )
         {
            // E.g. a format that shrank 1 to 0.72 leaves formattedScale at 0.72. If scale is still
            // 0.72 next time, 1 is restored before measuring.
            givenScale = this.scale;
         }
         this.scale = givenScale;

         length = font.MeasureString( text ) * this.scale;

         // if text cannot fit in the bounding box, decrease the scale
         if( this.scaleToFit == true && length.X > boundingBox.Width )
         {
            // The fitted scale ignores the requested one. A box 200 wide and a text measuring 250
            // give 180 / 250 = 0.72 whatever scale was asked for.
            float _textLengthX = 1f;

            Vector2 _textMeasurements = new Vector2( 1.0f, 1.0f );
            if( font != null && !String.IsNullOrEmpty( text ) )
            {
               try
               {
                  _textMeasurements = font.MeasureString( text );
               }
               catch( Exception )
               {
                  _textMeasurements = Vector2.One;
               }

               _textLengthX = _textMeasurements.X;
            }

            // sanity check
            if( _textLengthX <= 0f )
            {
               _textLengthX = 1f;
            }

            // rescale to fit with a 90% margin
            this.scale = ( boundingBox.Width * 0.9f ) / _textLengthX;

            // reformat the length
            length = _textMeasurements * this.scale;
         }
         formattedScale = this.scale;


         // 0 - left aligned, 1 - middle aligned, 2 - right aligned
         if( alignment == Alignment.LEFT )
         {
            offset.X = 2;
            offset.Y = 4;
         }

         // Vertial offset isn't needed since all our fonts are the same height.
         else if( alignment == Alignment.MIDDLE )
         {
            // Centers in the box. Width 200 and text 180 give an offset of 10.
            offset.X = boundingBox.Width / 2 - length.X / 2;
            offset.Y = 2;
         }

         else
         {
            // Keeps the text end 2 from the box's right edge.
            offset.X = boundingBox.Width - 2 - length.X;
            offset.Y = 2;
         }
      }
   }
}
