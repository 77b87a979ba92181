/*
 * Plays an eight-frame impact animation, chosen by cloud type, at a given spot, and removes itself
 * after a fixed number of updates. CreateConfigureCloud places, shows and sizes it. DestroyCloud
 * queues its removal.
 */
using GameMaterial.Entities.Enemies;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Graphics.Animation;
using GameMaterial.Entities.Towers;

namespace GameMaterial.Entities.Projectiles.Effects
{
    class CannonImpactCloud : AnimatedEntity
    {
        public enum CloudType { CannonImpact_Normal, CannonImpact_Fire, CannonImpact_Ice };

        private int lifeSpan;

        public CannonImpactCloud(CloudType ct)
            : base("Artwork\\Projectiles\\Effects\\" + ct.ToString(), 4, 2, 2, 0.450f, true)
        {
            this.curColor = this.fullColor = Color.White;
            // The lifetime is twice as many updates as there are loaded frames.
            this.lifeSpan = this.frames.Length * 2;

            AddSequence("EXPLOSION", 0, 7);
            SetCurrentSequence("EXPLOSION");
        }

        public override void Update()
        {
            if (--lifeSpan <= 0)
                DestroyCloud();
            base.Update();
        }
        public void CreateConfigureCloud(int _splashRadius, Vector2 _position)
        {
            Enabled = true;
            Visible = true;
            position = _position;
            // Scales the art so that half its box height matches the splash radius: a box 100 high
            // and a radius of 50 give scale 1.
            scale = _splashRadius / (boundingBox.Height / 2.0f);
        }
        public void DestroyCloud()
        {
            Enabled = false;
            Visible = false;
            GameController.QueueRemoveContent.Add(this);
        }
    }
}
