using Microsoft.Xna.Framework;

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
            // FULL shows frame 2, HALF frame 1 and LONE frame 0. The animation is stopped so the
            // frame stays.
            currentFrame = (int)Stage.LONE - (int)_stage; //Frame 2 is FULL

            //FULL: 9 + 6 per level at 1.75, HALF: 6 + 4 per level at 2.25, LONE: 3 + 2 per level at 2.75
            SetStats(levelDiff, 9 - (int)_stage * 3, 6 - (int)_stage * 2, 1, 1.75f + (int)_stage * 0.5f, _boss);
            this.position = _position;
        }

        /// <summary>
        /// Brought down before its last stage, it goes on as the next stage from its place on the path
        /// </summary>
        public override void DestroyEntity()
        {
            // Only a killed enemy splits. Base removal runs first, so the new stage added after it
            // stays active.
            base.DestroyEntity();
            if (isDead && stage != Stage.LONE)
            {
                // Keeps the level and boss flag and moves one stage down.
                Dividing next = new Dividing(position, level, stage + 1, boss);
                // Shares the path and index, so it walks on toward the same node. Because nodePath
                // is set, a later StartNewPath keeps its position.
                next.nodePath = nodePath;
                next.pointsInNodePath = pointsInNodePath;
                next._PathIdentifier = _PathIdentifier;
                next.Enabled = true;
                next.Visible = true;
                GameController.waveManager.listOfActiveEnemies.Add(next);
                // Like any new enemy, it must be in both the active list and the content queue.
                GameController.QueueAdditionalContent.Add(next);
            }
        }
    }
}
