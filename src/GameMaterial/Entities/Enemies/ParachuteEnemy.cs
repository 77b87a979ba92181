/*
 * A parachute enemy: an Entity with its own image and the stats below.
 */
using Microsoft.Xna.Framework;

namespace GameMaterial.Entities.Enemies
{
    class Parachute : Entity
    {
        public Parachute(Vector2 _position)
            : this(_position, 50, false)
        {
        }

        public Parachute(Vector2 _position, int levelDiff, bool _boss)
            : base("Artwork\\Enemies\\PARACHUTE", 1, 1, 1, 0.5f)
        {
            // Level 50 gives 7 + 50 * 8 = 407 HP before difficulty, at 1.75 pixels per update.
            SetStats(levelDiff, 7, 8, 2, 1.75f, _boss);
            this.position = _position;
        }
    }
}
