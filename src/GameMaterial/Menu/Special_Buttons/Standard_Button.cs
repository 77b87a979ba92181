/*
 * Builds one button of the new-tower menu: a button tied to a tower type and element, with a small
 * tower sprite and labels for name, cost, damage and speed. The constructor lays these out and
 * hides them. SetEnabledTo then shows or hides the whole group and records the result in
 * available, while the menu fills in the label texts.
 */
using Microsoft.Xna.Framework;
using Graphics.Display;
using Graphics.Display.Buttons;
using Graphics.Animation;

using GameMaterial.Entities.Towers;

namespace GameMaterial.Menu.Special_Buttons
{
    //Thsi is the class of the Basic buttons in the creation menu
    public class Standard_Button : Button
    {
        public FloatingText cost;
        public FloatingText dmg;
        public FloatingText spd;
        public Tower.TowerElement element;
        public Tower.TowerType type;
        public bool available;

        public AnimatedEntity towerImage;
        
        public FloatingText name;

        public Standard_Button(string _ID, Vector2 _pos, Tower.TowerType _type, Tower.TowerElement _element)
            : base(_ID, "Artwork\\Buttons\\InGame\\Tower Creation\\Basic", _pos, 1, 2, 0.04f)
        {
            //Create individual floating texts of the text
            Rectangle floatingPosition = new Rectangle((int)_pos.X + 96, (int)_pos.Y + 18, 30, 9);
            // The stats stack in one column 15 pixels apart; for a button at (8, 407), cost is at
            // (104, 425), damage at (104, 440) and speed at (104, 455).
            cost = new FloatingText(FloatingText.Alignment.LEFT, floatingPosition, Doodle_Defense.Game1.font_Sketch,
                Color.Black, 0.02f, 0.8f);

            floatingPosition.Y += 15;
            dmg = new FloatingText(FloatingText.Alignment.LEFT, floatingPosition, Doodle_Defense.Game1.font_Sketch,
                Color.Black, 0.02f, 0.8f);

            floatingPosition.Y += 15;
            spd = new FloatingText(FloatingText.Alignment.LEFT, floatingPosition, Doodle_Defense.Game1.font_Sketch,
                Color.Black, 0.02f, 0.8f);


            //Name
            floatingPosition.X = (int)_pos.X + 5; floatingPosition.Y = (int)_pos.Y + 2;
            // The name box is sized from the inherited boundingBox, so it follows the button's own
            // dimensions, 10 pixels narrower.
            floatingPosition.Width = boundingBox.Width - 10; floatingPosition.Height = boundingBox.Height;
            name = new FloatingText(FloatingText.Alignment.MIDDLE, floatingPosition, Doodle_Defense.Game1.font_Sketch,
                Color.Black, 0.02f, 0.8f);


            //Create Animation of the Tower 
            if (_type == Tower.TowerType.WALL)
            {
                // Walls always load this one fixed sprite sheet, with their own frame arguments,
                // whatever element is passed; other types build the path from type and element.
                towerImage = new AnimatedEntity("Artwork\\Towers\\WALL NORMAL", 6, 1, 0, 0.03f);
            }
            else { this.towerImage = new AnimatedEntity("Artwork\\Towers\\" + _type + " " + _element, 0.03f); }
            this.towerImage.position = new Vector2((int)_pos.X + 8, (int)_pos.Y + 21);
            this.towerImage.curColor = this.towerImage.fullColor;
            this.towerImage.scale = 0.8f;

            type = _type;
            element = _element;
            curColor = fullColor;
            //Turn off the button and its texts

            this.Enabled = false;
            this.Visible = false;
        }

        public void SetEnabledTo(bool enabled)
        {
            this.available = enabled;
            this.Enabled = enabled;
            this.Visible = enabled;
            cost.Visible = enabled;
            dmg.Visible = enabled;
            spd.Visible = enabled;
            name.Visible = enabled;

            this.towerImage.Visible = enabled;

            // Besides being hidden, a disabled button is tinted fully transparent; enabling it
            // restores full colour.
            if (enabled)
            {
                this.curColor = fullColor;
            }
            else { this.curColor = Color.Transparent; }

        }



    }
}
