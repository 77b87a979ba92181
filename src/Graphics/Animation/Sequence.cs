using System;


namespace Graphics.Animation
{
   // this class stores a starting and ending frame, which is the sequence of frames
   internal class Sequence
   {
      public String name;
      public int beg;
      public int end;


      /// <summary>
      /// Leaves name null and both frame indices at zero.
      /// </summary>
      public Sequence() { }

      public Sequence( string _name, int _beg, int _end )
      {
         name  = _name;
         beg   = _beg;
         end   = _end;
      }
   }
}
