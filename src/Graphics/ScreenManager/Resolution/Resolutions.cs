using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Doodle_Defense;



namespace Graphics.ScreenManager.Resolution
{
   public static class Resolutions
   {
      /// <summary>
      /// The 800x480 space everything is laid out in. globalTransformation maps it onto the device.
      /// </summary>
      public static Vector2 preferredResolution = new Vector2( 800f, 480f );                      // Our preferred device resolution
      public static Vector2 screenResolution;                                                     // The actual resolution of the device
      public static Matrix globalTransformation;
      public static Vector2 transformationScale;
      public static RasterizerState rasterizerState;



      // List of possible resolution values for options and rescaling reference
      public static List<Vector2> ResolutionList = new List<Vector2>
      {
         new Vector2( 800, 480 )
      };



      //--------------------------------------------------------------------------------//
      // Determines the largest resolution settable on the device
      public static Vector2 DetermineLargestResolution()
      {     
         // Go through all resolutions in list, and determine highest resolution for the device
         foreach( Vector2 res in ResolutionList )
         {
            // Returns the first entry the display fits, so the list must be ordered largest first.
            // With no fit, the last and smallest entry is used. An empty list makes ElementAt
            // throw.
            if( Game1._instance.GraphicsDevice.DisplayMode.Width >= res.X && Game1._instance.GraphicsDevice.DisplayMode.Height >= res.Y )
            {
               //Use this resolution
               return new Vector2( res.X, res.Y );
            }
         }

         // if none found default to lowest res
         return ResolutionList.ElementAt( ResolutionList.Count - 1 );
      }



      //--------------------------------------------------------------------------------//
      // Description : Converts the Vector2 into FLOAT x FLOAT - i.e., 800.0f x 480.0f
      public static string FormatResolution( Vector2 res )
      {
         // convert this vector to a string
         return res.X.ToString()+ " x " + res.Y.ToString();
      }



      //--------------------------------------------------------------------------------//
      // Description : Converts the string into a vector2 resolution
      public static Vector2 FormatString( string res )
      {
         // find the position of the first space
         int _spacePos = res.IndexOf( " " );

         // get the substring, i.e., if res = "800 x 480", substring is now "800";
         res = res.Substring( 0, _spacePos );

         // find the resolution in the Vector2 list
         foreach( Vector2 ResolutionVector in ResolutionList )
         {
            // Matches on X only, formatted as FormatResolution does. "800 x 480" is cut to "800",
            // which equals 800f.ToString() in the same culture. res must contain a space, or
            // Substring gets IndexOf's -1 and throws.
            if( ResolutionVector.X.ToString() == res )
            {
               return ResolutionVector;
            }
         }

         // didn't find it, return the largest resolution for the device
         return DetermineLargestResolution();
      }



      //--------------------------------------------------------------------------------//
      // Description : Calculates the scale factors between our preferred resolution and the device resolution and sets
      // full screen rendering. The space rendered is drawn with black bars spilling over the edges.
      public static void SetResolutionAndScaleMatrix()
      {
         // Check the viewport size (taking DPI into account), otherwise stop
         if( Game1._instance.graphics != null && Game1._instance.graphics.GraphicsDevice != null )
         {
            // A zero-width viewport would give a zero scale and an empty scissor rectangle, so
            // nothing is set then.
            if( Game1._instance.graphics.GraphicsDevice.Viewport.Width > 0 )
            {
               // We choose to resize the buffer by the actual width and height, as well as the scale factor to be full screen
               Game1._instance.graphics.IsFullScreen = true;



               // Get scissor rasterizer
               rasterizerState = new RasterizerState()
               {
                  ScissorTestEnable = true
               };



               // Calculate the scale factor between our preferred resolution and the device final resolution
               transformationScale.X = Game1._instance.graphics.GraphicsDevice.Viewport.Width / preferredResolution.X;
               // For 1280x720, X = 1.6 and Y = 1.5. The smaller 1.5 is used for both, so 800x480
               // becomes 1200x720 with bars of 40 left and right and 0 top and bottom.
               transformationScale.Y = Game1._instance.graphics.GraphicsDevice.Viewport.Height / preferredResolution.Y;


               // Get the smallest value between the scale factors)
               // i.e., if X = 0.9 and Y = 1, this preserves our scaling
               if( transformationScale.Y > transformationScale.X)
                  transformationScale.Y = transformationScale.X;


               // i.e., if Y = 0.9 and X = 1, this preserves our scaling
               if( transformationScale.X > transformationScale.Y )
                  transformationScale.X = transformationScale.Y;


               // Log the values of our device resolution
               screenResolution = new Vector2( Game1._instance.graphics.GraphicsDevice.Viewport.Width, Game1._instance.graphics.GraphicsDevice.Viewport.Height );


               // create black bars on the horizontal and vertical axis
               Vector2 blackBars = new Vector2( ( ( screenResolution.X - preferredResolution.X * transformationScale.X ) / 2 ),
                                                ( ( screenResolution.Y - preferredResolution.Y * transformationScale.Y ) / 2 ) );


               // The smaller factor already keeps both bars at zero or above, so these checks only
               // clamp float rounding.
               if( blackBars.X < 0 )
                  blackBars.X = 0;


               if( blackBars.Y < 0 )
                  blackBars.Y = 0;


               // Create the scale matrix for resolutions and transformations
               globalTransformation = Matrix.CreateScale( transformationScale.X, transformationScale.Y, 1f );
               // Scale is applied before translation, so the bar offsets stay in device pixels and
               // are not scaled.
               globalTransformation *= Matrix.CreateTranslation( new Vector3( blackBars, 0f ) );

               try
               {
                  // calculate and set scissor rectangle
                  Rectangle rec = new Rectangle( (int)blackBars.X, (int)blackBars.Y,
                     (int)( preferredResolution.X * transformationScale.X ),
                     (int)( preferredResolution.Y * transformationScale.Y ) );


                  // basic checks
                  if( rec.X < 0 )
                     rec.X = 0;

                  if( rec.Y < 0 )
                     rec.Y = 0;

                  if( rec.Width > Game1._instance.graphics.GraphicsDevice.Viewport.Width )
                     rec.Width = Game1._instance.graphics.GraphicsDevice.Viewport.Width;

                  if( rec.Height > Game1._instance.graphics.GraphicsDevice.Viewport.Height )
                     rec.Height = Game1._instance.graphics.GraphicsDevice.Viewport.Height;

                  // Drawing is clipped to this rectangle only where rasterizerState, with
                  // ScissorTestEnable, is in use. ApplyChanges below commits IsFullScreen.
                  Game1._instance.graphics.GraphicsDevice.ScissorRectangle = rec;
               }
               catch( Exception )
               {
               }

               // finialize new resolution
               Game1._instance.graphics.ApplyChanges();
            }
         }
      }
   }
}
