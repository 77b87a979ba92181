/*
 * A fast, fragile enemy: 4 pixels per update, with low HP.
 */
using Microsoft.Xna.Framework;

namespace GameMaterial.Entities.Enemies
{
    class Speed : Entity
    {
        public Speed(Vector2 _position)
            : this(_position, 50, false)
        {
        }

        public Speed(Vector2 _position, int levelDiff, bool _boss)
            : base("Artwork\\Enemies\\SPEED", 1, 1, 1, 0.5f)
        {
            // Level 50 gives 5 + 50 * 5 = 255 HP before difficulty, and a boss slows to 3.2.
            SetStats(levelDiff, 5, 5, 1, 4.0f, _boss);
            this.position = _position;
        }
    }
}
