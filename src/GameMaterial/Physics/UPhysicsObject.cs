using System;
using Microsoft.Xna.Framework;

namespace Doodle_Defense.GameMaterial.Physics
{
    class UPhysicsObject : PhysicsObject //Unique Physics Object A.K.A. Track what this object is for
    {
        /// <summary>
        /// Set only in the constructor, so it never changes afterwards.
        /// </summary>
        int uniqueIdentifier; 
        /// <summary>
        /// Uniqueness rests on callers passing distinct values.
        /// </summary>
        public UPhysicsObject(int identifier, Vector2 _pos, Vector2 _velocity):base(_pos,_velocity) //Base PhysicsObject constructor
        {
            uniqueIdentifier = identifier;

        }

        public int GetIdentifier() //Return the identifier
        {
            return uniqueIdentifier;
        }

        public override void Update()
        {
            
            base.Update();
        }
    }
}
