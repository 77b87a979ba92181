/*
 * Flies a rock toward the target's predicted position and explodes at its own position when its
 * frame countdown ends. The explosion spawns a tinted cloud, plays a sound and damages every
 * ground enemy in the splash area, with damage falling off from the centre. The owning tower
 * supplies the splash radius and the edge damage through CreateProjectile, which must run before
 * Update.
 */
using System;
using GameMaterial.Entities.Enemies;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Graphics.Animation;

using GameMaterial.Entities.Towers;
using GameMaterial.Entities.Projectiles.Effects;


namespace GameMaterial.Entities.Projectiles
{
    class Cannon : AnimatedEntity
    {
        private Vector2 velocity;
        private int speed;
        private Entity target;
        private int damage;

        private int splashRadius;
        private int outerDamage;

        private float uDmg;
        private float uDur;
        private Tower.TowerElement element;

        private int lifeSpan;
        private float trajectionMag;

        public Cannon(Tower.TowerElement ele)
            : base("Artwork\\Projectiles\\Rock_" + ele, 0.55f, true)
        {
            fullColor = Color.White;
            curColor = Color.White;
            velocity = new Vector2(0, 0);
            speed = 7;
            target = null;
        }
        /// <summary>
        /// The status duration comes before the status damage here, the reverse of
        /// Arrow.CreateProjectile.
        /// </summary>
        public void CreateProjectile(Entity _target, Vector2 _origin, int _dmg, int _splashRadius, int _outerDmg, float _uDur, float _uDmg)
        {
            this.damage = _dmg;
            this.uDmg = _uDmg;
            this.uDur = _uDur;

            // The element only tints the explosion. It is inferred from the sign of the status
            // damage: negative gives ICE, zero gives NORMAL and positive gives FIRE.
            if (this.uDmg < 0)
                this.element = Tower.TowerElement.ICE;
            else if (this.uDmg == 0)
                this.element = Tower.TowerElement.NORMAL;
            else
                this.element = Tower.TowerElement.FIRE;

            this.outerDamage = _outerDmg;

            this.splashRadius = _splashRadius;
            target = _target;
            position = _origin;
            velocity.X = _target.position.X - _origin.X;
            velocity.Y = _target.position.Y - _origin.Y;

            // The distance stays a float and lifeSpan truncates distance / 7. The lead prediction
            // and the normalisation then work as in Arrow.
            trajectionMag = (float)Math.Sqrt(velocity.X * velocity.X + velocity.Y * velocity.Y);
            lifeSpan = (int)(trajectionMag / speed);
            velocity.X = (_target.position.X + target.velocity.X * lifeSpan - _origin.X);
            velocity.Y = (_target.position.Y + target.velocity.Y * lifeSpan - _origin.Y);

            rotation = (float)(Math.Atan2(velocity.Y, velocity.X));

            velocity.X /= trajectionMag;
            velocity.Y /= trajectionMag;
            velocity *= speed;

            Enabled = true;
            Visible = true;
        }
        public override void Update()
        {
            position += velocity;
            if (--lifeSpan <= 0)
            {
                CreateExplosion();
                GameController.QueueRemoveContent.Add(this);

                foreach (Entity e in GameController.waveManager.listOfActiveEnemies)
                {
                    // Flying enemies are skipped. The original target gets no separate hit and is
                    // damaged only if it lies inside the blast.
                    if (e.isFlying == false)
                    {
                        float _dist = Vector2.Distance(e.position, position);
                        if (_dist <= splashRadius + e.boundingBox.Width / 2)
                        {
                            // Damage falls off linearly from full damage at the centre to
                            // outerDamage at splashRadius. Enemies beyond the radius but still
                            // reached through their half-width get outerDamage. With damage 40,
                            // radius 50 and outer 20: distance 0 gives 40, distance 25 gives 20 +
                            // ceil(0.4 * 25) = 30, and distance 60 gives 20.
                            e.TakeDamage((outerDamage + (int)Math.Ceiling(((float)(damage - outerDamage) / splashRadius) * Math.Max(0f, splashRadius - _dist))), uDur, uDmg);
                        }
                    }
                }
                DestroyCannon();
            }
            base.Update();
        }

        public void DestroyCannon()
        {
            GameController.QueueRemoveContent.Add(this);
            this.Enabled = false;
            this.Visible = false;
        }
        public void CreateExplosion()
        {
            ExplosionCloud newCloud = new ExplosionCloud(ExplosionCloud.CloudType.CannonImpact_Normal, element);
            newCloud.CreateConfigureCloud(this.splashRadius, this.position);
            GameController.QueueAdditionalContent.Add(newCloud);

            Audio.SoundManager.PlaySound("Cannon_Hit");
        }
    }
}
