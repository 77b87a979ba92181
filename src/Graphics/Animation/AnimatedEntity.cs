using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


using Graphics.InputManager;
using Graphics.ScreenManager.Resolution;
using Graphics.Display;



namespace Graphics.Animation
{
   /// <summary>
   /// Loaded textures are cached in a static table keyed by path and shared across all instances.
   /// Entries are never removed.
   /// </summary>
   public class AnimatedEntity : Component
   {
      public enum AnimationState
      {
         STOP     = 0,
         PLAY     = 1,
         REWIND   = 2,
         PAUSE    = 3
      }
      private AnimationState animationState = AnimationState.PLAY;
      
      
      
      /// <summary>
      /// contains a name, which SEQUENCE has a starting frame and ending frame - see sequence for details
      /// </summary>
      private List<Sequence> sequences = new List<Sequence>();


      /// <summary>
      /// A list of the frames for the current file
      /// </summary>
      public Frame[] frames { get; private set; }


      /// <summary>
      /// Current Sequence of this object
      /// </summary>
      private Sequence curSequence;


      /// <summary>
      /// Information of the file loaded (if any)
      /// </summary>
      private int totalFrames;
      public int sequenceCount { get; private set; }
      public Texture2D texture { get; private set; }
      public Rectangle boundingBox;


      /// <summary>
      /// Render Information
      /// </summary>
      public Vector2 origin;
      public float depth      { get; set; }
      
      // Vector scaling for animation
      private bool usingVectorScale;
      private Vector2 _scale2D;
      public Vector2 scale2D
      {
         get { return _scale2D; }
         set
         {
            this.usingVectorScale = true;
            _scale2D = value;
         }
      }


      //Equal X and Y scaling for animation for prettness
      private float _scale;
      /// <summary>
      /// Goes through scale2D, which raises usingVectorScale, and then clears the flag. Keep that
      /// order.
      /// </summary>
      public float scale
      {
         get { return _scale; }
         set
         {
            _scale = value;
            scale2D        = new Vector2( value, value );
            usingVectorScale  = false;
         }
      }


      public float rotation   { get; set; }



      /// <summary>
      /// PlayBack System
      /// </summary>
      private int frameDelay;
      private int fDCounter; 
      public int currentFrame;





      private static Dictionary<string, Texture2D> LoadedTextures = new Dictionary<string, Texture2D>();


      //--------------------------------------------------------------------------------//
      // Constructors:
      public AnimatedEntity() { }
      /// <summary>
      /// LoadAnimation must run before origin is set, because origin reads boundingBox.
      /// </summary>
      public AnimatedEntity( string _imageLocation, int _imagesPerRow, int _rowsPerImage, int _frameDelay, float _depth, bool _setOriginToHalf )
      {
         origin      = Vector2.Zero;
         depth       = _depth;
         scale       = 1f;
         rotation    = 0f;

         frameDelay  = _frameDelay;

         // last thing to do
         LoadAnimation( _imageLocation, _imagesPerRow, _rowsPerImage );

         // for x and y setting purposes
         if( _setOriginToHalf )
         {
            origin = new Vector2( boundingBox.Width / 2, boundingBox.Height / 2 );
         }
         else
         {
            origin = Vector2.Zero;
         }
      }



      //--------------------------------------------------------------------------------//
      // Constructor:
      public AnimatedEntity( string _imageLocation, float _depth, bool _setOriginToHalf )
      {
         depth    = _depth;
         scale    = 1f;
         rotation = 0f;

         LoadAnimation( _imageLocation, 1, 1 );

         // for x and y setting purposes
         if( _setOriginToHalf )
         {
            origin = new Vector2( boundingBox.Width / 2, boundingBox.Height / 2 );
         }
         else
         {
            origin = Vector2.Zero;
         }
      }



      //--------------------------------------------------------------------------------//
      // Constructors: the origin stays at the top left
      public AnimatedEntity( string _imageLocation, int _imagesPerRow, int _rowsPerImage, int _frameDelay, float _depth )
         : this( _imageLocation, _imagesPerRow, _rowsPerImage, _frameDelay, _depth, false )
      {
      }
      public AnimatedEntity( string _imageLocation, float _depth )
         : this( _imageLocation, _depth, false )
      {
      }



      //--------------------------------------------------------------------------------//
      // Description : Updates the animated entity based off of it's animation state  and the time since since previous frame
      public override void Update()
      {
         // With frameDelay at 1 or less the frame changes every Update. Otherwise it changes every
         // frameDelay Updates. In STOP or PAUSE the counter keeps rising, and the frame holds.
         if( this.Enabled && totalFrames > 1 )
         {
            if( fDCounter >= frameDelay )
            {
               // update based off animation state
               if( animationState == AnimationState.PLAY )
               {
                  // sets the frames delay back to zero - so make sure to fdelay after setting current frame
                  fDCounter = 0;


                  // if back frame is reached, start from first frame - immediately at the then run counter to 0
                  if( currentFrame >= curSequence.end )
                  {
                     // PLAY wraps from the end back to the start of the sequence. REWIND wraps
                     // from the start to the end.
                     currentFrame = curSequence.beg;
                  }
                  else
                  {
                     currentFrame++; 
                  }
               }


               if( animationState == AnimationState.REWIND )
               {
                  // sets the frames delay back to zero - so make sure to fdelay after setting current frame
                  fDCounter = 0;



                  // if back frame is reached, start from first frame immediately at the then run counter to 0
                  if( currentFrame <= curSequence.beg )
                  {
                     currentFrame = curSequence.end;
                  }
                  else
                  {
                     currentFrame--; 
                  }
               }
            }


            // update the frames
            fDCounter ++;
         }
      }



