/*
 * Builds one index page describing a tower of a given type, element and level. It shows a 70 by 70
 * logo, a caption, markers for ground and flying targets, and bars for damage, cost, range, fire
 * speed and elemental effect. Each bar is scaled against static maxima that LoadMaxData gathers
 * once from the whole tower table and that every page then shares. The constructor runs
 * LoadMaxData, Init and ChangeTowerOnPage in that order, because Init's bars divide by the maxima
 * and ChangeTowerOnPage rewrites the elements Init creates.
 */
using Graphics.Animation;
using Graphics.Display;
using GameMaterial;
using GameMaterial.Entities.Enemies;
using Microsoft.Xna.Framework;
using System;
using static GameMaterial.Entities.Enemies.Dividing;
using static GameMaterial.Entities.Towers.Tower;
using static GameMaterial.WaveManager;

namespace Doodle_Defense.GameMaterial.Index
{
    class Page_Tower : Page
    {
        /// <summary>
        /// Table-wide extremes that serve as the full mark of each bar. They are static, so they
        /// are filled once and shared by every tower page.
        /// </summary>
        private static int MAX_DMG = 0;
        private static float MAX_COST = 0;
        private static int MAX_RNG = 0;
        /// <summary>
        /// Starts at 100 rather than 0 because LoadMaxData only ever lowers it toward the smallest
        /// nonzero fire rate. If every nonzero rate is above 100, it stays at 100.
        /// </summary>
        private static int MIN_FIRERATE = 100;
        private static int MAX_FIRERATE = 0;
        private static int MAX_UDUR = 0;
        /// <summary>
        /// Fire and ice effects are scaled separately. The ice maximum is stored as a positive
        /// number because ice uDamage values are negated before they are compared.
        /// </summary>
        private static float MAX_UDMG_FIRE = 0;
        private static float MAX_UDMG_ICE = 0;

        private TowerType _TowerType;
        private TowerElement _TowerElement;
        private int _TowerLevel;

        public TowerType TowerType { get { return _TowerType; } }
        public TowerElement TowerElement { get { return _TowerElement; } }
        public int TowerLevel { get { return _TowerLevel; } }

        /// <summary>
        /// Set by LoadMaxData so that only the first page scans the tower table.
        /// </summary>
        private static bool _LoadedAllMaxValues = false;

        AnimatedEntity Image_Logo;
        FloatingText Text_Name;

        AnimatedEntity Image_Ground;
        AnimatedEntity Image_Flying;

        AnimatedEntity Image_DMG;
        AnimatedEntity Image_COST;
        AnimatedEntity Image_RNG;
        AnimatedEntity Image_SPD;
        AnimatedEntity Image_UDMG;
        AnimatedEntity Image_UDUR;

        Page_Bar BAR_DMG;
        Page_Bar BAR_COST;
        Page_Bar BAR_RNG;
        Page_Bar BAR_SPD;
        Page_Bar BAR_UDMG;
        Page_Bar BAR_UDUR;

        public Page_Tower(TowerType TType, TowerElement TElement, int lvl, float _depth, Vector2 pos)
            : base(_depth)
        {
            position = pos;
            _TowerType = TType;
            _TowerElement = TElement;
            _TowerLevel = lvl;

            if (!_LoadedAllMaxValues)
            {
                LoadMaxData();
            }

            Init();
            ChangeTowerOnPage(_TowerType, _TowerElement, _TowerLevel);
        }

