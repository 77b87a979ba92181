/*
 * Puts a text label over a Button: each constructor runs the matching Button constructor, then
 * lays a middle-aligned FloatingText over the button's bounding box showing the button's ID.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Doodle_Defense;
using Microsoft.Xna.Framework.Graphics;


namespace Graphics.Display.Buttons
{
   class TextButton : Button
   {
      public FloatingText text;
      
      //--------------------------------------------------------------------------------//
      // Constructor:
      public TextButton( string _ID, string _loc, Vector2 _pos, int _iPR, int _rPI, float _depth, float _scale )
         : base( _ID, _loc, _pos,  _iPR, _rPI, _depth)
      {
         // boundingBox already holds the position set by the base constructor, so the label lines
         // up with the button; the depth sits just 0.001 off the button's.
         text = new FloatingText( FloatingText.Alignment.MIDDLE, this.boundingBox, Game1.font_Sketch, Color.Black, _depth - 0.001f, _scale );
         // Setting Text formats the alignment, shrinking the scale when the ID is wider than the
         // box.
         text.Text = _ID;
      }


      //--------------------------------------------------------------------------------//
      // Constructor2:
      public TextButton( string _ID, string _loc, Vector2 _pos, int _iPR, int _rPI, float _depth, float _scale, int frameDelay )
        : base( _ID, _loc, _pos, _iPR, _rPI, _depth, frameDelay )
      {
         text = new FloatingText( FloatingText.Alignment.MIDDLE, this.boundingBox, Game1.font_Sketch, Color.Black, _depth - 0.001f, _scale );
         text.Text = _ID;
      }

   }
}
