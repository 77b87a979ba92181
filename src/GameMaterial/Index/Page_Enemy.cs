/*
 * Builds one index page describing an enemy kind: a 70 by 70 logo, its name, a ground or flying
 * marker, and three bars for hit points, speed and reward. Each bar is filled as a percentage of
 * the largest value among the six enemy kinds. LoadMaxData computes these maxima once from freshly
 * built sample enemies and stores them statically, so every page shares them. The constructor runs
 * LoadMaxData, then Init, then ChangeEnemyOnPage, because Init divides by the maxima and
 * ChangeEnemyOnPage reuses the elements Init creates.
 */
using Graphics.Animation;
using Graphics.Display;
using GameMaterial;
using GameMaterial.Entities.Enemies;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using static GameMaterial.Entities.Enemies.Dividing;
using static GameMaterial.WaveManager;

namespace Doodle_Defense.GameMaterial.Index
{
    class Page_Enemy : Page
    {
        /// <summary>
        /// Largest values over all enemy kinds, shared by every page. They stay 0 until the first
        /// constructor calls LoadMaxData, and every bar fill divides by them.
        /// </summary>
        private static int MAX_HP = 0;
        private static float MAX_SPD = 0;
        private static int MAX_REWARD = 0;

        private Enemies _EnemyType;
        public Enemies EnemyType { get { return _EnemyType; } }

        /// <summary>
        /// Set by LoadMaxData so that later pages reuse the static maxima instead of building the
        /// sample enemies again.
        /// </summary>
        private static bool _LoadedAllMaxValues = false;

        AnimatedEntity Image_Logo;
        FloatingText Text_Name;

        AnimatedEntity Image_Ground;
        AnimatedEntity Image_Flying;

        AnimatedEntity Image_HP;
        AnimatedEntity Image_SPD;
        AnimatedEntity Image_REWARD;

        Page_Bar BAR_HP;
        Page_Bar BAR_SPD;
        Page_Bar BAR_REWARD;

        public Page_Enemy(Enemies EType, float _depth, Vector2 pos)
            : base(_depth)
        {
            position = pos;
            _EnemyType = EType;

            if (!_LoadedAllMaxValues)
            {
                LoadMaxData();
            }

            Init();
            ChangeEnemyOnPage(EType);
        }

