using Microsoft.Xna.Framework;
using Graphics.Settings;

namespace GameMaterial.Entities.Enemies
{
    class Speed : Entity
    {
        public Speed(Vector2 _position)
            : this(_position, 50, false)
        {
        }

        public Speed(Vector2 _position, int levelDiff, bool _boss)
            : base("Artwork\\Enemies\\SPEED", 1, 1, 1, 0.5f)
        {
            level = levelDiff;
            this.HP_Growth = 5;
            this.CUR_HP = 5 + (levelDiff * this.HP_Growth);

            this.CUR_HP = (int)((float)this.CUR_HP * GameSettings.GameDifficultyMultiplier);

            this.MAX_HP = this.CUR_HP;
            reward = 1;
            speed = 4.0f;
            curSpeed = speed;

            if (_boss == true)
            {
                this.boss = _boss;
                this.CUR_HP = this.MAX_HP = (int)((float)this.CUR_HP * 3.0f);
                this.scale = this.scale * 1.5f;
                this.reward = this.reward * 2;
                this.curSpeed = this.speed *= 0.8f;
            }
            this.position = _position;
        }
    }
}
