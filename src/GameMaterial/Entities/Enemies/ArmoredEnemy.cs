/*
 * An armored enemy whose HP SetStats scales by level, difficulty and boss flag.
 */
using Microsoft.Xna.Framework;

namespace GameMaterial.Entities.Enemies
{
    class Armored : Entity
    {
        public Armored(Vector2 _position)
            : this(_position, 50, false)
        {
        }

        public Armored(Vector2 _position, int levelDiff, bool _boss)
            : base("Artwork\\Enemies\\ARMORED", 1, 1, 1, 0.5f)
        {
            // Level 50, the one-argument default, gives 16 + 50 * 18 = 916 HP before difficulty.
            SetStats(levelDiff, 16, 18, 2, 1.5f, _boss);
            this.position = _position;
        }
    }
}