        void Init()
        {
            // A Normal sample only seeds the initial bar fills; ChangeEnemyOnPage overwrites them
            // straight away with the chosen kind's values.
            Entity e = new Normal(Vector2.Zero);

            Image_Logo = new AnimatedEntity("Artwork\\Enemies\\NORMAL", depth);
            Image_Logo.origin = Vector2.Zero;
            Image_Logo.position = position + new Vector2(10, 10);
            // Scales the logo so it is drawn 70 by 70 pixels whatever the texture size. For
            // example, a 140 by 35 texture gets a scale of (0.5, 2).
            Image_Logo.scale2D = new Vector2(70f / Image_Logo.boundingBox.Width, 70f / Image_Logo.boundingBox.Height);
            Images.Add(Image_Logo);

            // The name box starts 10 pixels to the right of the scaled logo, measures 118 by 75,
            // and shares the logo's top edge.
            Text_Name = new FloatingText(FloatingText.Alignment.MIDDLE,
                new Rectangle((int)Image_Logo.position.X + (int)(Image_Logo.boundingBox.Width * Image_Logo.scale2D.X) + 10,
                              (int)Image_Logo.position.Y, 118, 75), Game1.font_Sketch, Color.Black, depth - 0.1f, 1);
            Texts.Add(Text_Name);
            Text_Name.Text = _EnemyType.ToString();

            Image_Ground = new AnimatedEntity("Artwork\\Buttons\\Index\\ground", depth - 0.1f);
            // The ground icon sits 20 pixels to the right of the logo, with its bottom edge
            // aligned to the logo's bottom. The feather icon goes 10 pixels to its right on the
            // same row.
            Image_Ground.position = new Vector2(Image_Logo.position.X + (int)(Image_Logo.boundingBox.Width * Image_Logo.scale2D.X) + 20,
                                                Image_Logo.position.Y + (int)(Image_Logo.boundingBox.Height * Image_Logo.scale2D.Y) - Image_Ground.boundingBox.Height);
            Images.Add(Image_Ground);

            Image_Flying = new AnimatedEntity("Artwork\\Buttons\\Index\\feather", depth - 0.1f);
            Image_Flying.position = new Vector2(Image_Ground.position.X + Image_Ground.boundingBox.Width + 10,
                                                Image_Ground.position.Y);
            Images.Add(Image_Flying);

            Image_HP = new AnimatedEntity("Artwork\\Buttons\\Index\\health", depth - 0.1f);
            // Stat icons stack in a column starting 10 pixels below the logo, 5 pixels apart. Each
            // bar is placed 10 pixels to the right of its icon and 7 pixels lower.
            Image_HP.position = new Vector2(position.X + 10,
                                                (Image_Logo.position.Y + (int)(Image_Logo.boundingBox.Height * Image_Logo.scale2D.Y)) + 10);
            Images.Add(Image_HP);

            Image_SPD = new AnimatedEntity("Artwork\\Buttons\\Index\\speed", depth - 0.1f);
            Image_SPD.position = new Vector2(Image_HP.position.X,
                                                Image_HP.position.Y + Image_HP.boundingBox.Height + 5);
            Images.Add(Image_SPD);

            Image_REWARD = new AnimatedEntity("Artwork\\Buttons\\Index\\money", depth - 0.1f);
            Image_REWARD.position = new Vector2(Image_SPD.position.X,
                                                Image_SPD.position.Y + Image_SPD.boundingBox.Height + 5);
            Images.Add(Image_REWARD);


            // Each bar, its separate fill image and its text are added to the page lists, so they
            // are hidden and disposed along with the rest of the page.
            BAR_HP = new Page_Bar(depth - 0.1f, (int)((float)e.GetMaxHP() / (float)MAX_HP * 100), new Vector2((Image_HP.position.X + Image_HP.boundingBox.Width + 10), Image_HP.position.Y + 7));
            Images.Add(BAR_HP);
            Images.Add(BAR_HP.Fill);
            Texts.Add(BAR_HP.Text);

            BAR_SPD = new Page_Bar(depth - 0.1f, (int)(e.speed / MAX_SPD * 100), new Vector2((Image_SPD.position.X + Image_SPD.boundingBox.Width + 10), Image_SPD.position.Y + 7));
            Images.Add(BAR_SPD);
            Images.Add(BAR_SPD.Fill);
            Texts.Add(BAR_SPD.Text);

            BAR_REWARD = new Page_Bar(depth - 0.1f, (int)((float)e.reward / (float)MAX_REWARD * 100), new Vector2((Image_REWARD.position.X + Image_REWARD.boundingBox.Width + 10), Image_REWARD.position.Y + 7));
            Images.Add(BAR_REWARD);
            Images.Add(BAR_REWARD.Fill);
            Texts.Add(BAR_REWARD.Text);

            // Every element starts hidden and fully transparent. ChangeEnemyOnPage only sets
            // Visible on the ground and feather icons.
            foreach (FloatingText t in Texts)
            {
                t.Visible = false;
                t.curColor = Color.Transparent;
            }

            foreach (AnimatedEntity e1 in Images)
            {
                e1.Visible = false;
                e1.curColor = Color.Transparent;
            }
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Switches the page to another enemy kind by building a sample enemy of that kind and
        /// reading its stats. An enum value the switch does not handle leaves e null, so only
        /// _EnemyType changes and the page keeps showing the previous kind.
        /// </summary>
        public void ChangeEnemyOnPage(Enemies enemyType)
        {
            _EnemyType = enemyType;

            Entity e = null;

            switch (_EnemyType)
            {
                case Enemies.ARMORED:
                    e = new Armored(Vector2.Zero);
                    Image_Logo.ChangeSprite("Artwork\\Enemies\\ARMORED", 1, 1, 0, depth);
                    break;
                case Enemies.DIVIDING:
                    e = new Dividing(Vector2.Zero, 50, Stage.FULL);
                    // The animation is stopped on frame 2, so the Dividing logo shows a single
                    // still frame.
                    Image_Logo.ChangeSprite("Artwork\\Enemies\\DIVIDING", 1, 3, 0, depth);
                    Image_Logo.SetPlayState(AnimatedEntity.AnimationState.STOP);
                    Image_Logo.currentFrame = 2;
                    break;
                case Enemies.FLYING:
                    e = new Flying(Vector2.Zero);
                    Image_Logo.ChangeSprite("Artwork\\Enemies\\FLYING", 1, 1, 0, depth);
                    break;
                case Enemies.NORMAL:
                    e = new Normal(Vector2.Zero);
                    Image_Logo.ChangeSprite("Artwork\\Enemies\\NORMAL", 1, 1, 0, depth);
                    break;
                case Enemies.PARACHUTE:
                    e = new Parachute(Vector2.Zero);
                    Image_Logo.ChangeSprite("Artwork\\Enemies\\PARACHUTE", 1, 1, 0, depth);
                    break;
                case Enemies.SPEED:
                    e = new Speed(Vector2.Zero);
                    Image_Logo.ChangeSprite("Artwork\\Enemies\\SPEED", 1, 1, 0, depth);
                    break;
            }

            if (e != null)
            {
                // The logo is rescaled after ChangeSprite because the new sprite's bounding box
                // can differ in size.
                Image_Logo.scale2D = new Vector2(70f / Image_Logo.boundingBox.Width, 70f / Image_Logo.boundingBox.Height);
                Text_Name.Text = _EnemyType.ToString();

                if (!e.isFlying)
                {
                    Image_Ground.Visible = true;
                    Image_Flying.Visible = false;
                }
                else
                {
                    Image_Flying.Visible = true;
                    Image_Ground.Visible = false;
                }

                // A Dividing enemy's hit points are the sum of its FULL, HALF and LONE stages,
                // counted the same way as in LoadMaxData. For example, stages of 40, 20 and 10
                // give 70, and against a MAX_HP of 70 the bar is full.
                int tempHP = e.GetMaxHP();
                if (e is Dividing)
                {
                    Dividing tempDivid = new Dividing(Vector2.Zero, 50, Stage.HALF);
                    tempHP += tempDivid.GetMaxHP();
                    tempDivid = new Dividing(Vector2.Zero, 50, Stage.LONE);
                    tempHP += tempDivid.GetMaxHP();
                }

                // Fills are truncated percentages: HP 45 against a MAX_HP of 60 gives (int)75.0 =
                // 75, while the text shows the raw value.
                BAR_HP.RecalculateFill((int)((float)tempHP / (float)MAX_HP * 100), tempHP.ToString());
                BAR_SPD.RecalculateFill((int)(e.speed / MAX_SPD * 100), e.speed.ToString());
                BAR_REWARD.RecalculateFill((int)((float)e.reward / (float)MAX_REWARD * 100), e.reward.ToString());
            }
        }

        /// <summary>
        /// Builds one sample of each of the six kinds and keeps the largest speed, reward and hit
        /// points. Dividing contributes the total of its three stages rather than its first stage
        /// alone.
        /// </summary>
        private void LoadMaxData()
        {
            List<Entity> entityList = new List<Entity>();
            entityList.Add(new Armored(Vector2.Zero));
            entityList.Add(new Dividing(Vector2.Zero, 50, Stage.FULL));
            entityList.Add(new Flying(Vector2.Zero));
            entityList.Add(new Normal(Vector2.Zero));
            entityList.Add(new Parachute(Vector2.Zero));
            entityList.Add(new Speed(Vector2.Zero));

            foreach (Entity e in entityList)
            {
                if (e.speed > MAX_SPD) { MAX_SPD = e.speed; }
                if (e.reward > MAX_REWARD) { MAX_REWARD = e.reward; }

                if (e is Dividing)
                {
                    int tempHP = e.GetMaxHP();
                    Entity halfStage = new Dividing(Vector2.Zero, 50, Stage.HALF);
                    Entity loneStage = new Dividing(Vector2.Zero, 50, Stage.LONE);

                    tempHP += halfStage.GetMaxHP(); tempHP += loneStage.GetMaxHP();

                    if (tempHP > MAX_HP) { MAX_HP = tempHP; }
                }
                else
                {
                    if (e.GetMaxHP() > MAX_HP) { MAX_HP = e.GetMaxHP(); }
                }
            }

            _LoadedAllMaxValues = true;
        }

        /// <summary>
        /// Disposes every registered image and text, bar parts included, then clears and nulls both
        /// lists, so the page cannot be used afterwards.
        /// </summary>
        public void Dispose()
        {
            foreach (AnimatedEntity ae in Images)
            {
                ae.Dispose(false);
            }
            Images.Clear();
            Images = null;

            foreach (FloatingText ft in Texts)
            {
                ft.Dispose(false);
            }
            Texts.Clear();
            Texts = null;
        }
    }
}
