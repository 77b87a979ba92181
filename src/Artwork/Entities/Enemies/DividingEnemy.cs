using Microsoft.Xna.Framework;
using Graphics.Settings;

namespace GameMaterial.Entities.Enemies
{
    class Dividing : Entity
    {
        public enum Stage
        {
            FULL,
            HALF,
            LONE
        }
        private Stage stage;

        public Dividing(Vector2 _position, int levelDiff, Stage _stage)
            : this(_position, levelDiff, _stage, false)
        {
        }

        public Dividing(Vector2 _position, int levelDiff, Stage _stage, bool _boss)
            : base("Artwork\\Enemies\\DIVIDING", 1, 3, 0, 0.5f)
        {
            stage = _stage;
            SetPlayState(AnimationState.STOP);
            currentFrame = (int)Stage.LONE - (int)_stage; //Frame 2 is FULL

            level = levelDiff;
            //FULL: 9 + 6 per level, HALF: 6 + 4 per level, LONE: 3 + 2 per level
            this.HP_Growth = 6 - (int)_stage * 2;
            this.CUR_HP = 9 - (int)_stage * 3 + (levelDiff * this.HP_Growth);

            this.CUR_HP = (int)((float)this.CUR_HP * GameSettings.GameDifficultyMultiplier);

            this.MAX_HP = this.CUR_HP;
            reward = 1;
            speed = 1.75f + (int)_stage * 0.5f; //FULL: 1.75, HALF: 2.25, LONE: 2.75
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

        /// <summary>
        /// Brought down before its last stage, it goes on as the next stage from its place on the path
        /// </summary>
        public override void DestroyEntity()
        {
            base.DestroyEntity();
            if (isDead && stage != Stage.LONE)
            {
                Dividing next = new Dividing(position, level, stage + 1, boss);
                next.nodePath = nodePath;
                next.pointsInNodePath = pointsInNodePath;
                next._PathIdentifier = _PathIdentifier;
                next.Enabled = true;
                next.Visible = true;
                GameController.waveManager.listOfActiveEnemies.Add(next);
                GameController.QueueAdditionalContent.Add(next);
            }
        }
    }
}
