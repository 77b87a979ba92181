/*
 * A ground-only tower that attacks in a circle around itself. Each Attack shows a sonic cloud
 * sized to the tower's range. It then deals full damage, with no falloff, to every ground enemy
 * whose centre is within range plus half its width.
 */
using Microsoft.Xna.Framework;

using GameMaterial.Entities.Enemies;
using GameMaterial.Entities.Projectiles.Effects;

namespace GameMaterial.Entities.Towers
{
    class SonicTower : Tower
    {
        private Rectangle dmgBox;

        public SonicTower(DTower _t)
            : base("Artwork\\Towers\\SONIC " + _t.element)
        {
            this.level = _t.level;

            this.stats = _t.stats;
            this.element = _t.element;
            this.type = _t.type;

            // dmgBox is a square with side range * 2 + 50, re-centred on the tower at each Attack.
            // A range of 100 gives a 250 square.
            dmgBox.Width = (this.stats.range * 2) + 50;
            dmgBox.Height = dmgBox.Width;

            this.canAttackGround = true;
            GameController.QueueAdditionalContent.Add(this);
        }

        public override void Attack()
        {
            ExplosionCloud newCloud = new ExplosionCloud(this.element);
            newCloud.CreateConfigureCloud(stats.range, this.position);
            GameController.QueueAdditionalContent.Add(newCloud);

            Audio.SoundManager.PlaySound("Sonic_Shot");

            this.dmgBox.X = (int)this.position.X - dmgBox.Width / 2;
            this.dmgBox.Y = (int)this.position.Y - dmgBox.Width / 2;

            foreach (Entity e in GameController.waveManager.listOfActiveEnemies)
            {
                if (e.isFlying == false)
                {
                    // distanceFromTarget, a Tower field, is reused as a scratch value for each
                    // enemy.
                    distanceFromTarget = Vector2.Distance(e.position, this.position);
                    if (distanceFromTarget <= (stats.range + e.boundingBox.Width / 2))
                    {
                        e.TakeDamage(stats.damage, stats.uDuration, stats.uDamage);
                    }
                }
            }
        }
    }
}
