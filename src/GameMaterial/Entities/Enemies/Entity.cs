using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Graphics.Animation;
using Graphics.Settings;
using GameMaterial.Miscellaneous;

namespace GameMaterial.Entities.Enemies
{
    /// <summary>
    /// Base of all enemies: stats, slow and burn effects, and walking the node path toward the
    /// exit.
    /// </summary>
    public abstract class Entity : AnimatedEntity
    {
        #region Stats
        public int level;
        public int CUR_HP;
        public int MAX_HP;
        public int HP_Growth; //HP added per level
        public int reward; //Gold for the kill
        public float speed; //Pixels per update
        public float curSpeed; //Speed after slows
        public bool boss;
        public bool isFlying;
        public bool isDead;
        public bool isDestinationReached;
        #endregion

        #region Path
        public Vector2 velocity; //Movement of the last update
        public List<Vector2> nodePath; //From the exit (0) to the entry (last)
        public int pointsInNodePath; //Index of the node being walked to
        public int _PathIdentifier;
        #endregion

        private StatusEffect frost; //Ice: uDmg is the part of the speed taken away
        private StatusEffect burn; //Fire: uDmg is the damage per update
        /// <summary>
        /// Fractional burn damage carried between updates. At 0.4 per update it deals 0, 0, 1, then
        /// keeps 0.2.
        /// </summary>
        private float burnLeftOver;

        protected Entity(string _imageLoc, int _iPr, int _rPi, int _frameDelay, float _depth)
            : base(_imageLoc, _iPr, _rPi, _frameDelay, _depth, true)
        {
            this.curColor = this.fullColor;
        }

        /// <summary>
        /// Sets the stats of a kind for its level as Normal does: HP grows with the level and the difficulty; a boss is tougher, bigger, richer and slower
        /// </summary>
        protected void SetStats(int levelDiff, int _baseHP, int _HP_Growth, int _reward, float _speed, bool _boss)
        {
            level = levelDiff;
            this.HP_Growth = _HP_Growth;
            this.CUR_HP = _baseHP + (levelDiff * this.HP_Growth);

            // Difficulty scales the HP after level growth and is then truncated. Base 8 and growth
            // 9 at level 3 with ×1.5 gives 35 × 1.5 = 52.
            this.CUR_HP = (int)(this.CUR_HP * GameSettings.GameDifficultyMultiplier);

            this.MAX_HP = this.CUR_HP;
            reward = _reward;
            speed = _speed;
            curSpeed = speed;

            if (_boss == true)
            {
                this.boss = _boss;
                // Boss HP triples after difficulty. Speed drops to 80%, so 1.5 becomes 1.2, and
                // curSpeed follows.
                this.CUR_HP = this.MAX_HP = (int)(this.CUR_HP * 3.0f);
                this.scale = this.scale * 1.5f;
                this.reward = this.reward * 2;
                this.curSpeed = this.speed *= 0.8f;
            }
        }

        public override void Update()
        {
            // Dead, arrived or pathless enemies neither move nor burn, but base.Update still runs.
            if (nodePath != null && !isDead && !isDestinationReached)
            {
                #region Status Effects
                if (frost.active)
                {
                    // Durations count updates, and the slow ends on the update the count hits 0. A
                    // duration of 3 slows for 2 updates.
                    frost.active = --frost.uDur > 0;
                }
                // uDmg is negative, so -0.3 gives 70% speed.
                curSpeed = frost.active ? speed * (1 + frost.uDmg) : speed;

                if (burn.active)
                {
                    burnLeftOver += burn.uDmg;
                    // Only whole points are dealt. The remainder waits in burnLeftOver.
                    Statistics.BurnDMG += DealDamage((int)burnLeftOver);
                    burnLeftOver -= (int)burnLeftOver;
                    burn.active = --burn.uDur > 0;
                }
                #endregion

                #region Following The Path
                Vector2 toNode = nodePath[pointsInNodePath] - position;
                // Within one step of the node, it snaps onto the node instead of overshooting. The
                // index then counts down toward the exit at 0.
                if (toNode.Length() <= curSpeed)
                {
                    velocity = toNode;
                    position = nodePath[pointsInNodePath];
                    if (--pointsInNodePath < 0)
                    {
                        isDestinationReached = true;
                    }
                }
                else
                {
                    velocity = Vector2.Normalize(toNode) * curSpeed;
                    position += velocity;
                }
                // When the enemy already stands on the node, velocity is zero and Atan2(0, 0)
                // gives 0, so it faces right.
                rotation = (float)Math.Atan2(velocity.Y, velocity.X);
                #endregion
            }
            base.Update();
        }

        /// <summary>
        /// Follows a new path (screen points from the exit to the entry) from the last point on
        /// </summary>
        public void StartNewPath(List<Point> _path, int _pathNodeCount)
        {
            // Later paths keep the current position and head for the new path's last node.
            // _pathNodeCount must be between 1 and _path.Count.
            if (nodePath == null) //First path: starts at its entry
            {
                position = new Vector2(_path[_pathNodeCount - 1].X, _path[_pathNodeCount - 1].Y);
            }
            nodePath = _path.ConvertAll(p => new Vector2(p.X, p.Y));
            pointsInNodePath = _pathNodeCount - 1;
        }

        /// <summary>
        /// A hit: negative effects slow (ice) and positive effects burn (fire) for the duration; the stronger effect of a kind stays
        /// </summary>
        public void TakeDamage(int _damage, float _duration, float _effect)
        {
            if (isDead || isDestinationReached) { return; }

            // A slow is replaced only by an equal or stronger (more negative) one, and a burn only
            // by an equal or larger one. A weaker hit still deals its damage.
            if (_effect < 0 && (!frost.active || _effect <= frost.uDmg))
            {
                frost.uDmg = _effect;
                frost.uDur = _duration;
                frost.active = true;
            }
            else if (_effect > 0 && (!burn.active || _effect >= burn.uDmg))
            {
                burn.uDmg = _effect;
                burn.uDur = _duration;
                burn.active = true;
            }

            // Capped at the remaining HP, so the statistics count only HP actually removed.
            _damage = DealDamage(_damage);
            if (_effect < 0)
                Statistics.DMG_Frost += _damage;
            else if (_effect > 0)
                Statistics.DMG_Fire += _damage;
            else
                Statistics.DMG_Norm += _damage;

            // The hit sound plays only for a survivor. DealDamage plays the death sound.
            if (!isDead)
                Audio.SoundManager.PlaySound("Enemy_Hit");
        }

        /// <returns>The damage taken</returns>
        private int DealDamage(int _damage)
        {
            _damage = Math.Min(_damage, CUR_HP);
            CUR_HP -= _damage;

            Statistics.totalDmg += _damage;
            Statistics.rnd_dmg += _damage;
            // Counts damage of any kind dealt while the enemy is slowed.
            if (frost.active)
                Statistics.FrostDMG += _damage;

            // isDead blocks further hits and burn, so the score of MAX_HP is added once per kill.
            if (CUR_HP <= 0)
            {
                isDead = true;
                GameController.UpdateScore(MAX_HP);
                Audio.SoundManager.PlaySound("Enemy_Die");
            }
            return _damage;
        }

        public int GetMaxHP()
        {
            return MAX_HP;
        }

        public virtual void DestroyEntity()
        {
            // Queued for removal and taken out of the active enemies.
            GameController.QueueRemoveContent.Add(this);
            Enabled = false;
            Visible = false;
            GameController.waveManager.listOfActiveEnemies.Remove(this);
        }

        public virtual int GetRewardAmount()
        {
            return reward;
        }
    }
}