      //--------------------------------------------------------------------------------//
      // Description : Loads the spritesheet for animation and calculates the frames happening at a given time
      private void LoadAnimation( string textureLocation, int _iPR, int _rPI )
      {
         Texture2D tempTexture2D = null;
         if ( !String.IsNullOrEmpty( textureLocation ) )
         {
            // if we have already loaded this particular texture, get it from the Dictionary object
            if ( LoadedTextures.ContainsKey( textureLocation ) )
            {
               // Same path, same Texture2D instance.
               tempTexture2D = LoadedTextures[ textureLocation ];
            }
            else
            {
               // else load this texture via the asset loader
               tempTexture2D = AssetLoader.LoadTextureStream( textureLocation );
               LoadedTextures.Add( textureLocation, tempTexture2D );
            }
         }
         texture = tempTexture2D;


         // create the needed variables
         Frame tmpFrame = new Frame();


         // set each frame
         totalFrames = _iPR * _rPI;
       
         frames      = new Frame[totalFrames];


         // find and set the bounds for the image.
         int width   = texture.Width / _iPR;
         // Integer division. For example, a 100-pixel sheet split into 3 gives 33-pixel frames,
         // and the leftover pixel is unused.
         int height  = texture.Height / _rPI;
         


         // save each frame in the current animation - go by rows first in order to seek frame locations, then by columns
         for( int i = 0; i < _rPI; i ++ )
         {
            for( int j = 0; j < _iPR; j ++ )
            {
               tmpFrame.SetImage( new Rectangle( j * width, i * height, width, height ) );
               // Row-major order. With 3 images per row, row 1 column 2 is frame 5 at (2w, h).
               frames[ _iPR * i + j ] = tmpFrame;
            }
         }


         // final step, set the bounds and the sequences of the animation
         this.boundingBox        = new Rectangle( (int)position.X, (int)position.Y, frames[ 0 ].image.Width, frames[ 0 ].image.Height );

         // add default sequenc
         AddSequence( "SPRITE_SHEET", 0, frames.Length - 1 );

         // set current sequence
         SetCurrentSequence( "SPRITE_SHEET" );
      }



      //--------------------------------------------------------------------------------//
      // Description : Adds a sequence to the current animation
      public void AddSequence( string _name, int _beg, int _end )
      {
         // boundary checks
         if( _beg >= 0 && _end < totalFrames )
         {
            // Only beg >= 0 and end < totalFrames are checked.
            sequences.Add( new Sequence( _name, _beg, _end ) );
            this.sequenceCount++;


            // if the default is in the list remove it and set the current sequence to the new sequence
            if( sequences[ 0 ].name == "SPRITE_SHEET" && sequences.Count > 1 )
            {
               // The first added sequence replaces the default and becomes current. On
               // ChangeSprite this is also how the old SPRITE_SHEET is dropped in favour of the
               // new one.
               sequences.RemoveAt( 0 );
               this.sequenceCount--;

               // set the current sequence to the first one - then we know for sure it is there
               curSequence = sequences[ 0 ];
            }
         }
         else
         {
            Console.WriteLine( "WARNING :: Boundary 'Beginning' or 'Ending' out of bounds. No Sequence added" );
         }
      }



      //--------------------------------------------------------------------------------//
      // Description : Sets the current sequence.
      public void SetCurrentSequence( string name )
      {
         // boundary check
         if( sequences.Count == 0 )
         {
            Console.WriteLine( "WARNING :: Sequence list is empty. Cannot set" );
            return;
         }


         // find the name and set the sequence
         foreach( Sequence seq in sequences )
         {
            if( seq.name == name )
            {
               this.curSequence  = seq;
               this.currentFrame = seq.beg;
               return;
            }
         }


         // just set to first in list if name not found
         this.curSequence = sequences[ 0 ];
         Console.WriteLine( "WARNING :: Sequence entered not found. Set to first Sequence on list" );
      }



      //--------------------------------------------------------------------------------//
      // Description : changes the sprite and animation type
      public void ChangeSprite( string _imageLocation, int _imagesPerRow, int _rowsPerImage, int _frameDelay, float _depth, bool _setOriginToHalf )
      {
         // Scale, rotation and the frame counter carry over to the new sprite.
         frameDelay  = _frameDelay;
         depth       = _depth;

         // last thing to do
         LoadAnimation( _imageLocation, _imagesPerRow, _rowsPerImage );

         // for x and y setting purposes
         if( _setOriginToHalf )
         {
            origin = new Vector2( boundingBox.Width / 2, boundingBox.Height / 2 );
         }
         else
         {
            origin = Vector2.Zero;
         }
      }
      public void ChangeSprite( string _imageLocation, int _imagesPerRow, int _rowsPerImage, int _frameDelay, float _depth )
      {
         ChangeSprite( _imageLocation, _imagesPerRow, _rowsPerImage, _frameDelay, _depth, false );
      }



      //--------------------------------------------------------------------------------//
      // Description : This does sets the play state of this animation to stop play rewind or pause
      public void SetPlayState( AnimationState _animationState )
      {
         // prevent redundant setting
         if( animationState != _animationState )
         {
            animationState = _animationState;
         }
      }


      //--------------------------------------------------------------------------------//
      // Get the current play state
      public AnimationState GetPlayState()
      {
         return animationState;
      }
   }
}
