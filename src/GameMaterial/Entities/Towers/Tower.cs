/*
 * Holds the shared tower base and its serialisable description. DTower carries the type, element,
 * level and stats that concrete towers copy in their constructors. Tower counts cooldown every
 * update and raises canAttack once the fire rate is reached, while subclasses supply Attack.
 * TowerRadiusRing draws a ring scaled to a given range.
 */
using System;
using Microsoft.Xna.Framework;
using Graphics.Animation;
using Graphics.Settings;
using GameMaterial.Entities.Enemies;
using GameMaterial.Entities.Projectiles;

namespace GameMaterial.Entities.Towers
{
    #region D_TOWER

    // Workaround for when doing XML serializable objects:
    // (Can't do generics)
    public class DTower
    {
        /// <summary>
        /// XmlSerializer writes the type, element and level as attributes and the stats as a child
        /// element. It needs the public parameterless constructor below.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("Type")]
        public Tower.TowerType type;
        [System.Xml.Serialization.XmlAttributeAttribute("Element")]
        public Tower.TowerElement element;
        [System.Xml.Serialization.XmlAttributeAttribute("Level")]
        public int level;
        [System.Xml.Serialization.XmlElementAttribute()]
        public Stats stats;

        public DTower()
        {
        }
        public DTower(Tower.TowerType _t, Tower.TowerElement _e, int lvl, Stats sts)
        {
            this.type = _t;
            this.element = _e;
            this.level = lvl;
            this.stats = sts;
        }
    }

    #endregion
    public abstract class Tower : AnimatedEntity
    {

        /// <summary>
        /// Towers copy this struct out of their DTower, so later edits to the DTower do not reach
        /// the tower.
        /// </summary>
        public Stats stats;
        public TowerType type;
        public TowerElement element;
        public int level;
        public int totalCost;
        public int cooldown;

        public bool canAttack;

        public bool isWall;
        public bool isBlock;

        public bool canAttackAir;
        public bool canAttackGround;

        public Point gridLocation;

        public Entity target;

        public float distanceFromTarget = 100000f;

        public abstract void Attack();

        #region NORMAL_CONSTRUCTOR
        protected Tower(string _imageLoc)
            : base(_imageLoc, 0.6f, true)
        {
            this.curColor = Color.White;
            this.Enabled = true;
            this.Visible = true;
            this.isWall = false;
            this.canAttack = false;
            this.canAttackAir = false;
            this.canAttackGround = false;
            this.isBlock = false;

            this.totalCost = 0;
        }
        /// <summary>
        /// This constructor leaves the flags at their default of false and uses the full colour
        /// instead of white.
        /// </summary>
        protected Tower(string _imageLoc, int _iPr, int _rPi)
            : base(_imageLoc, _iPr, _rPi, 0, 0.6f, true)
        {
            this.curColor = base.fullColor;
            this.Enabled = this.Visible = true;
        }
        #endregion
        /// <summary>
        /// canAttack becomes true once cooldown reaches stats.fireRate: with fireRate 30 and
        /// cooldown starting at 0, that is after 30 updates. Nothing in Tower sets canAttack back
        /// to false or resets cooldown.
        /// </summary>
        public override void Update()
        {
            this.cooldown++;

            if (this.cooldown >= stats.fireRate)
                this.canAttack = true;

            base.Update();
        }

        #region TOWER_TYPES
        public enum TowerElement
        {
            NORMAL,
            ICE,
            FIRE
        };
        public enum TowerType
        {
            ARROW,
            CANNON,
            SONIC,
            ANTIAIR,
            WALL
        };
        #endregion

    }

    public class TowerRadiusRing : AnimatedEntity
    {
        private int defaultRadiusSize;
        public TowerRadiusRing()
            : base("Artwork\\Towers\\Tower Radius Ring\\TowerRadius", 0.59f, true)
        {
            this.Enabled = false;
            this.Visible = false;
            // Half the ring image's width, taken at construction, is the radius the art shows at
            // scale 1.
            this.defaultRadiusSize = this.boundingBox.Width / 2;

        }

        public void CreateRing(Vector2 _pos, float _radius)
        {
            this.position = _pos;
            // A 200-wide image gives 100, so a radius of 150 sets scale 1.5.
            this.scale = _radius / defaultRadiusSize;
            this.curColor = Color.White;
            this.Enabled = true;
            this.Visible = true;
        }

        public void HideRing()
        {
            this.Enabled = false;
            this.Visible = false;
            this.curColor = Color.Transparent;
        }
    }
}