        void Init()
        {
            // The page starts with the normal-element arrow sprite and an ARROW caption, and
            // ChangeTowerOnPage replaces both right after Init.
            Image_Logo = new AnimatedEntity("Artwork\\Towers\\ARROW NORMAL", depth - 0.1f);
            Image_Logo.origin = Vector2.Zero;
            Image_Logo.position = position + new Vector2(10, 10);
            // The scale is chosen so the logo is drawn 70 by 70 pixels regardless of its texture
            // size.
            Image_Logo.scale2D = new Vector2(70f / Image_Logo.boundingBox.Width, 70f / Image_Logo.boundingBox.Height);
            Images.Add(Image_Logo);

            Text_Name = new FloatingText(FloatingText.Alignment.MIDDLE,
                new Rectangle((int)Image_Logo.position.X + (int)(Image_Logo.boundingBox.Width * Image_Logo.scale2D.X) + 10,
                              (int)Image_Logo.position.Y, 118, 75), Game1.font_Sketch, Color.Black, depth - 0.1f, 1);
            Texts.Add(Text_Name);
            Text_Name.Text = "ARROW";

            Image_Ground = new AnimatedEntity("Artwork\\Buttons\\Index\\ground", depth - 0.1f);
            Image_Ground.position = new Vector2(Image_Logo.position.X + (int)(Image_Logo.boundingBox.Width * Image_Logo.scale2D.X) + 20,
                                                Image_Logo.position.Y + (int)(Image_Logo.boundingBox.Height * Image_Logo.scale2D.Y) - Image_Ground.boundingBox.Height);
            Images.Add(Image_Ground);

            Image_Flying = new AnimatedEntity("Artwork\\Buttons\\Index\\feather", depth - 0.1f);
            Image_Flying.position = new Vector2(Image_Ground.position.X + Image_Ground.boundingBox.Width + 10,
                                                Image_Ground.position.Y);
            Images.Add(Image_Flying);

            #region BARS STUFF
            //ICONS
            float iconScale = 0.75f;
            // Stat icons are drawn at three quarters of their current scale. Each icon below the
            // first is offset by the previous icon's bounding-box height times iconScale, plus a 5
            // pixel gap.
            Image_DMG = new AnimatedEntity("Artwork\\Buttons\\Index\\sword", depth - 0.1f);
            Image_DMG.scale *= iconScale;
            Image_DMG.position = new Vector2(position.X + 10,
                                                (Image_Logo.position.Y + (int)((Image_Logo.boundingBox.Height * iconScale) * Image_Logo.scale2D.Y)) + 25);
            Images.Add(Image_DMG);

            Image_COST = new AnimatedEntity("Artwork\\Buttons\\Index\\money", depth - 0.1f);
            Image_COST.scale *= iconScale;
            Image_COST.position = new Vector2(Image_DMG.position.X,
                                                Image_DMG.position.Y + (Image_DMG.boundingBox.Height * iconScale) + 5);
            Images.Add(Image_COST);

            Image_RNG = new AnimatedEntity("Artwork\\Buttons\\Index\\radius", depth - 0.1f);
            Image_RNG.scale *= iconScale;
            Image_RNG.position = new Vector2(Image_COST.position.X,
                                                Image_COST.position.Y + (Image_COST.boundingBox.Height * iconScale) + 5);
            Images.Add(Image_RNG);

            Image_SPD = new AnimatedEntity("Artwork\\Buttons\\Index\\speed", depth - 0.1f);
            Image_SPD.scale *= iconScale;
            Image_SPD.position = new Vector2(Image_RNG.position.X,
                                                Image_RNG.position.Y + (Image_RNG.boundingBox.Height * iconScale) + 5);
            Images.Add(Image_SPD);

            // Starts with the ground sprite. ChangeTowerOnPage swaps it to the flame or ice sprite
            // for fire and ice towers and hides it for any other element.
            Image_UDMG = new AnimatedEntity("Artwork\\Buttons\\Index\\ground", depth - 0.1f);
            Image_UDMG.scale *= iconScale;
            Image_UDMG.position = new Vector2(Image_SPD.position.X,
                                                Image_SPD.position.Y + (Image_SPD.boundingBox.Height * iconScale) + 5);
            Images.Add(Image_UDMG);

            Image_UDUR = new AnimatedEntity("Artwork\\Buttons\\Index\\clock", depth - 0.1f);
            Image_UDUR.scale *= iconScale;
            Image_UDUR.position = new Vector2(Image_UDMG.position.X,
                                                Image_UDMG.position.Y + (Image_UDMG.boundingBox.Height * iconScale) + 5);
            Images.Add(Image_UDUR);

            //BARS
            BAR_DMG = new Page_Bar(depth - 0.1f, (int)(0f / MAX_DMG * 100), new Vector2((Image_DMG.position.X + Image_DMG.boundingBox.Width + 10), Image_DMG.position.Y + 3));
            // Bars start with a zero fill and sit 10 pixels to the right of their icon and 3
            // pixels lower. Each bar, its fill image and its text join the page lists so they are
            // hidden and disposed together.
            Images.Add(BAR_DMG);
            Images.Add(BAR_DMG.Fill);
            Texts.Add(BAR_DMG.Text);

            BAR_COST = new Page_Bar(depth - 0.1f, (int)(0f / MAX_COST * 100), new Vector2((Image_COST.position.X + Image_COST.boundingBox.Width + 10), Image_COST.position.Y + 3));
            Images.Add(BAR_COST);
            Images.Add(BAR_COST.Fill);
            Texts.Add(BAR_COST.Text);

            BAR_RNG = new Page_Bar(depth - 0.1f, (int)(0f / MAX_RNG * 100), new Vector2((Image_RNG.position.X + Image_RNG.boundingBox.Width + 10), Image_RNG.position.Y + 3));
            Images.Add(BAR_RNG);
            Images.Add(BAR_RNG.Fill);
            Texts.Add(BAR_RNG.Text);

            BAR_SPD = new Page_Bar(depth - 0.1f, (int)(0f / MAX_FIRERATE * 100), new Vector2((Image_SPD.position.X + Image_SPD.boundingBox.Width + 10), Image_SPD.position.Y + 3));
            Images.Add(BAR_SPD);
            Images.Add(BAR_SPD.Fill);
            Texts.Add(BAR_SPD.Text);

            BAR_UDMG = new Page_Bar(depth - 0.1f, (int)(0 / MAX_UDMG_FIRE * 100), new Vector2((Image_UDMG.position.X + Image_UDMG.boundingBox.Width + 10), Image_UDMG.position.Y + 3));
            Images.Add(BAR_UDMG);
            Images.Add(BAR_UDMG.Fill);
            Texts.Add(BAR_UDMG.Text);

            BAR_UDUR = new Page_Bar(depth - 0.1f, (int)(0f / MAX_UDUR * 100), new Vector2((Image_UDUR.position.X + Image_UDUR.boundingBox.Width + 10), Image_UDUR.position.Y + 3));
            Images.Add(BAR_UDUR);
            Images.Add(BAR_UDUR.Fill);
            Texts.Add(BAR_UDUR.Text);

            // All elements begin hidden and transparent. ChangeTowerOnPage later sets Visible only
            // on the target markers, the effect bars and their icons.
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
            #endregion
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Points the page at another tower: fetches its data for the element, type and level,
        /// swaps the logo sprite, and recomputes the caption, markers and bars. The sprite is
        /// swapped even when GetTowerData returns null, but the caption, markers and bars then keep
        /// their old values.
        /// </summary>
        public void ChangeTowerOnPage(TowerType type, TowerElement element, int lvl)
        {
            _TowerType = type;
            _TowerElement = element;
            _TowerLevel = lvl;

            global::GameMaterial.Entities.Towers.DTower e = new TowerManager().GetTowerData(element, type, lvl);

            switch (_TowerType)
            {
                case TowerType.WALL:
                    // Sprite paths join the type with the upper-cased element name, so a fire
                    // cannon loads Artwork\Towers\CANNON FIRE.
                    Image_Logo.ChangeSprite("Artwork\\Towers\\WALL " + element.ToString().ToUpper(), 6, 1, 0, depth - 0.1f);
                    break;
                case TowerType.ARROW:
                    Image_Logo.ChangeSprite("Artwork\\Towers\\ARROW " + element.ToString().ToUpper(), 1, 1, 0, depth - 0.1f);
                    break;
                case TowerType.CANNON:
                    Image_Logo.ChangeSprite("Artwork\\Towers\\CANNON " + element.ToString().ToUpper(), 1, 1, 0, depth - 0.1f);
                    break;
                case TowerType.SONIC:
                    Image_Logo.ChangeSprite("Artwork\\Towers\\SONIC " + element.ToString().ToUpper(), 1, 1, 0, depth - 0.1f);
                    break;
                case TowerType.ANTIAIR:
                    Image_Logo.ChangeSprite("Artwork\\Towers\\ANTIAIR " + element.ToString().ToUpper(), 1, 1, 0, depth - 0.1f);
                    break;
            }

            // Playback is stopped on frame 0 for every type, so the logo is a still image of the
            // sprite's first frame.
            Image_Logo.SetPlayState(AnimatedEntity.AnimationState.STOP);
            Image_Logo.currentFrame = 0;

            if (e != null)
            {
                Image_Logo.scale2D = new Vector2(70f / Image_Logo.boundingBox.Width, 70f / Image_Logo.boundingBox.Height);
                // The caption combines the type and level, for example CANNON L:2.
                Text_Name.Text = e.type.ToString() + " L:" + lvl.ToString();

                // ANTIAIR shows only the flying marker, SONIC shows both markers, and every other
                // type shows only the ground marker.
                if (e.type == TowerType.ANTIAIR)
                {
                    Image_Ground.Visible = false;
                    Image_Flying.Visible = true;
                }
                else if (e.type == TowerType.SONIC)
                {
                    Image_Ground.Visible = true;
                    Image_Flying.Visible = true;
                }
                else
                {
                    Image_Flying.Visible = false;
                    Image_Ground.Visible = true;
                }

                // Fills are truncated percentages of the table maxima: damage 15 against a MAX_DMG
                // of 40 gives (int)37.5 = 37.
                BAR_DMG.RecalculateFill((int)((float)e.stats.damage / (float)MAX_DMG * 100), e.stats.damage.ToString());
                BAR_COST.RecalculateFill((int)(e.stats.cost / MAX_COST * 100), e.stats.cost.ToString());
                BAR_RNG.RecalculateFill((int)((float)e.stats.range / (float)MAX_RNG * 100), e.stats.range.ToString());
                // Fire rate is inverted so that a smaller rate gives a fuller bar. With MIN 20,
                // MAX 120 and a rate of 45, the fill is 100 - 25 = 75. The smallest rate fills 100
                // and the largest fills 0, while walls get an empty bar reading 0.
                if (e.type != TowerType.WALL)
                {
                    BAR_SPD.RecalculateFill((int)(100 - ((e.stats.fireRate - MIN_FIRERATE) / (float)(MAX_FIRERATE - MIN_FIRERATE) * 100)), e.stats.fireRate.ToString());
                }
                else
                {
                    BAR_SPD.RecalculateFill(0, "0");
                }

                // Only fire and ice towers show the effect bars, their fills, texts and icons; for
                // any other element all of them are hidden.
                if (e.element == TowerElement.FIRE || e.element == TowerElement.ICE)
                {
                    BAR_UDMG.Visible = true;
                    BAR_UDMG.Fill.Visible = true;
                    BAR_UDMG.Text.Visible = true;
                    BAR_UDUR.Visible = true;
                    BAR_UDUR.Fill.Visible = true;
                    BAR_UDUR.Text.Visible = true;
                    Image_UDMG.Visible = true;
                    Image_UDUR.Visible = true;
                    Image_UDUR.Visible = true;

                    // Ice uDamage is negated before dividing, matching how MAX_UDMG_ICE was built.
                    // Its text is the raw value times 100 with a percent sign, so -0.25 against a
                    // maximum of 0.5 fills 50 and reads -25%.
                    if (e.element == TowerElement.ICE)
                    {
                        BAR_UDMG.RecalculateFill((int)(((e.stats.uDamage * -1f) / MAX_UDMG_ICE) * 100), (e.stats.uDamage * 100).ToString()+"%");
                    }
                    else
                    {
                        BAR_UDMG.RecalculateFill((int)((e.stats.uDamage / MAX_UDMG_FIRE) * 100), e.stats.uDamage.ToString());
                    }

                    // Effect duration is scaled against one maximum taken over every tower,
                    // whatever its element.
                    BAR_UDUR.RecalculateFill((int)(((float)e.stats.uDuration / (float)MAX_UDUR) * 100), e.stats.uDuration.ToString());

                    if (e.element == TowerElement.FIRE)
                    {
                        Image_UDMG.ChangeSprite("Artwork\\Buttons\\Index\\flame", 1, 1, 0, depth - 0.1f);
                    }
                    else
                    {
                        Image_UDMG.ChangeSprite("Artwork\\Buttons\\Index\\ice", 1, 1, 0, depth - 0.1f);
                    }
                }
                else
                {
                    BAR_UDMG.Visible = false;
                    BAR_UDMG.Fill.Visible = false;
                    BAR_UDMG.Text.Visible = false;
                    BAR_UDUR.Visible = false;
                    BAR_UDUR.Fill.Visible = false;
                    BAR_UDUR.Text.Visible = false;
                    Image_UDMG.Visible = false;
                    Image_UDUR.Visible = false;
                }
            }
        }

        /// <summary>
        /// Loads the tower table, then scans every entry, raising each maximum and lowering
        /// MIN_FIRERATE. Zero fire rates are skipped for the minimum so they cannot pull it to 0.
        /// Effect damage maxima are kept per element, and ice values are negated first.
        /// </summary>
        private void LoadMaxData()
        {
            TowerDictionary tempDictInstance = new TowerDictionary();
            tempDictInstance.LoadData();

            foreach (global::GameMaterial.Entities.Towers.DTower t in TowerDictionary.Dictionary_Tower)
            {
                if (t.stats.damage > MAX_DMG) { MAX_DMG = t.stats.damage; }
                if (t.stats.cost > MAX_COST) { MAX_COST = t.stats.cost; }
                if (t.stats.range > MAX_RNG) { MAX_RNG = t.stats.range; }
                if (t.stats.fireRate > MAX_FIRERATE) { MAX_FIRERATE = t.stats.fireRate; }
                if (t.stats.fireRate < MIN_FIRERATE && t.stats.fireRate!=0) { MIN_FIRERATE = t.stats.fireRate; }
                if (t.stats.uDuration > MAX_UDUR) { MAX_UDUR = t.stats.uDuration; }
                if (t.element == TowerElement.FIRE)
                {
                    if (t.stats.uDamage > MAX_UDMG_FIRE) { MAX_UDMG_FIRE = t.stats.uDamage; }
                }
                else if (t.element == TowerElement.ICE)
                {
                    if (t.stats.uDamage * -1f > MAX_UDMG_ICE) { MAX_UDMG_ICE = t.stats.uDamage * -1f; }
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
