/*
 * A ground-only tower that fires splash shells. The splash radius is fixed at 50, and the edge
 * damage is derived once, when the tower is built. Both are passed, with the tower's stats, to
 * every Cannon shell.
 */
using Microsoft.Xna.Framework;

using GameMaterial.Entities.Projectiles;
using GameMaterial.Entities.Projectiles.Effects;


namespace GameMaterial.Entities.Towers
{
    #region Cannon
    class CannonTower : Tower
    {
        private int splashRadius;
        private int outerDamage;

        public CannonTower(DTower _t)
            : base("Artwork\\Towers\\CANNON " + _t.element)
        {
            this.level = _t.level;

            this.stats = _t.stats;
            this.element = _t.element;
            this.type = _t.type;

            this.cooldown = 0;
            this.canAttackGround = true;

            splashRadius = 50;
            // Edge damage is splashRadius percent of full damage, using integer division: damage
            // 25 gives 1250 / 100 = 12.
            outerDamage = (splashRadius * stats.damage) / 100;
            GameController.QueueAdditionalContent.Add(this);
        }

        public override void Attack()
        {
            Projectiles.Cannon newCannon = new Projectiles.Cannon(this.element);
            newCannon.CreateProjectile(this.target, this.position, stats.damage, splashRadius, outerDamage, stats.uDuration, stats.uDamage);
            GameController.QueueAdditionalContent.Add(newCannon);

            Audio.SoundManager.PlaySound("Cannon_Shot");
        }
    }
    #endregion
}
