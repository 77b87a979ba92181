/*
 * Moves a Component in a straight line: the velocity, set together with the position through
 * SetAllParameters, is added to the inherited position once per Update, before the base update.
 */
using Graphics;
using Microsoft.Xna.Framework;

namespace Doodle_Defense.GameMaterial.Physics
{
    class PhysicsObject : Component
    {
        private Vector2 velocity; 

        public PhysicsObject(Vector2 _pos, Vector2 _velocity)
        {
            SetAllParameters(_pos, _velocity);
        }

        /// <summary>
        /// Keeps the direction and sets the length to speed, e.g. (3,4) at speed 10 becomes (6,8);
        /// a zero velocity is skipped to avoid dividing by zero.
        /// </summary>
        public void SetSpeed(float speed)
        {
            if (velocity != Vector2.Zero)
                velocity *= speed / velocity.Length();// Normalize and times speed
        }

        public override void Update()
        {
            position += velocity;
            base.Update();
        }

        #region Getters
        public Vector2 GetPosition()
        {
            return position;
        }

        public Vector2 GetVelocity()
        {
            return velocity;
        }

        #endregion

        #region Setters
        public void SetAllParameters(Vector2 _pos, Vector2 _vel)
        {
            position = _pos;
            velocity = _vel;
        }
        #endregion

    }
}
