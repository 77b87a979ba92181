using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Doodle_Defense;


using Graphics.Animation;
using Graphics.InputManager;
using Graphics.ScreenManager.Resolution;
using Graphics.Display;
using Audio;



namespace Graphics.Display.Buttons
{
   /// <summary>
   /// An AnimatedEntity with one UNPRESSED/PRESSED sequence pair per row. sequenceCounter picks the
   /// row that ChangeState uses.
   /// </summary>
   public class Button : AnimatedEntity
   {
      public string ID { get; private set; }
      public bool isPressed;

      public int sequenceCounter;


      // button can either be pressed (depressed) or no pressed (customarily the top)
      public enum ButtonState
      {
         UNPRESSED   = 0,
         PRESSED     = 1
      }


      //--------------------------------------------------------------------------------//
      // Constructor:
      public Button() { }



      //--------------------------------------------------------------------------------//
      // Constructor 2:
      public Button( string _ID, string _imageLocation, Vector2 _position, int _imagesPerRow, int _rowsPerImage, float _depth )
            : base( _imageLocation, _imagesPerRow, _rowsPerImage, 1, _depth, false )
      {
         ID    = _ID;

         position          = _position;
         boundingBox.X     = (int)_position.X;
         boundingBox.Y     = (int)_position.Y;


         // build sequences based off of number of colors
         for( int i = 0; i < _rowsPerImage; i ++ )
         {
            // The name is the row index plus the enum name. E.g. row 1 gives "1UNPRESSED" with 2,
            // 2 and "1PRESSED" with 3, 3. ChangeState and SetSequenceCycle build the same names.
            AddSequence( i.ToString() + ButtonState.UNPRESSED.ToString(), i + i, i + i );
            AddSequence( i.ToString() + ButtonState.PRESSED.ToString(), i + i + 1, i + i + 1  );
         }

         // Needs _rowsPerImage of at least 1, or "0UNPRESSED" is never added.
         SetCurrentSequence( "0UNPRESSED" );
         Visible = true;
      }




      //--------------------------------------------------------------------------------//
      // Constructor 3:
      public Button( string _ID, string _imageLocation, Vector2 _position, int _imagesPerRow, int _rowsPerImage, float _depth, int frameDelay )
            : base( _imageLocation, _imagesPerRow, _rowsPerImage, frameDelay, _depth, false )
      {
         ID    = _ID;

         position          = _position;
         boundingBox.X     = (int)_position.X;
         boundingBox.Y     = (int)_position.Y;


         // build sequences based off of number of colors
         for( int i = 0; i < _rowsPerImage; i++ )
         {
            AddSequence( i.ToString() + ButtonState.UNPRESSED.ToString(), i + i, i + i );
            AddSequence( i.ToString() + ButtonState.PRESSED.ToString(), i + i + 1, i + i + 1 );
         }

         SetCurrentSequence( "0UNPRESSED" );
         Visible = true;
      }



      //--------------------------------------------------------------------------------//
      // Description : Change the state of the button. IsPressed == Down, Unpressed == Up
      public void ChangeState( bool _isPressed )
      {
         // Setting the current state again is ignored, so no sound replays and the sequence is not
         // restarted.
         if( isPressed == _isPressed ) { return; }

         isPressed = _isPressed;

         if( isPressed )
         {
            SoundManager.PlaySound( "Input_Click" );
            SetCurrentSequence( sequenceCounter.ToString() + ButtonState.PRESSED.ToString() );
         }
         else
         {
            SoundManager.PlaySound( "Input_Release" );
            SetCurrentSequence( sequenceCounter.ToString() + ButtonState.UNPRESSED.ToString() );
         }
      }



      //--------------------------------------------------------------------------------//
      // Description : Sets the sequence cycle to this state's next game mode
      public void AdvanceSequenceCycle()
      {
         // sequenceCount / 2 is the row count when each row added two sequences. E.g. 3 rows give
         // 6 and the counter runs 0, 1, 2, 0.
         this.sequenceCounter ++;

         // reset game modes sequences
         if( sequenceCounter >= this.sequenceCount / 2 )
         {
            sequenceCounter = 0;
         }
      }



      //--------------------------------------------------------------------------------//
      // Description : Manually sets the sequence cycle to the given sequence and state - used mainly for the game mode buttons
      public void SetSequenceCycle( int value, ButtonState state )
      {
         // The counter is set one below and then advanced so the wrap rule applies. Value 2 of 3
         // rows leaves it at 2, and value 0 goes through -1 to 0. isPressed is not changed here.
         sequenceCounter = value - 1;
         SetCurrentSequence( value.ToString() + state.ToString() );
         AdvanceSequenceCycle();
      }
   }
}
