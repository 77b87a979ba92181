using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Graphics.ScreenManager.Resolution;



namespace Graphics.InputManager
{
   /// <summary>
   /// Static shared state: call Update once per frame before reading any flag, since IsMoving and
   /// IsReleased compare against the previous Update.
   /// </summary>
   public static class InputManager
   {
      public static TouchCollection lastTouchCollection;
      public static TouchCollection touchCollection;
      public static Point touchLocation;
      public static TouchLocationState lastTouchState;
      public static TouchLocationState currTouchState;

      public static bool IsReleased;
      public static bool IsPressed;
      public static bool IsMoving;

      public static bool InputResolved;



      //--------------------------------------------------------------------------------//
      // Description : Updates the Input system to convert the touch position into the correct resolution location (if we need to)
      public static void Update()
      {
         // Cleared every Update, so a resolved mark lasts only for the frame it was set in.
         InputResolved = false;

         // Must be copied before GetState replaces it, or IsMoving would compare a frame with
         // itself.
         lastTouchCollection = touchCollection;
         touchCollection = TouchPanel.GetState();

         // iterate through the touch locations which we expect only to have one at a time, but the element returns a collection
         foreach (TouchLocation tl in touchCollection)
         {
            // initiate touch states
            lastTouchState = currTouchState;
            // With several touches, the last one in the collection decides state and location.
            currTouchState = tl.State;


            // check for touch location and convert it into our preferred resolution format
            touchLocation.X = (int)tl.Position.X;
            touchLocation.Y = (int)tl.Position.Y;
         }


         // when nothing is pressed reset input everything
         if (touchCollection.Count == 0)
         {
            // reset input states
            lastTouchState = TouchLocationState.Invalid;
            currTouchState = TouchLocationState.Invalid;


            // reset the touch location
            touchLocation.X = 0;
            touchLocation.Y = 0;
         }



         // convert any touch location (position) into the correct resolution (i.e., they may be pressed when making 480 width on a game set to scale for 800 width)
         Vector3 _touchVector = new Vector3(touchLocation.X, touchLocation.Y, 1) - Resolutions.globalTransformation.Translation;
         _touchVector = _touchVector / new Vector3(Resolutions.globalTransformation.M11, Resolutions.globalTransformation.M22, Resolutions.globalTransformation.M33);

         // just convert it back into X and Y
         touchLocation = new Point((int)_touchVector.X, (int)_touchVector.Y);



         // check to see if user has moved their finger from last frame - based on 4 pixel resistance in protected zone
         IsMoving = false;
         if (lastTouchCollection.Count > 0 && touchCollection.Count > 0)
         {
            // Uses raw screen positions of the first touch, so the 4 threshold is in screen
            // pixels, not converted ones.
            if (Vector2.Subtract(lastTouchCollection[0].Position, touchCollection[0].Position).Length() > 4f)
            {
               IsMoving = true;
            }
         }



         // determine states
         // if currently pressed
         if (currTouchState == TouchLocationState.Pressed || currTouchState == TouchLocationState.Moved)
         {
            IsPressed = true;
            IsReleased = false;
         }
         // if currently released
         else if( currTouchState == TouchLocationState.Released )
         {
            // if previously pressed
            if (lastTouchState == TouchLocationState.Moved || lastTouchState == TouchLocationState.Pressed)
            {
               IsPressed = false;
               IsReleased = true;
            }
            else
            {
               IsPressed = false;
               IsReleased = false;
            }
         }
         else
         {
            IsPressed = false;
            IsReleased = false;
         }
      }



      //--------------------------------------------------------------------------------//
      // Description : Returns true if there is any input happening, false if not. E.g., pressed, released or moved.
      public static bool IsThereInput()
      {
         // Any touch counts, including one reported as released.
         if( touchCollection.Count == 0 )
         {
            return false;
         }

         return true;
      }



      //--------------------------------------------------------------------------------//
      // Description : Resets the input manager to no current events
      public static void ResetInputInfo()
      {
         // reset input states
         lastTouchState = TouchLocationState.Invalid;
         currTouchState = TouchLocationState.Invalid;


         // reset the touch location
         touchLocation.X = 0;
         touchLocation.Y = 0;


         // reset button states
         IsPressed = false;
         IsReleased = false;
         InputResolved = false;
         // Touch collections are kept, so the next Update still measures movement from the last
         // read touch.
         IsMoving = false;
      }



   }
}
