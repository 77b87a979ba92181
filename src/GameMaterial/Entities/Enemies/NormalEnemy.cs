/*
 * Builds the basic enemy. The constructor turns a level into hit points scaled by the game
 * difficulty and can upgrade the enemy to a boss. DestroyEntity takes the enemy out of play by
 * queuing its removal, hiding it and dropping it from the wave manager's active enemy list.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Graphics.Animation;
using Graphics.Settings;

namespace GameMaterial.Entities.Enemies
{
    class Normal : Entity
    {
        public Normal(Vector2 _position)
            : this(_position, 50, false)
        {
        }

        public Normal(Vector2 _position, int levelDiff, bool _boss)
            : base("Artwork\\Enemies\\NORMAL", 1, 1, 1, 0.5f)
        {
            level = levelDiff;
            this.HP_Growth = 9;
            // Hit points grow by 9 per level. The one-argument constructor passes level 50, which
            // gives 8 + 50 * 9 = 458 before the difficulty scaling.
            this.CUR_HP = 8 + (levelDiff * this.HP_Growth);

            this.CUR_HP = (int)(this.CUR_HP * GameSettings.GameDifficultyMultiplier);

            this.MAX_HP = this.CUR_HP;
            reward = 1;
            speed = 2.25f;
            curSpeed = speed;

            // Bosses get triple hit points, 1.5 times the scale, double the reward and 80% of the
            // speed. At a multiplier of 1, 458 HP becomes 1374 and speed 2.25 becomes 1.8.
            if (_boss == true)
            {
                this.boss = _boss;
                this.CUR_HP = this.MAX_HP = (int)(this.CUR_HP * 3.0f);
                this.scale = this.scale * 1.5f;
                this.reward = this.reward * 2;
                this.curSpeed = this.speed *= 0.8f;
            }
            this.position = _position;
        }

        public override void DestroyEntity()
        {
            GameController.QueueRemoveContent.Add(this);
            Enabled = false;
            Visible = false;
            GameController.waveManager.listOfActiveEnemies.Remove(this);
        }

        public override int GetRewardAmount()
        {
            return reward;
        }
    }
}
