/*
 * Moves an arrow sprite, picked by element, toward the point where its target is predicted to be.
 * Damage is applied when a frame countdown runs out, so a hit depends on the timer and not on the
 * sprites touching. CreateProjectile must run before the first Update, because it sets the target,
 * the flight time and the velocity.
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
    class Arrow : AnimatedEntity
    {
        private Vector2 velocity;
        private int speed;
        private Entity target;
        private int damage;

        private float uDmg;
        private float uDur;

        private int lifeSpan;
        private int trajectionMag;

        public Arrow(Tower.TowerElement ele)
            : base("Artwork\\Projectiles\\Arrow_" + ele, 0.55f, true)
        {
            fullColor = Color.White;
            curColor = Color.White;
            velocity = new Vector2(0, 0);
            speed = 12;
            damage = 0;
            target = null;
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
            // lifeSpan is the number of updates needed to cover the current distance at 12 per
            // update, using integer division: 120 away gives 10. The aim point is then the
            // target's position plus its velocity times those 10 updates.
            lifeSpan = trajectionMag / speed;
            velocity.X = (_target.position.X + target.velocity.X * lifeSpan - _origin.X);
            velocity.Y = (_target.position.Y + target.velocity.Y * lifeSpan - _origin.Y);

            rotation = (float)(Math.Atan2(velocity.Y, velocity.X));

            // The predicted offset is divided by the original distance and multiplied by speed.
            // Since lifeSpan is about distance / speed, the arrow covers roughly the whole
            // predicted offset in lifeSpan updates.
            velocity.X /= trajectionMag;
            velocity.Y /= trajectionMag;
            velocity *= speed;

            Enabled = true;
            Visible = true;
        }
        public override void Update()
        {
            // A target closer than 12 gives lifeSpan 0, so the hit lands on the first update. The
            // Enabled check stops the damage from being applied again once the arrow is destroyed.
            if (--lifeSpan <= 0 && Enabled == true)
            {
                GameController.QueueRemoveContent.Add(this);
                target.TakeDamage(damage, uDur, uDmg);
                DestroyArrow();
            }
            position += velocity;
            base.Update();
        }
        public void DestroyArrow()
        {
            GameController.QueueRemoveContent.Add(this);
            this.Enabled = false;
            this.Visible = false;
        }
    }
}
