/*
 * Drives the in-game tower panel, an animated sprite that owns five creation buttons, three
 * upgrade buttons, a sell button with its amount label, an exit button and a title.
 * ChangeMenuState is the single entry point: it records the state, shows or hides each group,
 * refreshes prices and tints, and sets the static isOpen flag. The upgrade states first call
 * LoadUpAdvancedButtonsData, which reads the stored menuState, so that field must already be
 * assigned. Every state other than OFF reads LevelLoader.LevelLoader.LoadedLevel. Prices come from
 * GameController.towerManager, which must exist before the menu is constructed.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Graphics.Animation;
using Graphics.Display;
using Graphics.Display.Buttons;

using GameMaterial.LevelLoader;
using GameMaterial.Entities.Towers;
using GameMaterial.Menu.Special_Buttons;

namespace GameMaterial.Menu
{
    class TowerMenu : AnimatedEntity
    {
        /// <summary>
        /// OFF hides everything and BASIC_CREATION offers new towers. WALL_UPGRADE prices the other
        /// towers less a wall's cost. INITIAL_UPGRADE offers one element per upgrade button, and
        /// FINAL_UPGRADES offers levels 1 to 3 within one element.
        /// </summary>
        public enum MenuState
        {
            OFF,
            BASIC_CREATION,
            WALL_UPGRADE,
            INITIAL_UPGRADE,
            FINAL_UPGRADES,
        }


        public MenuState menuState;

        public Button sellButton;
        public FloatingText sellAmount;
        public Button exitButton;
        /// <summary>
        /// Because it is static, any code can check whether the menu is open; it mirrors Enabled
        /// after each ChangeMenuState, so it is true in every state except OFF.
        /// </summary>
        public static bool isOpen;

        public FloatingText menuTitle;

        /// <summary>
        /// These capacities, 5 and 3, also fix how many buttons the constructor creates, since its
        /// loops run up to Capacity while adding.
        /// </summary>
        public List<Standard_Button> standardButtons = new List<Standard_Button>(5);
        public List<Advanced_Button> advancedButtons = new List<Advanced_Button>(3);


        /// <summary>
        /// Lays out all child controls relative to the panel's position, fills the creation buttons
        /// with level-0 figures, and ends by switching to OFF so every part starts hidden; the
        /// type, element and level passed in that call are not read in OFF.
        /// </summary>
        public TowerMenu() : base("Artwork\\Buttons\\InGame\\Tower Creation\\Menu_TowerCreation", 0.05f)
        {


            position = new Vector2(0, 378);
            boundingBox.X = 0;
            boundingBox.Y = 400;
            this.curColor = this.fullColor;
            isOpen = false;

            // The first button's origin is 8 pixels in and 29 pixels down from the panel, which
            // gives (8, 407).
            Vector2 posButton = new Vector2(this.position.X + 8, this.position.Y + 7 + 22);



            //Create Basic buttons
            for (int i = 0; i < this.standardButtons.Capacity; i++)
            {

                // Button i gets the tower type with enum value i, so the buttons follow the
                // TowerType order; steps of 149 pixels place them at x 8, 157, 306, 455 and 604.
                standardButtons.Add(new Standard_Button(i.ToString(), posButton, (Tower.TowerType)i, Tower.TowerElement.NORMAL));
                posButton.X += 149;

            }

            DTower tw = new DTower();
            for (int i = 0; i < this.standardButtons.Count; i++)
            {
                // The labels start with each type's level-0 NORMAL figures; BASIC_CREATION later
                // replaces the cost with the surcharged price.
                tw = GameController.towerManager.GetTowerData(Tower.TowerElement.NORMAL, standardButtons[i].type, 0);
                standardButtons[i].name.Text = tw.type.ToString();
                standardButtons[i].cost.Text = tw.stats.cost.ToString();
                standardButtons[i].dmg.Text = tw.stats.damage.ToString();
                standardButtons[i].spd.Text = (tw.stats.fireRate / 30f).ToString("f1");
            }

            //Create sell button
            sellButton = new Button("Sell", "Artwork\\Buttons\\InGame\\Tower Creation\\Sell", new Vector2(745, 407), 2, 1, 0.04f);
            sellButton.curColor = sellButton.fullColor;



            //Create Advanced buttons
            posButton.X = position.X + 6;
            // The upgrade buttons share the row at y 407 and sit 243 pixels apart, at x 6, 249 and
            // 492; LoadUpAdvancedButtonsData reassigns their type and element for every button it
            // makes available.
            posButton.Y = position.Y + 7 + 22;
            for (int i = 0; i < this.advancedButtons.Capacity; i++)
            {

                advancedButtons.Add(new Advanced_Button(i.ToString(), posButton, (Tower.TowerType)i, Tower.TowerElement.NORMAL));
                posButton.X += 243;

            }

            //sell amount floating text
            Rectangle floatingPosition = new Rectangle(sellButton.boundingBox.X, sellButton.boundingBox.Y + sellButton.boundingBox.Height - 22,
                sellButton.boundingBox.Width, 20);
            // The amount label covers a 20-pixel strip near the foot of the sell button, across
            // its full width, at a depth one hundredth below the button's.
            sellAmount = new FloatingText(FloatingText.Alignment.MIDDLE, floatingPosition, Doodle_Defense.Game1.font_Sketch,
                Color.Green, sellButton.depth - 0.01f, 0.9f);

            //Create exit button

            exitButton = new Button("EXIT", "Artwork\\Buttons\\InGame\\Tower Creation\\Exit",
               new Vector2(737, 357), 1, 2, 0.03f);

            //menutitle
            menuTitle = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(128, 382, 121, 27), Doodle_Defense.Game1.font_Sketch,
                Color.Black, depth - 0.01f, 1);

            //Close all buttons
            ChangeMenuState(MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
        }

        /// <summary>
        /// Puts the panel into a state and refreshes what it shows. _type, _ele and curLvlTwr are
        /// read only by the two upgrade states, where they give the tower being upgraded, its
        /// element and its current level.
        /// </summary>
        public void ChangeMenuState(MenuState _menuState, Tower.TowerType _type, Tower.TowerElement _ele, int curLvlTwr)
        {
            menuState = _menuState;

            switch (menuState)
            {
                case MenuState.OFF:
                    this.Enabled = false;
                    this.Visible = false;

                    foreach (Standard_Button sb in standardButtons)
                    {
                        sb.SetEnabledTo(false);
                    }

                    foreach (Advanced_Button ab in advancedButtons)
                    {
                        ab.SetEnabledTo(false);
                    }

                    sellAmount.Visible = false;
                    this.sellButton.Enabled = false;
                    this.sellButton.Visible = false;

                    this.exitButton.Visible = this.exitButton.Enabled = false;

                    this.curColor = Color.White;

                    this.menuTitle.Text = "";
                    this.menuTitle.Visible = false;

                    break;



                case MenuState.BASIC_CREATION:
                    this.Enabled = true;
                    this.Visible = true;

                    

                    //switch enablity on basic buttons
                    foreach (Standard_Button sb in standardButtons)
                    {
                        // A button is shown only if the level allows both its element and its
                        // type. Its price adds a surcharge for each tower of that type already
                        // built: a base cost of 50, with 2 built and a charge of 10, gives 70.
                        if (IsButtonAvailable(sb.element, sb.type))
                        {
                            sb.SetEnabledTo(true);
                            DTower dt = GameController.towerManager.GetTowerData(sb.element, sb.type, 0);
                            sb.cost.Text = (dt.stats.cost + GameController.towerManager.
                                tower_counts[(int)sb.type] * GameController.towerManager.repetitionCharge).ToString();
                        }
                        else
                        {
                            sb.SetEnabledTo(false);
                        }

                    }

                    //Turn off sell button
                    sellAmount.Visible = false;
                    this.sellButton.Enabled = false;
                    this.sellButton.Visible = false;

                    //Turn on Exit button
                    this.exitButton.Visible = this.exitButton.Enabled = true;

                    this.curColor = Color.White;


                    menuTitle.Text = "New Tower";
                    menuTitle.Visible = true;

                    break;


                case MenuState.WALL_UPGRADE:
                    this.Enabled = true;
                    this.Visible = true;

                    // This wall's level-0 cost is taken off every price in this state, so with the
                    // numbers above and a wall costing 20, the button shows 50.
                    DTower d = GameController.towerManager.GetTowerData(Tower.TowerElement.NORMAL, Tower.TowerType.WALL, 0);

                    DTower dt2;
                    //switch enablity on basic buttons
                    for (int i = 0; i < standardButtons.Count - 1; i++)//-1 because the last button is a wall
                    {
                        // This loop stops before the last button, and it does not touch the
                        // upgrade buttons, so those keep the state left by the previous call.
                        if (IsButtonAvailable(standardButtons[i].element, standardButtons[i].type))
                        {

                            dt2 = GameController.towerManager.GetTowerData(standardButtons[i].element, standardButtons[i].type, 0);
                            standardButtons[i].SetEnabledTo(true);
                            standardButtons[i].cost.Text =
                                (dt2.stats.cost + GameController.towerManager.
                                tower_counts[(int)standardButtons[i].type] * GameController.towerManager.repetitionCharge - d.stats.cost).ToString();
                        }
                        else
                        {
                            standardButtons[i].SetEnabledTo(false);
                        }

                    }

                    // Selling is offered only when the loaded level allows it.
                    if (LevelLoader.LevelLoader.LoadedLevel.Sell)
                    {
                        //Turn ON sell button
                        this.sellAmount.Visible = true;
                        this.sellButton.Enabled = true;
                        this.sellButton.Visible = true;
                    }
                    //Turn on Exit button
                    this.exitButton.Visible = this.exitButton.Enabled = true;

                    this.curColor = Color.White;

                    menuTitle.Text = "Wall Upgrade";
                    menuTitle.Visible = true;

                    break;

                // LoadUpAdvancedButtonsData switches on the menuState field, not on an argument,
                // so it works only because menuState was assigned at the top of this method.
                case MenuState.INITIAL_UPGRADE:
                    //Load up the values of advanced buttons 
                    LoadUpAdvancedButtonsData(_ele, _type, curLvlTwr);

                    this.Enabled = true;
                    this.Visible = true;

                    //Turn ON the buttons


                    foreach (Advanced_Button ab in advancedButtons)
                    {
                        // LoadUpAdvancedButtonsData has just set available; choices that are not
                        // available are hidden, marked not pressable and tinted transparent.
                        if (ab.available == true)
                        {
                            ab.SetEnabledTo(true);
                            ab.validToPress = true;
                            ab.curColor = ab.fullColor;
                        }
                        else
                        {
                            ab.SetEnabledTo(false);
                            ab.validToPress = false;
                            ab.curColor = Color.Transparent;

                        }

                    }



                    this.curColor = this.fullColor;

                    if (LevelLoader.LevelLoader.LoadedLevel.Sell)
                    {
                        //Turn ON sell button
                        this.sellAmount.Visible = true;
                        this.sellButton.Enabled = true;
                        this.sellButton.Visible = true;
                    }
                    //Turn on Exit button
                    this.exitButton.Visible = this.exitButton.Enabled = true;


                    // This tint is the panel's final colour in this state; it replaces the full
                    // colour set a few lines earlier.
                    this.curColor = new Color(219, 149, 109, 255);

                    menuTitle.Text = "Basic Upgrade";
                    menuTitle.Visible = true;

                    break;



                case MenuState.FINAL_UPGRADES:
                    //Load up the values of advanced buttons 
                    LoadUpAdvancedButtonsData(_ele, _type, curLvlTwr);

                    this.curColor = this.fullColor;

                    this.Enabled = true;
                    this.Visible = true;

                    //Turn ON the buttons

                    foreach (Advanced_Button ab in advancedButtons)
                    {
                        // SetEnabledTo keeps each button's validToPress and tint, so the yellow,
                        // full-colour and tomato marks chosen by LoadUpAdvancedButtonsData stay
                        // visible.
                        if (ab.available)
                        {
                            ab.SetEnabledTo(true);
                        }
                        else
                        {
                            ab.SetEnabledTo(false);
                        }
                    }


                    if (LevelLoader.LevelLoader.LoadedLevel.Sell)
                    {
                        //Turn ON sell button
                        this.sellAmount.Visible = true;
                        this.sellButton.Enabled = true;
                        this.sellButton.Visible = true;
                    }
                    //Turn on Exit button
                    this.exitButton.Visible = this.exitButton.Enabled = true;


                    menuTitle.Visible = true;

                    // Any element other than NORMAL and FIRE gets the ice tint and title.
                    if (_ele == Tower.TowerElement.NORMAL)
                    {
                        this.curColor = new Color(188, 188, 188, 255);
                        menuTitle.Text = "Normal Upgrade";
                    }
                    else if (_ele == Tower.TowerElement.FIRE)
                    {
                        this.curColor = new Color(255, 160, 122, 255);
                        menuTitle.Text = "Fire Upgrade";
                    }
                    else
                    {
                        this.curColor = new Color(173, 216, 230, 255);
                        menuTitle.Text = "Ice Upgrade";

                    }

                    break;

            }


            // This is false after OFF and true after each of the other four states.
            isOpen = this.Enabled;
        }



        /// <summary>
        /// Fills the three upgrade buttons for the current menuState and decides which ones are
        /// available; in any other state it changes nothing.
        /// </summary>
        public void LoadUpAdvancedButtonsData(Tower.TowerElement _ele, Tower.TowerType _type, int _curLvlTower)
        {
            DTower t = new DTower();

            switch (menuState)
            {
                #region INITIAL UPGRADE
                case MenuState.INITIAL_UPGRADE:


                    for (int i = 0; i < advancedButtons.Count; i++)
                    {

                        // When the level forbids initial upgrades, every button is marked
                        // unavailable, so ChangeMenuState hides all three.
                        if (!LevelLoader.LevelLoader.LoadedLevel.CanInitialUpgrade)
                        {
                            advancedButtons[i].available = false;
                            continue;
                        }

                        advancedButtons[i].type = _type;//Mandatory assigment. Need to know what type of upgrade is
                        // Button i offers the element with enum value i, so the three buttons
                        // cover the first three TowerElement values, each at level 1 of the tower
                        // type being upgraded.
                        advancedButtons[i].element = (Tower.TowerElement)i;


                        // FIRE and ICE each need their own level flag; any other element is always
                        // offered.
                        if (advancedButtons[i].element == Tower.TowerElement.FIRE)
                        {
                            if (LevelLoader.LevelLoader.LoadedLevel.Fire)
                            {
                                advancedButtons[i].available = true;
                                t = GameController.towerManager.GetTowerData(advancedButtons[i].element, advancedButtons[i].type, 1);
                                advancedButtons[i].SetNewData(t);
                            }
                            else { advancedButtons[i].available = false; }
                        }
                        else if (advancedButtons[i].element == Tower.TowerElement.ICE)
                        {
                            if (LevelLoader.LevelLoader.LoadedLevel.Ice)
                            {
                                advancedButtons[i].available = true;
                                t = GameController.towerManager.GetTowerData(advancedButtons[i].element, advancedButtons[i].type, 1);
                                advancedButtons[i].SetNewData(t);
                            }
                            else { advancedButtons[i].available = false; }
                        }
                        else
                        {
                            advancedButtons[i].available = true;
                            t = GameController.towerManager.GetTowerData(advancedButtons[i].element, advancedButtons[i].type, 1);
                            advancedButtons[i].SetNewData(t);
                        }
                    }


                    break;
                #endregion
                #region FINAL UPGRADE MENU
                case MenuState.FINAL_UPGRADES:

                    //Normal Upgrade #1
                    for (int i = 0; i < advancedButtons.Count; i++)
                    {
                        // When final upgrades are forbidden, all three buttons become unavailable
                        // and ChangeMenuState hides them.
                        if (!LevelLoader.LevelLoader.LoadedLevel.CanFinalUpgrade)
                        {
                            advancedButtons[i].available = false;
                            continue;
                        }

                        // In this state all three buttons share the current element, and button i
                        // shows level i + 1, so the row lists levels 1 to 3.
                        advancedButtons[i].available = true;
                        advancedButtons[i].type = _type;//Mandatory assigment. Need to know what type of upgrade is
                        advancedButtons[i].element = _ele;

                        t = GameController.towerManager.GetTowerData(advancedButtons[i].element, advancedButtons[i].type, i + 1);
                        advancedButtons[i].SetNewData(t);

                        // Current level: yellow, not pressable; next level: full colour,
                        // pressable; any other: tomato, not pressable. With _curLvlTower 1, button
                        // 0 is yellow, button 1 pressable and button 2 tomato; with 0, button 0 is
                        // pressable; with 3, button 2 is yellow and the others are tomato.
                        if (_curLvlTower == i + 1)
                        {
                            advancedButtons[i].validToPress = false;
                            advancedButtons[i].curColor = Color.Yellow;
                            continue;
                        }
                        else if (_curLvlTower + 1 == i + 1)
                        {
                            advancedButtons[i].validToPress = true;
                            advancedButtons[i].curColor = advancedButtons[i].fullColor;
                            continue;
                        }
                        else
                        {
                            advancedButtons[i].validToPress = false;
                            advancedButtons[i].curColor = Color.Tomato;
                            continue;
                        }

                    }

                    break;
                    #endregion
            }


        }


        //To determine the "availablitiy" of buttons depending of upgrades and and type of availabile element
        private bool IsButtonAvailable(Tower.TowerElement _ele, Tower.TowerType _type)
        {
            // Checks the element first and then the type against the loaded level's flags,
            // returning false at the first flag that is off; an element with no flag checked here,
            // such as NORMAL, always passes the element step.
            if (_ele == Tower.TowerElement.FIRE && LevelLoader.LevelLoader.LoadedLevel.Fire == false)
            {
                return false;
            }
            else if (_ele == Tower.TowerElement.ICE && LevelLoader.LevelLoader.LoadedLevel.Ice == false)
            {
                return false;
            }

            if (_type == Tower.TowerType.ARROW && LevelLoader.LevelLoader.LoadedLevel.Arrow == false)
            {
                return false;
            }
            else if (_type == Tower.TowerType.CANNON && LevelLoader.LevelLoader.LoadedLevel.Cannon == false)
            {
                return false;
            }
            else if (_type == Tower.TowerType.SONIC && LevelLoader.LevelLoader.LoadedLevel.Sonic == false)
            {
                return false;
            }
            else if (_type == Tower.TowerType.ANTIAIR && LevelLoader.LevelLoader.LoadedLevel.AntiAir == false)
            {
                return false;
            }
            else if (_type == Tower.TowerType.WALL && LevelLoader.LevelLoader.LoadedLevel.Wall == false)
            {
                return false;
            }

            return true;
        }





    }
}
