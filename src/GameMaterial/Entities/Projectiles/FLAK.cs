/*
 * An anti-air shell that flies like Arrow, with lead prediction and a timed hit, but can chain.
 * After hitting, a first-stage shell looks for other flying enemies within 400 of its position. It
 * retargets itself onto the first one at half strength and spawns one extra shell aimed at the
 * second. Shells made by the chain are built with initialExplosion false, so chaining happens at
 * most once per shot.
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
    class Flak : AnimatedEntity
    {
        private Vector2 velocity;
        private int speed;
        private Entity target;
        private int damage;

        private float uDmg;
        private float uDur;

        private Tower.TowerElement element;
        /// <summary>
        /// initialExplosion marks a shell that may still chain. combosFound counts the extra flying
        /// targets found during the current chain search.
        /// </summary>
        private bool initialExplosion;
        private int combosFound;

        private int lifeSpan;
        private int trajectionMag;

        public Flak(Tower.TowerElement ele, bool _initialExplosion)
            : base("Artwork\\Projectiles\\Flak_" + ele, 0.55f, true)
        {
            fullColor = Color.White;
            curColor = Color.White;
            velocity = new Vector2(0, 0);
            speed = 10;
            damage = 0;
            target = null;
            this.element = ele;
            this.initialExplosion = _initialExplosion;
        }
        public void CreateProjectile(Entity _target, Vector2 _origin, int _dmg, float _uDmg, float _uDur)
        {
            this.damage = _dmg;
            this.uDmg = _uDmg;
            this.uDur = _uDur;

            target = _target;
            position = _origin;
            velocity.X = _target.position.X - _origin.X;
            velocity.Y = _target.position.Y - _origin.Y;

            trajectionMag = (int)Math.Sqrt(velocity.X * velocity.X + velocity.Y * velocity.Y);
            lifeSpan = trajectionMag / speed;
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
            if (--lifeSpan <= 0 && Enabled == true)
            {
                combosFound = 0;
                // The current target always takes the hit before any chaining is considered.
                target.TakeDamage(damage, uDur, uDmg);
                if (this.initialExplosion == true)
                {
                    foreach (Entity _curEntity in GameController.waveManager.listOfActiveEnemies)
                    {
                        // The check compares against the current target, which changes after the
                        // first match, so the second match is never the enemy picked first.
                        if (_curEntity.isFlying == true && _curEntity != this.target && Vector2.Distance(this.position, _curEntity.position) < 400)
                        {
                            this.combosFound++;
                            if (this.combosFound == 2)
                            {
                                // The spawned shell starts from this shell's position and copies
                                // its damage values, which the retarget has already halved. With
                                // damage 20, both follow-up shots deal 10.
                                Flak newFlak = new Flak(this.element, false);
                                newFlak.CreateProjectile(_curEntity, this.position, this.damage, this.uDmg, this.uDur);
                                newFlak.scale *= 0.6f;
                                GameController.QueueAdditionalContent.Add(newFlak);
                                break;
                            }
                            else if (this.combosFound == 1)
                            {
                                this.initialExplosion = false;
                                // This shell is not destroyed. It re-aims from where it is with
                                // half the damage and status values and shrinks to 60%. It then
                                // hits its new target when the new countdown ends.
                                this.CreateProjectile(_curEntity, this.position, this.damage / 2, this.uDmg / 2, this.uDur / 2);
                                this.scale *= 0.6f;
                            }
                        }
                        if (this.combosFound > 1)
                            break;
                    }
                }
                // Only a shell that found no new target is destroyed; a retargeted shell keeps
                // flying.
                if (this.combosFound == 0)
                    DestroyFlak();
            }
            position += velocity;
            base.Update();
        }
        public void DestroyFlak()
        {
            GameController.QueueRemoveContent.Add(this);
            this.Enabled = false;
            this.Visible = false;
        }
    }
}
