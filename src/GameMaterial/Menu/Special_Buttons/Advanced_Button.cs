/*
 * Builds one upgrade choice in the tower menu: a two-state button that carries a tower type and
 * element, a sprite of that tower and eight text labels for its stats. The constructor lays out
 * the labels and leaves everything hidden. The owning menu then calls SetNewData to fill in a
 * tower's figures and SetEnabledTo to show or hide the button, its labels and its sprite together.
 * The fields available and validToPress are only stored here; TowerMenu sets them to decide which
 * choices are shown and how they are tinted.
 */
using Microsoft.Xna.Framework;
using Graphics.Display;
using Graphics.Display.Buttons;

using Graphics.Animation;
using GameMaterial.Entities.Towers;

namespace GameMaterial.Menu.Special_Buttons
{
    public class Advanced_Button : Button
    {
        public FloatingText name;
        public FloatingText level;
        public FloatingText cost;
        public FloatingText dmg;
        public FloatingText spd;
        public FloatingText rng;
        public FloatingText uDmg;
        public FloatingText uDur;

        public AnimatedEntity towerImage;

        public Tower.TowerType type;
        public Tower.TowerElement element;
        public bool available;
        /// <summary>
        /// Starts true, so a new button counts as pressable until the menu marks it otherwise.
        /// </summary>
        public bool validToPress = true;

        public Advanced_Button(string _ID, Vector2 _pos, Tower.TowerType _type, Tower.TowerElement _ele)
            : base(_ID, "Artwork\\Buttons\\InGame\\Tower Creation\\Advanced", _pos, 1, 2, 0.04f)
        {
            //Apply data to button
            type = _type;
            element = _ele;
            position = _pos;

            //Create indfividual floating texts for the tower
            Rectangle floatingPosition = new Rectangle((int)_pos.X + 96, (int)_pos.Y + 16, 35, 9);
            // Labels sit on a grid with columns 91 pixels apart and rows 15 pixels apart. For a
            // button at (6, 407), cost is at (102, 423), range at (193, 423), upgrade damage at
            // (193, 438), damage at (102, 438), speed at (102, 453) and upgrade duration at (193,
            // 453).
            cost = new FloatingText(FloatingText.Alignment.LEFT, floatingPosition, Doodle_Defense.Game1.font_Sketch,
                Color.Black, 0.02f, 0.8f);

            floatingPosition.X += 91;
            rng = new FloatingText(FloatingText.Alignment.LEFT, floatingPosition, Doodle_Defense.Game1.font_Sketch,
                Color.Black, 0.02f, 0.8f);

            floatingPosition.Y += 15;
            uDmg = new FloatingText(FloatingText.Alignment.LEFT, floatingPosition, Doodle_Defense.Game1.font_Sketch,
                Color.Black, 0.02f, 0.8f);

            floatingPosition.X -= 91;
            dmg = new FloatingText(FloatingText.Alignment.LEFT, floatingPosition, Doodle_Defense.Game1.font_Sketch,
                Color.Black, 0.02f, 0.8f);

            floatingPosition.Y += 15;
            spd = new FloatingText(FloatingText.Alignment.LEFT, floatingPosition, Doodle_Defense.Game1.font_Sketch,
                Color.Black, 0.02f, 0.8f);
            floatingPosition.X += 91;
            uDur = new FloatingText(FloatingText.Alignment.LEFT, floatingPosition, Doodle_Defense.Game1.font_Sketch,
                Color.Black, 0.02f, 0.8f);

            //Name
            floatingPosition.X = (int)_pos.X + 6; floatingPosition.Y = (int)_pos.Y + 2;
            floatingPosition.Width = 120;
            name = new FloatingText(FloatingText.Alignment.MIDDLE, floatingPosition, Doodle_Defense.Game1.font_Sketch,
                Color.Black, 0.02f, 0.8f);

            // The level label sits on the same strip as the name but 175 pixels further right and
            // back at the button's top edge, so for a button at x 6 it starts at x 187, y 407.
            floatingPosition.Y -= 2; floatingPosition.X += 175;
            floatingPosition.Width = 20;
            level = new FloatingText(FloatingText.Alignment.LEFT, floatingPosition, Doodle_Defense.Game1.font_Sketch,
                Color.Black, 0.02f, 0.8f);

            level.scale = 0.8f;




            this.towerImage = new AnimatedEntity("Artwork\\Towers\\" + _type + " " + _ele, 0.03f);
            this.towerImage.position = new Vector2((int)_pos.X + 8, (int)_pos.Y + 21);
            this.towerImage.curColor = this.towerImage.fullColor;
            this.towerImage.scale = 0.8f;
            this.curColor = fullColor;

            //Turn off the button
            this.Visible = false;
            this.Enabled = false;

        }



        /// <summary>
        /// Leaves available, validToPress and curColor untouched, so any tint the menu chose for
        /// this button survives the call.
        /// </summary>
        public void SetEnabledTo(bool enabled)
        {
            this.Enabled = enabled;
            this.Visible = enabled;

            this.cost.Visible = enabled;
            this.rng.Visible = enabled;
            this.uDur.Visible = enabled;
            this.uDmg.Visible = enabled;
            this.level.Visible = enabled;

            this.dmg.Visible = enabled;
            this.spd.Visible = enabled;
            this.name.Visible = enabled;

            this.towerImage.Visible = enabled;
        }

        /// <summary>
        /// The name label shows the tower's element rather than its type, and the sprite path uses
        /// this button's stored element, so the menu assigns element before calling this. Speed is
        /// fireRate divided by 30 with one decimal, so a fireRate of 45 shows as 1.5.
        /// </summary>
        public void SetNewData(DTower t)
        {
            this.name.Text = t.element.ToString();

            this.level.Text = t.level.ToString();
            this.cost.Text = t.stats.cost.ToString();
            this.dmg.Text = t.stats.damage.ToString();
            this.spd.Text = (t.stats.fireRate / 30f).ToString("f1");
            this.rng.Text = t.stats.range.ToString();
            this.uDur.Text = t.stats.uDuration.ToString();
            this.uDmg.Text = t.stats.uDamage.ToString();

            this.towerImage.ChangeSprite("Artwork\\Towers\\" + t.type + " " + this.element, 1, 1, 1, 0.03f, false);
        }



    }
}
