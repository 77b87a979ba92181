/*
 * Plays a short explosion animation tinted by tower element and removes itself after a countdown.
 * The cannon shell uses the type-named constructor for its impact, and the sonic tower uses the
 * element-only constructor for its pulse. Callers must call CreateConfigureCloud to place, size
 * and show the cloud.
 */
using GameMaterial.Entities.Enemies;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Graphics.Animation;
using GameMaterial.Entities.Towers;

namespace GameMaterial.Entities.Projectiles.Effects
{
    class ExplosionCloud : AnimatedEntity
    {
        public enum CloudType { CannonImpact_Normal, Sonic_Explosion };

        private int lifeSpan;

        /// <summary>
        /// The asset name comes from the enum value's ToString, so each CloudType must match an
        /// effect image name.
        /// </summary>
        public ExplosionCloud(CloudType ct, Tower.TowerElement _ele)
            : base("Artwork\\Projectiles\\Effects\\" + ct.ToString(), 4, 2, 2, 0.450f, true)
        {
            // NORMAL is tinted saddle brown, ICE dark cyan, and any other element, here FIRE,
            // orange red.
            if (_ele == Tower.TowerElement.NORMAL)
                this.curColor = Color.SaddleBrown;
            else if (_ele == Tower.TowerElement.ICE)
                this.curColor = Color.DarkCyan;
            else
                this.curColor = Color.OrangeRed;

            this.lifeSpan = this.frames.Length * 2;

            AddSequence("EXPLOSION", 0, 7);
            SetCurrentSequence("EXPLOSION");
        }
        public ExplosionCloud(Tower.TowerElement _ele)
            : base("Artwork\\Projectiles\\Effects\\Sonic Explosion", 2, 2, 2, 0.450f, true)
        {
            if (_ele == Tower.TowerElement.NORMAL)
                this.curColor = Color.SaddleBrown;
            else if (_ele == Tower.TowerElement.ICE)
                this.curColor = Color.DarkCyan;
            else
                this.curColor = Color.OrangeRed;

            this.lifeSpan = this.frames.Length * 2;

            // This variant loads the sonic art and plays frames 0 to 3.
            AddSequence("EXPLOSION", 0, 3);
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
            position = new Vector2(_position.X, _position.Y);
            // The scale makes half the box height span the given radius.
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
