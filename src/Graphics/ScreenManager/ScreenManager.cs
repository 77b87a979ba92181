//  This is a static class that handles all of the information for all the screens in the game. It 
// has methods for initiation as well as for transitioning between screens

using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Graphics.ScreenManager.Resolution;


namespace Graphics.ScreenManager
{
   /// <summary>
   /// Holds every screen added by name, plus the screen that is updated and drawn (activeScreen)
   /// and an optional one drawn behind it (backgroundScreen).
   /// </summary>
   public static class ScreenManager
   {
      /// <summary>
      /// The capacity of 10 is only the starting size; the list grows past it.
      /// </summary>
      private static List<Screen> Screens = new List<Screen>( 10 );



      public static Screen backgroundScreen = null; //A screen that persists behind each other, such as score sheets and buttons
      private static Screen previousScreen = null;
      public static Screen activeScreen = null;
      private static bool initialized = false;



      //--------------------------------------------------------------------------------//
      // Description : Initializes the DPI settings for each all device + resolutions. This
      //               must be called before anything else or the screens will not know the resolution
      //               of the screen.
      public static void Initialize() { Resolutions.SetResolutionAndScaleMatrix(); initialized = true; }




      //--------------------------------------------------------------------------------//
      // Description : Add one of the many screens to the sceen manager. You may call this malltiple times to prevent
      //               having to copy over textures for loading - so for example you can add two screens that use the same
      //               textures in MainMenu and it will only load once.
      public static void AddScreen( Screen _screen )
      {
         // check for screen names - we don't want to have multiple screens with the same names
         foreach( Screen scrn in Screens )
         {
            // Names are compared with ordinal string equality. A duplicate name is ignored: the
            // new screen is not added and its Visible and Enabled are left as they were.
            if( scrn.name == _screen.name )
            {
               return;
            }
         }

         // otherwise add the screen
         _screen.Visible = false;
         // Every added screen starts hidden and disabled, and only the GoTo methods turn it on.
         _screen.Enabled = false;

         Screens.Add( _screen );
      }




      //--------------------------------------------------------------------------------//
      // Description : Goes to a screen by name. For this to work, the screen must be added to screen manager first.
      public static void GoToScreen( string _name )
      {
         // search for screen
         foreach( Screen scrn in Screens )
         {
            // Only AddScreen fills the list and it refuses duplicate names, so at most one screen
            // matches. An unknown name changes nothing.
            if( scrn.name == _name )
            {
               // found it so set it
               previousScreen = activeScreen;
               // Only Enabled is set on the new screen; Visible is never set to true here, so Draw
               // skips it until something else makes it visible.
               activeScreen = scrn;


               // deactivate the last known screen
               if( previousScreen != null )
               {
                  previousScreen.Enabled = false;
                  // backgroundScreen is not touched, so a screen kept behind by GoToAndMinimize
                  // goes on being drawn.
                  previousScreen.Visible = false;
               }


               // set the current screen to active
               activeScreen.Enabled = true;


               // must use if statement or will crash when going to Parental Control screen initially
               if( initialized )
               {
                  // reset screen resolution since it may have been changed
                  Resolutions.SetResolutionAndScaleMatrix();
               }
            }
         }
      } 



      //--------------------------------------------------------------------------------//
      // Description : Keeps the current screen as a background screen and goes to the requested screen,
      //               which is shown on top of it.
      public static void GoToAndMinimize( string _name )
      {
         // search for screen
         foreach( Screen scrn in Screens )
         {
            if( scrn.name == _name )
            {
               // found it so set it
               backgroundScreen = activeScreen;
               // The old active screen keeps its flags. Since Update only runs activeScreen, it is
               // still drawn behind but no longer updated. Any earlier backgroundScreen is
               // replaced.
               activeScreen = scrn;

               //load the minimized screen immediately
               scrn.Visible = true;
               // Unlike GoToScreen, both Visible and Enabled are set, so the screen shows on the
               // next Draw.
               scrn.Enabled = true;
            }
         }
      }



      //--------------------------------------------------------------------------------//
      // Force fade component is used for background transitioning for smaller screens only
      public static bool ForceFadeBackgroundScreen( byte _transitionRate, Color _toValue )
      {
         // Requires a background screen. It is null before GoToAndMinimize and after UnMinimize,
         // so a call then throws a NullReferenceException.
         return backgroundScreen.TransitionComponents( _transitionRate, _toValue, false );
      }
         



      //--------------------------------------------------------------------------------//
      // Description : This function unminimizes the screen content and allows it visibility. This will not reload all of the screen content, however, as
      //               it will still be loaded.
      public static void UnMinimize()
      {
         // enable and activate the main screen
         backgroundScreen.Visible = true;
         backgroundScreen.Enabled = true;


         // set the current screen to the main screen
         activeScreen = backgroundScreen;
         // The screen that was on top keeps its flags, but the manager no longer updates or draws
         // it, because it is neither active nor background.
         backgroundScreen = null;
      }




      //--------------------------------------------------------------------------------//
      // Description : Unloads the content of a screen but keeps it available for reloading
      public static void UnLoadScreen( string _name )
      {
         foreach( Screen scrn in Screens )
         {
            if( scrn.name == _name )
            {
               // Unloading a screen that is not loaded, or an unknown name, does nothing.
               if (!scrn.IsLoaded)
                  return;

               scrn.UnloadScreenContent();
               return;
            }
         }
      }



      //--------------------------------------------------------------------------------//
      // Description : Loads the content of a screen
      public static void LoadScreensContent( string _name )
      {
         foreach( Screen scrn in Screens )
         {
            if( scrn.name == _name )
            {
               // There is no IsLoaded check here, unlike UnLoadScreen, so LoadScreenContent is
               // called even on a screen that is already loaded.
               scrn.LoadScreenContent();
            }
         }
      }



      //--------------------------------------------------------------------------------//
      // Description : Removes a screen component from the screens list in the Screen Manager
      public static void RemoveScreen( string _name )
      {
         foreach( Screen scrn in Screens )
         {
            if( scrn.name == _name )
            {
               // The return right after Remove is required, since changing the list inside foreach
               // makes the next iteration throw. activeScreen and backgroundScreen are not
               // cleared, so a removed screen that is current is still updated and drawn.
               Screens.Remove( scrn );
               return;
            }
         }
      }



      //--------------------------------------------------------------------------------//
      // Description : calls the update functions on the current screen
      public static void Update( GameTime gameTime )
      {
         if( activeScreen != null && activeScreen.Enabled == true )
         {
            activeScreen.Update();
         }
      }



      //--------------------------------------------------------------------------------//
      // Description : calls the draw functions on both the background screen and the current screen
      public static void Draw( GameTime gameTime )
      {
         // The background is drawn first so the active screen lands on top of it.
         if( backgroundScreen != null && backgroundScreen.Visible == true )
         {
            backgroundScreen.Draw();
         }

         if( activeScreen != null && activeScreen.Visible == true )
         {
            activeScreen.Draw();
         }
      }
   }
}
