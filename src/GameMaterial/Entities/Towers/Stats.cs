/*
 * A value type holding a tower's combat and cost numbers. Because it is a struct, every assignment
 * copies it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GameMaterial.Entities.Towers
{
    public struct Stats
    {
        public int damage;
        public int cost;
        public int range;
        public int fireRate;
        public int uDuration;
        public float uDamage;
        /// <summary>
        /// The constructor takes damage, cost, range, fire rate, status damage and then status
        /// duration, an order that differs from the field order.
        /// </summary>
        public Stats(int dmg, int cst, int rng, int fr, float uDmg, int uDur)
        {
            this.damage = dmg;
            this.cost = cst;
            this.range = rng;
            this.fireRate = fr;
            this.uDamage = uDmg;
            this.uDuration = uDur;
        }
    }
}
