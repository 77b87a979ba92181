using Microsoft.Xna.Framework;



namespace Graphics.Animation
{
   /// <summary>
   /// Being a struct, SetImage on a copied Frame never changes the original.
   /// </summary>
   public struct Frame
   {
      /// <summary>
      /// The frame's corresponding frame in a spritesheet
      /// </summary>
      public Rectangle image { get; private set; }

      public void SetImage( Rectangle _bounds )
      {
         image = _bounds;
      }
   }
}
