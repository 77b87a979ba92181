/*
 * A flying enemy: isFlying is set, then stats for its level, difficulty and boss flag.
 */
using Microsoft.Xna.Framework;

namespace GameMaterial.Entities.Enemies
{
    class Flying : Entity
    {
        public Flying(Vector2 _position)
            : this(_position, 50, false)
        {
        }

        public Flying(Vector2 _position, int levelDiff, bool _boss)
            : base("Artwork\\Enemies\\FLYING", 1, 1, 1, 0.5f)
        {
            isFlying = true;
            // Level 50 gives 6 + 50 * 7 = 356 HP before difficulty, at 2 pixels per update.
            SetStats(levelDiff, 6, 7, 2, 2.0f, _boss);
            this.position = _position;
        }
    }
}
