/*
 * Runs one play session of a tower-defense level. LoadGameData builds the managers, loads the
 * level's waves and preset towers, and registers every text and drawable it creates in the
 * caller's screen lists; UnloadGameData takes them back out and clears those lists. Each frame,
 * Update advances pop-ups, the tutorial, waves and towers, then settles at most one leaked or
 * killed enemy. HandleInput turns touches into button presses and tower purchases, upgrades and
 * sales. Lives, gold and score are stored in Statistics, and their setters also write on-screen
 * texts, so LoadGameData must create those texts before any of the three is set.
 */
using System;
using System.Collections.Generic;
using Doodle_Defense;
using Path_Finding;
using Microsoft.Xna.Framework;
using Graphics.Display;
using Graphics.Display.Buttons;
using Graphics.InputManager;
using Graphics.Animation;
using Graphics.Settings;
using Audio;
using GameMaterial.Text_Pop_Up;
using GameMaterial.Menu;
using GameMaterial.Menu.Special_Buttons;
using GameMaterial.Entities;
using GameMaterial.Entities.Towers;
using GameMaterial.Entities.Enemies;
using GameMaterial.Training;
using GameMaterial.LevelLoader;
using GameMaterial.Screens;
using GameMaterial.Miscellaneous;

namespace GameMaterial
{
    /// <summary>
    /// Owns the managers for one level and routes touches and frame updates between the wave
    /// manager, tower manager, tower menu, grid highlight and shared path grid.
    /// </summary>
    public class GameController
    {        
        /// <summary>
        /// Static queues of entities waiting to be added to the screen. This class only clears
        /// them, at the end of UnloadGameData.
        /// </summary>
        public static List<AnimatedEntity> QueueAdditionalContent		= new List<AnimatedEntity>();
        /// <summary>
        /// Static queue of entities waiting to be removed from the screen, cleared together with
        /// the other queues on unload.
        /// </summary>
        public static List<AnimatedEntity> QueueRemoveContent			= new List<AnimatedEntity>();

        /// <summary>
        /// Static queue of floating texts waiting to be added; cleared on unload.
        /// </summary>
        public static List<FloatingText> QueueAdditionalStrings			= new List<FloatingText>();
        /// <summary>
        /// Static queue of floating texts waiting to be removed; cleared on unload.
        /// </summary>
        public static List<FloatingText> QueueRemoveStrings				= new List<FloatingText>();

        private FloatingText sLives; //How many lives you have left
        private FloatingText sGold; //Currency of the game
        /// <summary>
        /// Static because the static Score setter writes to it. Until LoadGameData creates it,
        /// setting Score or calling UpdateScore would dereference null.
        /// </summary>
        private static FloatingText sScore; //The current points of the game
        public static WaveManager waveManager;
        public static TowerManager towerManager;
        /// <summary>
        /// The tower the player currently has selected, or null. Every purchase, sale, menu exit
        /// and button press sets it back to null.
        /// </summary>
        public static Tower UserFocus                                   = null;
        public ValuePopUpManager valuePopUpManager;
        public static LevelLoader.LevelLoader levelLoader;
        public Tutorial tutorial;
        private GridHighlight highlight;
        private TowerMenu towerMenu;
        /// <summary>
        /// Slot 0 is the Next wave button and slot 1 is the Speed button, both created in
        /// LoadGameData. Update tints slot 0 by index, so the order matters.
        /// </summary>
        public Button[] buttons                                         = new Button[2];
        /// <summary>
        /// Set when the tutorial reports failure. Nothing in this class resets it.
        /// </summary>
        public bool shouldBeRestarted                                   = false;
        /// <summary>
        /// Shared by the button loops and the path check in HandleInput; it is reset at the start
        /// of every call.
        /// </summary>
        private bool canExitLoop                                        = false;

        /// <summary>
        /// Reads from Statistics. Writing clamps negatives to zero and updates both the lives text
        /// and Statistics.
        /// </summary>
        private int Lives
        {
            set
            {
                // Clamps so a leak at zero lives never stores or shows a negative count.
                if (value < 0) { value = 0; }
                sLives.Text = value.ToString();
                Statistics.lives = value;
            }
            get
            {
                return Statistics.lives;
            }
        }

        /// <summary>
        /// Reads from Statistics. Writing updates the gold text and Statistics, with no clamp, so
        /// every purchase path checks the price before subtracting.
        /// </summary>
        private int Gold
        {
            set
            {
                sGold.Text = value.ToString();
                Statistics.gold = value;
            }
            get
            {
                return Statistics.gold;
            }
        }

        /// <summary>
        /// Static so UpdateScore can be called without an instance. The setter needs sScore, which
        /// exists only between LoadGameData and UnloadGameData.
        /// </summary>
        public static int Score
        {
            set
            {
                Statistics.score = value;
                sScore.Text = value.ToString();
            }
            get
            {
                return Statistics.score;
            }
        }

        /// <summary>
        /// Checks if the game should be completed
        /// </summary>
        /// <returns>Returns true if the wave has been completed or the player is out of lives</returns>
        public bool IsGameComplete()
        {
            // The level ends either when the wave manager reports all its waves complete or when
            // lives have run down to zero, whichever comes first.
            if (waveManager.IsWaveManagerComplete() || Lives <= 0) { return true; }
            return false;
        }        

        /// <summary>
        /// Per-frame step. Pop-ups update first. Waves advance unless a running tutorial is paused.
        /// Towers update only while lives remain. The Next button is then tinted, and finally at
        /// most one finished enemy is settled.
        /// </summary>
        public void Update()
        {
            valuePopUpManager.Update();

            // On the tutorial level, the tutorial controls whether waves move. A failed tutorial
            // flags a restart, and a skipped one ends the game.
            if (tutorial.isTutActive)
            {
                tutorial.Update();

                if (!tutorial.isPaused)
                {
                    waveManager.Update();
                }

                if (tutorial.wasFailed)
                {
                    shouldBeRestarted = true;
                }

                if (tutorial.wasSkipped)
                {
                    // Writes Statistics directly rather than through Score, so the score text is
                    // not refreshed. Setting Lives to zero then makes IsGameComplete return true.
                    Statistics.score = 730;
                    Lives = 0;
                }
            }
            else
            {
                waveManager.Update();
            }


            // Once lives reach zero, towers stop updating while waves still advance.
            if (Lives > 0)
            {
                towerManager.Update(waveManager.listOfActiveEnemies);               
            }

            // Full green and blue give the Next button its normal tint when the next wave can be
            // called early. Dropping both channels to 125 leaves a red tint while it cannot.
            if (waveManager.canSkipToNextWave)
            {
                buttons[0].curColor.G = 255;
                buttons[0].curColor.B = 255;
            }
            else
            {
                buttons[0].curColor.G = 125;
                buttons[0].curColor.B = 125;
            }

            // Handles only the first enemy found that has either reached its goal or died; each
            // branch returns right after DestroyEntity. Other finished enemies wait for later
            // frames.
            foreach (Entity item in waveManager.listOfActiveEnemies)
            {
                if (item.isDestinationReached) //--------------------If this enemy (creep) has reached their destination
                {
                    SoundManager.PlaySound("LostALife");
                    Statistics.eneLeaked++;                    
                    // The prefix decrement passes the stored lives minus one to the setter and
                    // yields that same value. At 1 life it yields 0 and the loss sound plays once.
                    // At 0 lives it yields -1 (stored as 0), so the sound does not repeat.
                    if (--Lives == 0)
                    {
                        SoundManager.PlaySound("Loss");
                    }
                    // Shows a red pop-up for the one life lost, at a fixed spot near the lives
                    // text.
                    valuePopUpManager.CreateNewPopUp(new Rectangle(600, 440, 50, 10), 1, 60, Color.Red, false);
                    item.DestroyEntity();
                    return;
                }
                else if (item.isDead) //---------------------------If this enemy (creep) is dead
                {
                    Statistics.eneKilled++;
                    // The reward goes both to spendable gold and to the earned-gold total in
                    // Statistics.
                    Gold += item.GetRewardAmount();
                    Statistics.goldEarned += item.GetRewardAmount();
                    item.DestroyEntity();                   
                    return;
                }
            }
        }

        /// <summary>
        /// Handling all the input of the game, whether it be button states, node states, gameterms - Everything that the user has visual contol over.
        /// </summary>
        /// <param name="_tl">The position of the touch you made on the screen</param>
        public void HandleInput(Point _tl) //NOTE: The _tl point is the user's touch pressed from the screen
        { 
            // Touches are processed in two phases. A press only marks on-screen buttons as
            // pressed. A release does the real work, checked in this order: repeat purchase on the
            // highlight, the open tower menu, the on-screen buttons, then the grid. Each handled
            // case sets InputResolved so later checks skip the touch.
            canExitLoop = false;

            //Checking if any buttons were pressed
            if (InputManager.IsPressed && !InputManager.InputResolved)
            {
                // Presses every button under the touch and releases any other button that was left
                // pressed.
                foreach (Button b in buttons)
                {
                    if (b.boundingBox.Contains(_tl))
                    {
                        InputManager.InputResolved = true;
                        if (!b.isPressed)
                        {
                            b.ChangeState(true);
                        }
                        canExitLoop = true;
                    }
                    else if (b.isPressed)
                    {
                        b.ChangeState(false);
                    }
                }
                // A press on a button stops here; the button's action fires on release.
                if (canExitLoop) { return; }                 
            }
            //Checking if something was released
            else if (InputManager.IsReleased && !InputManager.InputResolved)
            {
                // Tapping the visible, valid highlight again, with no tower selected and a
                // remembered last tower, buys another tower of the same element, type and level in
                // that cell.
                if (highlight.boundingBox.Contains(_tl) && !highlight.towerSelected && highlight.Visible && highlight.isValid && highlight.lastTower != null) //Checking if the block highlight has been clicked (contains a tower)
                {
                    InputManager.InputResolved = true;
                    DTower dTower = towerManager.GetTowerData(highlight.lastTower.element, highlight.lastTower.type, highlight.lastTower.level);
                    #region Just Incase It Returns Null

                    if (dTower == null) { return; }
                    #endregion

                    #region Taking the gold value
                    // Walls cost their flat price. Other types add repetitionCharge for each tower
                    // of that type already built. For example, cost 50 with 2 built and a charge
                    // of 10 takes 70 gold.
                    if (highlight.lastTower.type == Tower.TowerType.WALL)
                    {
                        // If the player cannot afford it, nothing changes: gold is kept and no
                        // tower is made.
                        if (Gold < dTower.stats.cost) { return; }
                        Gold -= dTower.stats.cost;
                    }
                    else
                    {
                        if (Gold < dTower.stats.cost + (towerManager.tower_counts[(int)highlight.lastTower.type] * towerManager.repetitionCharge))
                        {
                            return;
                        }
                        Gold -= (dTower.stats.cost + (towerManager.tower_counts[(int)highlight.lastTower.type] * towerManager.repetitionCharge));
                    }
                    #endregion

                    towerManager.CreateTower(dTower, highlight.boundingBox, highlight.gridLoc, 0);
                    // Closes the node in the shared grid before paths are recomputed, so enemies
                    // route around the new tower.
                    Pathing.nodeGrid[highlight.gridLoc.X, highlight.gridLoc.Y].open = false;
                    highlight.SetValidTo(false, true);
                    waveManager.FindNewPathForAllCreeps();
                    UserFocus = null;
                    highlight.TurnOff();
                    towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                    return;
                }

                // A release while a menu is open goes to the exit button, to a button inside the
                // menu, or closes the menu when the touch lands elsewhere.
                if (towerMenu.menuState != TowerMenu.MenuState.OFF) //Check if a menu is open
                {
                    if (towerMenu.exitButton.boundingBox.Contains(_tl) && !InputManager.InputResolved) //Exit button
                    {
                        InputManager.InputResolved = true;
                        towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                        UserFocus = null;
                        highlight.TurnOff();
                        return;
                    }
                    else if (towerMenu.boundingBox.Contains(_tl) && !InputManager.InputResolved) //--------------------------->Tower Creation/Upgrading---------------------
                    {
                        InputManager.InputResolved = true;
                        // Creation menu: a visible standard button under the touch buys that tower
                        // at level 0 in the highlighted cell, priced the same way as the repeat
                        // purchase above.
                        if (towerMenu.menuState == TowerMenu.MenuState.BASIC_CREATION)
                        { //Tower Creation
                            if (highlight.isValid)
                            {
                                foreach (Standard_Button button in towerMenu.standardButtons)
                                {
                                    if (button.boundingBox.Contains(_tl))
                                    {
                                        // Hidden buttons still have bounds, so a touch on one is
                                        // ignored here.
                                        if (!button.Visible) { return; }
                                        #region Just Incase It Returns Null

                                        DTower dTower = towerManager.GetTowerData(button.element, button.type, 0);
                                        if (dTower == null) { return; }
                                        #endregion

                                        #region Taking the GOLD value
                                        if (button.type == Tower.TowerType.WALL)
                                        {
                                            if (Gold < dTower.stats.cost) { return; }
                                            Gold -= dTower.stats.cost;
                                        }
                                        else
                                        {
                                            if (Gold < dTower.stats.cost + (towerManager.tower_counts[(int)button.type] * towerManager.repetitionCharge))
                                            {
                                                return;
                                            }
                                            Gold -= (dTower.stats.cost + (towerManager.tower_counts[(int)button.type] * towerManager.repetitionCharge));
                                        }
                                        #endregion

                                        towerManager.CreateTower(dTower, highlight.boundingBox, highlight.gridLoc, 0);
                                        Pathing.nodeGrid[highlight.gridLoc.X, highlight.gridLoc.Y].open = false;
                                        // Records this purchase so a later tap on the highlight
                                        // can repeat it.
                                        highlight.SetLastTower(button.element, button.type, 0);
                                        waveManager.FindNewPathForAllCreeps();
                                        UserFocus = null;
                                        highlight.SetValidTo(false, true);
                                        highlight.TurnOff(); //This will hide it

                                        //After Selection
                                        if (LevelLoader.LevelLoader.LoadedLevel.CanInitialUpgrade)
                                        {
                                            towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                                            if (dTower.type != Tower.TowerType.WALL)
                                            {
                                                highlight.selectedTower = towerManager.towers[towerManager.towers.Count - 1];
                                                towerMenu.ChangeMenuState(TowerMenu.MenuState.INITIAL_UPGRADE, button.type, button.element, 0);
                                            }                                            
                                            return;
                                        }
                                        towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                                        return;
                                    }
                                }
                            }                            
                            return;
                        }
                        else if (towerMenu.menuState == TowerMenu.MenuState.WALL_UPGRADE)
                        {   //Wall upgrade
                            // Wall menu: buying a standard button replaces the selected wall with
                            // that tower. The sell button refunds the wall.
                            if (highlight.towerSelected)
                            {
                                for (int i = 0; i < towerMenu.standardButtons.Count - 1; i++)
                                {
                                    if (towerMenu.standardButtons[i].boundingBox.Contains(_tl))
                                    {
                                        if (!towerMenu.standardButtons[i].Visible) { return; }
                                        #region Just Incase It Returns Null

                                        DTower dTower = towerManager.GetTowerData(towerMenu.standardButtons[i].element, towerMenu.standardButtons[i].type, 0);
                                        int existingTower_Value = towerManager.GetCostOfTowerAt(highlight.gridLoc);
                                        if (dTower == null) { return; }
                                        #endregion

                                        #region Taking the GOLD value
                                        // The wall's current value is credited against the new
                                        // tower's price. For example, cost 80, wall worth 20, 1
                                        // tower of that type built and a charge of 10 takes 70
                                        // gold.
                                        if (Gold < dTower.stats.cost - existingTower_Value + (towerManager.tower_counts[(int)towerMenu.standardButtons[i].type] * towerManager.repetitionCharge))
                                        {
                                            return;
                                        }
                                        Gold -= (dTower.stats.cost - existingTower_Value + (towerManager.tower_counts[(int)towerMenu.standardButtons[i].type] * towerManager.repetitionCharge));
                                        #endregion

                                        // The old wall is removed before the new tower is created
                                        // at the same grid cell. The node is already closed, so
                                        // paths are not recomputed.
                                        towerManager.RemoveTower(highlight.gridLoc);
                                        towerManager.CreateTower(dTower, highlight.boundingBox, highlight.gridLoc, 0);
                                        highlight.SetLastTower(towerMenu.standardButtons[i].element, towerMenu.standardButtons[i].type, 0);                                        
                                        UserFocus = null;
                                        highlight.SetValidTo(false, true);
                                        highlight.TurnOff(); //This will hide it

                                        //After Selection
                                        if (LevelLoader.LevelLoader.LoadedLevel.CanInitialUpgrade)
                                        {
                                            towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                                            highlight.selectedTower = towerManager.towers[towerManager.towers.Count - 1];
                                            towerMenu.ChangeMenuState(TowerMenu.MenuState.INITIAL_UPGRADE, towerMenu.standardButtons[i].type, towerMenu.standardButtons[i].element, 0);
                                            return;
                                        }
                                        towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                                        return;
                                    }
                                }

                                //Checking to see if they sold the wall (sell button)
                                if (towerMenu.sellButton.boundingBox.Contains(_tl))
                                {
                                    if (!towerMenu.sellButton.Visible) { return; }
                                    // Selling refunds 75% of the tower's total cost, truncated to
                                    // an int. For example, a total of 125 returns 93 gold.
                                    float sellModifier = 0.75f;
                                    int valueAdjustment = (int)(highlight.selectedTower.totalCost * sellModifier);
                                    Gold += valueAdjustment;
                                    towerManager.RemoveTower(highlight.gridLoc);
                                    // Reopening the node lets creep paths pass through the cell
                                    // again, which is why every path is recomputed next.
                                    Pathing.nodeGrid[highlight.gridLoc.X, highlight.gridLoc.Y].open = true;
                                    waveManager.FindNewPathForAllCreeps();
                                    UserFocus = null;
                                    highlight.SetValidTo(true, false);
                                    highlight.TurnOff(); //This will hide it
                                    towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                                    return;
                                }
                            }                            
                            return;
                        }
                        else if (towerMenu.menuState == TowerMenu.MenuState.INITIAL_UPGRADE)
                        {   //Initial upgrading
                            // Initial upgrade menu: an advanced button replaces the level-0 tower
                            // with its level-1 version for that button's flat cost.
                            if (highlight.towerSelected)
                            {
                                foreach (Advanced_Button button in towerMenu.advancedButtons)
                                {
                                    if (button.boundingBox.Contains(_tl))
                                    {
                                        if (!button.Visible) { return; }
                                        #region Just Incase It Returns Null
                                        DTower dTower = towerManager.GetTowerData(button.element, button.type, 1);
                                        if (dTower == null) { return; }
                                        #endregion

                                        #region Taking the GOLD value
                                        if (Gold < dTower.stats.cost) { return; }
                                        Gold -= dTower.stats.cost;
                                        #endregion

                                        // Total cost and cooldown are read before RemoveTower
                                        // discards the old tower.
                                        int value = highlight.selectedTower.totalCost;
                                        int cldwn = highlight.selectedTower.cooldown;
                                        towerManager.RemoveTower(highlight.gridLoc);
                                        // The old tower's total cost is handed to CreateTower for
                                        // the replacement. Copying the cooldown onto the last
                                        // active tower keeps the old firing timer instead of
                                        // starting a fresh one.
                                        towerManager.CreateTower(dTower, highlight.boundingBox, highlight.gridLoc, value);
                                        towerManager.activeTowers[towerManager.activeTowers.Count - 1].cooldown = cldwn;
                                        UserFocus = null;
                                        highlight.SetValidTo(false, true);
                                        highlight.TurnOff(); //This will hide it

                                        // If the level allows final upgrades, the new tower stays
                                        // selected and its final upgrade menu opens for its level.
                                        if (LevelLoader.LevelLoader.LoadedLevel.CanFinalUpgrade)
                                        {
                                            towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                                            highlight.selectedTower = towerManager.towers[towerManager.towers.Count - 1];
                                            towerMenu.ChangeMenuState(TowerMenu.MenuState.FINAL_UPGRADES, dTower.type, dTower.element, dTower.level);
                                            return;
                                        }
                                        towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                                        return;
                                    }
                                }

                                //Checking to see if they sold the tower (sell button)
                                if (towerMenu.sellButton.boundingBox.Contains(_tl))
                                {
                                    if (!towerMenu.sellButton.Visible) { return; }
                                    float sellModifier = 0.75f;
                                    int valueAdjustment = (int)(highlight.selectedTower.totalCost * sellModifier);
                                    Gold += valueAdjustment;
                                    towerManager.RemoveTower(highlight.gridLoc);
                                    Pathing.nodeGrid[highlight.gridLoc.X, highlight.gridLoc.Y].open = true;
                                    waveManager.FindNewPathForAllCreeps();
                                    UserFocus = null;
                                    highlight.SetValidTo(true, false);
                                    highlight.TurnOff(); //This will hide it
                                    towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                                    return;
                                }
                            }                            
                        }
                        else if (towerMenu.menuState == TowerMenu.MenuState.FINAL_UPGRADES)
                        {   //Final upgrading
                            // Final upgrades: only buttons flagged as valid to press count. The
                            // target level comes from the number shown in the button's level text.
                            if (highlight.towerSelected)
                            {
                                foreach (Advanced_Button button in towerMenu.advancedButtons)
                                {
                                    if (button.boundingBox.Contains(_tl) && button.validToPress)
                                    {
                                        if (!button.Visible) { return; }
                                        #region Just Incase It Returns Null
                                        // int.Parse throws if the level text is not a whole
                                        // number.
                                        DTower dTower = towerManager.GetTowerData(button.element, button.type, int.Parse(button.level.Text));
                                        if (dTower == null) { return; }
                                        #endregion

                                        #region Taking the GOLD value
                                        if (Gold < dTower.stats.cost) { return; }
                                        Gold -= dTower.stats.cost;
                                        #endregion

                                        int value = highlight.selectedTower.totalCost;
                                        int cldwn = highlight.selectedTower.cooldown;
                                        towerManager.RemoveTower(highlight.gridLoc);
                                        towerManager.CreateTower(dTower, highlight.boundingBox, highlight.gridLoc, value);
                                        towerManager.activeTowers[towerManager.activeTowers.Count - 1].cooldown = cldwn;
                                        UserFocus = null;
                                        highlight.SetValidTo(false, true);
                                        highlight.TurnOff(); //This will hide it
                                        highlight.selectedTower = towerManager.towers[towerManager.towers.Count - 1];
                                        // Closes the menu after the upgrade. Level 3 is the last
                                        // one, so the menu stays closed there; below that it
                                        // reopens for the next upgrade.
                                        towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, highlight.selectedTower.level);
                                        if (dTower.level == 3) { return; }
                                        towerMenu.ChangeMenuState(TowerMenu.MenuState.FINAL_UPGRADES, dTower.type, dTower.element, dTower.level);
                                        return;
                                    }
                                }

                                //Checking to see if they sold the tower (sell button)
                                if (towerMenu.sellButton.boundingBox.Contains(_tl))
                                {
                                    if (!towerMenu.sellButton.Visible) { return; }
                                    float sellModifier = 0.75f;
                                    int valueAdjustment = (int)(highlight.selectedTower.totalCost * sellModifier);
                                    Gold += valueAdjustment;
                                    towerManager.RemoveTower(highlight.gridLoc);
                                    Pathing.nodeGrid[highlight.gridLoc.X, highlight.gridLoc.Y].open = true;
                                    waveManager.FindNewPathForAllCreeps();
                                    UserFocus = null;
                                    highlight.SetValidTo(true, false);
                                    highlight.TurnOff(); //This will hide it
                                    towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                                    return;
                                }
                            }                            
                        }                        
                    }
                    else //This exit out on any other touch
                    {
                        UserFocus = null;
                        highlight.TurnOff();
                        towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                    }
                }

                // Release on an on-screen button fires its action and clears any selection. Next
                // calls the wave early only when allowed; Speed cycles its sequence.
                foreach (Button b in buttons)
                {
                    if (b.boundingBox.Contains(_tl))
                    {
                        InputManager.InputResolved = true;
                        UserFocus = null;
                        highlight.TurnOff();
                        if (b.ID == "Next")
                        {
                            if (waveManager.canSkipToNextWave)
                            {
                                // The early-call bonus is twice the whole 30-tick units left
                                // before the next wave. With 300 ticks left that is (300 / 30) * 2
                                // = 20 points; with 59 left it is 2.
                                UpdateScore((waveManager.TimeBeforeNextWave / 30) * 2);
                                valuePopUpManager.CreateNewPopUp(new Rectangle(580, 375, 100, 100), (waveManager.TimeBeforeNextWave / 30) * 2, 60, Color.Black, true);
                                waveManager.SkipToNextWave();
                            }
                        }
                        else
                        {
                            b.AdvanceSequenceCycle();
                            // Game speed follows the button's sequence counter plus one, so a
                            // counter of 0 means speed 1.
                            GameSettings.GameSpeed = b.sequenceCounter + 1;
                        }
                        canExitLoop = true;
                        if (b.isPressed)
                        {
                            b.ChangeState(false);
                        }
                    }
                }
                if (canExitLoop) { return; }

                // From here the touch is treated as a grid tap. The highlight starts out invalid
                // and becomes valid only if a tower could go in the tapped cell.
                highlight.SetValidTo(false, false);

                //Checking to see if the removing a node will cause a problem for any pathing timelines
                for (int x = 0; x < waveManager.pathing[0].gridWidth; x++)
                {
                    for (int y = 0; y < waveManager.pathing[0].gridHeight; y++)
                    {
                        // Finds the grid cell whose collision rectangle holds the touch and moves
                        // the highlight onto it.
                        if (Pathing.nodeCollision[x, y].Contains(_tl))
                        {
                            InputManager.InputResolved = true;
                            highlight.SetToPosition(Pathing.nodeGrid[x, y].pos, Pathing.nodeCollision[x,y], Pathing.nodeGrid[x, y].gridLoc);

                            //----------Checking if a tower has been selected
                            foreach (Tower t in towerManager.towers)
                            {
                                // A tap on a cell holding a player tower selects it and opens the
                                // menu matching it: walls get the wall menu, level 0 gets initial
                                // upgrades, higher levels get final upgrades. Preset blocks are
                                // skipped, so they cannot be selected.
                                if (Pathing.nodeGrid[x, y].gridLoc == t.gridLocation && !t.isBlock)
                                {
                                    towerManager.radiusRing.HideRing();
                                    UserFocus = t;
                                    highlight.SetValidTo(false, true);
                                    highlight.selectedTower = t;
                                    if (t.isWall)
                                    {
                                        towerMenu.ChangeMenuState(TowerMenu.MenuState.WALL_UPGRADE, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                                    }
                                    else if (t.level == 0)
                                    {
                                        towerMenu.ChangeMenuState(TowerMenu.MenuState.INITIAL_UPGRADE, t.type, t.element, 0);
                                    }
                                    else if (t.level > 0)
                                    {
                                        towerMenu.ChangeMenuState(TowerMenu.MenuState.FINAL_UPGRADES, t.type, t.element, t.level);
                                    }
                                    if (towerMenu.sellAmount.Visible)
                                    {
                                        // Shows the same 75% truncated refund that selling would
                                        // pay.
                                        towerMenu.sellAmount.Text = ((int)(t.totalCost * 0.75f)).ToString();
                                    }
                                    return;
                                }
                            }
                            
                            // An occupied cell with no selectable tower, such as a preset block,
                            // marks the highlight valid and returns without opening a menu.
                            if (!highlight.isValid && !Pathing.nodeGrid[x, y].open)
                            {
                                highlight.SetValidTo(true, true);
                                return;
                            }
                            // Closes the node for a trial. Every path and every walking enemy must
                            // still reach its end with the cell blocked. The node is reopened
                            // whatever the result, and the real closure happens only on purchase.
                            Pathing.nodeGrid[x, y].open = false;                            
                            foreach (Pathing p in waveManager.pathing)
                            {
                                // A closed start node rejects the cell. If the tapped cell is that
                                // start, reopening it also undoes the trial closure.
                                if (!Pathing.nodeGrid[p.GridPointStart.X, p.GridPointStart.Y].open)
                                {
                                    Pathing.nodeGrid[p.GridPointStart.X, p.GridPointStart.Y].open = true;
                                    highlight.SetValidTo(false, false);
                                    return;
                                }
                                // The route from this path's start to its end must still exist
                                // with the cell blocked. If it does not, the cell is rejected and
                                // the node reopened.
                                if (!p.FindPath(p.GridPointStart, p.GridPointEnd, true, true, true)) //Main path
                                {
                                    Pathing.nodeGrid[x, y].open = true;
                                    highlight.SetValidTo(false, false);
                                    canExitLoop = true;
                                }
                                else //Check other paths to see if they are compromised
                                {
                                    for (int i = 0; i < waveManager.listOfActiveEnemies.Count; i++)
                                    {
                                        // Skips flying enemies, enemies with at most one node
                                        // left, and enemies whose next node is the tapped cell.
                                        // Every other enemy must be able to reach the end from its
                                        // next node.
                                        if (waveManager.listOfActiveEnemies[i].isFlying ||
                                            waveManager.listOfActiveEnemies[i].pointsInNodePath <= 1 ||
                                            Pathing.nodeGrid[x, y].gridLoc == p.ConvertToGridCoor(waveManager.listOfActiveEnemies[i].nodePath[waveManager.listOfActiveEnemies[i].pointsInNodePath])) { continue; }

                                        if (!p.FindPath(waveManager.pathing[0].ConvertToGridCoor(waveManager.listOfActiveEnemies[i].nodePath[waveManager.listOfActiveEnemies[i].pointsInNodePath]), p.GridPointEnd, true, false, true))
                                        {
                                            canExitLoop = true;
                                            Pathing.nodeGrid[x, y].open = true;
                                            highlight.SetValidTo(false, false);
                                            break;
                                        }
                                        else { continue; }
                                    }
                                }                               
                            }
                            // Restores the node left closed by the trial. A rejected tap stops
                            // here; an accepted one shows the valid highlight and the creation
                            // menu.
                            Pathing.nodeGrid[x, y].open = true;
                            if (canExitLoop) { return; }
                            highlight.SetValidTo(true, false);
                            towerMenu.ChangeMenuState(TowerMenu.MenuState.BASIC_CREATION, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                            UserFocus = null;
                            return;
                        }
                        
                    }
                }
                // A release that lands on no button, menu or cell clears the highlight, the menu
                // and the selection.
                towerMenu.ChangeMenuState(TowerMenu.MenuState.OFF, Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0);
                highlight.TurnOff();
                UserFocus = null;                
            }
        }

        /// <summary>
        /// Adds to the static score, which also refreshes the score text, so it works only while
        /// game data is loaded.
        /// </summary>
        public static void UpdateScore(int val)
        {
            Score += val;
        }

        #region Working with game data

        /// <summary>
        /// Loads in all the data that is required for game mode.
        /// </summary>
        public void LoadGameData(List<FloatingText> _screenStrings, List<AnimatedEntity> _screenComponents)
        {
            // Order matters. Statistics reset first, the level loads before the wave manager reads
            // its starts and ends, and the texts are created before Gold, Lives and Score are set.
            Statistics.ResetStatistics();

            valuePopUpManager = new ValuePopUpManager();
            valuePopUpManager.LoadContent();
            tutorial = new Tutorial();
            // Only level "1" loads and activates the tutorial.
            if (SCR_Selection.SelectedLevelID == "1")
            {
                tutorial.LoadTutorialContent();
                tutorial.isTutActive = true;
            }
            towerManager = new TowerManager();
            _screenComponents.Add(towerManager.radiusRing);
            levelLoader = new LevelLoader.LevelLoader();
            levelLoader.LoadLevel(SCR_Selection.SelectedLevelID);
            waveManager = new WaveManager(120, LevelLoader.LevelLoader.LoadedLevel.Starts, LevelLoader.LevelLoader.LoadedLevel.Ends);
            _screenComponents.Add(waveManager.waveOrderOverlay);
            _screenComponents.Add(waveManager.waveOrderOverlay.WaveBackground);

            // Registers up to five upcoming-wave icons with their count texts, skipping empty
            // slots.
            for (int i = 0; i < 5; i++)
            {
                if (waveManager.waveOrderOverlay.upcomingA[i] != null)
                {
                    _screenComponents.Add(waveManager.waveOrderOverlay.upcomingA[i]);
                    _screenStrings.Add(waveManager.waveOrderOverlay.upComingAmount[i]);
                }
            }

            // Wave timing and the infinite flag come from the level. The waves are then added in
            // the level's order and the overlay is built from them.
            waveManager.ReInitializeWaveData(LevelLoader.LevelLoader.LoadedLevel.infinite, LevelLoader.LevelLoader.LoadedLevel.timeBeforeFirstWave, LevelLoader.LevelLoader.LoadedLevel.timeBetweenWaves);
            foreach (Wave wave in LevelLoader.LevelLoader.LoadedLevel.listOfWaves)
            {
                waveManager.AddNewWave(wave.count, wave.type, wave.level, wave.boss);
            }
            waveManager.waveOrderOverlay.SetUpWaveOrder(waveManager.waves);

            towerManager.towerDictionary.LoadData();
            // Reused across the preset towers. Rectangle is a struct, so each CreateTower call
            // receives the values set for that tower.
            DTower dTower    = new DTower();
            Tower.TowerType t= Tower.TowerType.ARROW;
            Rectangle size   = new Rectangle();
            foreach (Twr twr in LevelLoader.LevelLoader.LoadedLevel.listOfTowers)
            {
                // Every preset tower or block closes its node before any wave path is needed.
                Pathing.nodeGrid[twr.x, twr.y].open = false;
                if (twr.type == 'x') //----Block
                {
                    Block blk = new Block(twr.x, twr.y);                    
                    // Deeper cells sit at a slightly larger depth. A block at (3, 4) adds 0.007 to
                    // its base depth.
                    blk.depth        = blk.depth + ((twr.x + twr.y) * 0.001f);
                    // The block sits one pixel up and left of the node position, with its bounding
                    // box moved to match.
                    blk.position.X   = Pathing.nodeGrid[twr.x, twr.y].pos.X - 1;
                    blk.position.Y   = Pathing.nodeGrid[twr.x, twr.y].pos.Y - 1;
                    blk.boundingBox.X= (int)blk.position.X;
                    blk.boundingBox.Y= (int)blk.position.Y;
                    blk.CreateAndUpdateTower(towerManager.walls);                    
                    blk.curColor     = new Color(0, 0, 0, 255);
                    towerManager.towers.Add(blk);
                    towerManager.walls.Add(blk);
                    towerManager.blocks.Add(blk);
                }
                else
                {
                    // Letter codes map to tower types; any code other than these four and 'x'
                    // becomes a wall. All preset towers are NORMAL element at level 0 and drawn in
                    // black.
                    if (twr.type == 'a')
                    {
                        t = Tower.TowerType.ARROW;
                    }
                    else if (twr.type == 'c')
                    {
                        t = Tower.TowerType.CANNON;
                    }
                    else if (twr.type == 's')
                    {
                        t = Tower.TowerType.SONIC;
                    }
                    else if (twr.type == 'f')
                    {
                        t = Tower.TowerType.ANTIAIR;
                    }
                    else
                    {
                        t = Tower.TowerType.WALL;
                    }

                    size.Width      = waveManager.pathing[0].nodeSize;
                    size.Height     = size.Width;
                    // Centres a node-sized square on the node position. A node at 100 with size 40
                    // gives a rectangle starting at 80.
                    size.X          = Pathing.nodeGrid[twr.x, twr.y].pos.X - size.Width/2;
                    size.Y          = Pathing.nodeGrid[twr.x, twr.y].pos.Y - size.Width/2;
                    dTower          = towerManager.GetTowerData(Tower.TowerElement.NORMAL, t, 0);
                    towerManager.CreateTower(dTower, size, Pathing.nodeGrid[twr.x, twr.y].gridLoc, 0);
                    towerManager.towers[towerManager.towers.Count - 1].curColor = Color.Black;
                }
            }

            // Every enemy of every wave is registered for drawing up front.
            foreach (Wave wave in waveManager.waves)
            {
                foreach (AnimatedEntity item in wave.enemies)
                {
                    _screenComponents.Add(item);
                }
            }

            sGold           = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(548, 449, 50, 20), Game1.font_Sketch, Color.Green, 0.25f, 1f);
            sLives          = new FloatingText(FloatingText.Alignment.MIDDLE, new Rectangle(608, 449, 47, 20), Game1.font_Sketch, Color.Red, 0.25f, 1f);                              
            sScore          = new FloatingText(FloatingText.Alignment.LEFT, new Rectangle(546, 378, 250, 25), Game1.font_Sketch, Color.Black, 0.025f, 1f);
            // Starting gold is the level's gold scaled by difficulty and truncated, with a floor
            // of 10. For example, 8 gold at multiplier 1.0 becomes 10.
            Gold = (int)(LevelLoader.LevelLoader.LoadedLevel.gold * GameSettings.GameDifficultyMultiplier);
            if (Gold < 10) { Gold = 10; }
            Lives = LevelLoader.LevelLoader.LoadedLevel.lives;
            Score           = 0;

            _screenStrings.Add(sLives);
            _screenStrings.Add(sGold);
            _screenStrings.Add(sScore);
            _screenStrings.Add(waveManager.sCurrentWaveNum);
            _screenStrings.Add(waveManager.sTimeBeforeNextEvent);
            // Next occupies slot 0 and Speed slot 1, as Update and the click handling expect.
            buttons[0]      = new Button("Next", "Artwork\\Buttons\\InGame\\Next Wave", new Vector2(676, 415), 2, 1, 0.1f);
            buttons[1]      = new Button("Speed", "Artwork\\Buttons\\InGame\\Speed", new Vector2(733, 415), 2, 3, 0.1f);
            foreach (Button b in buttons)
            {                
                _screenComponents.Add(b);
            }

            towerMenu       = new TowerMenu();
            _screenComponents.Add(towerMenu);
            // Each menu button's texts and image are registered with the button so they draw
            // together.
            foreach (Standard_Button button in towerMenu.standardButtons)
            {
                _screenStrings.Add(button.cost);
                _screenStrings.Add(button.dmg);
                _screenStrings.Add(button.spd);
                _screenStrings.Add(button.name);
                _screenComponents.Add(button);
                _screenComponents.Add(button.towerImage);
            }
            _screenStrings.Add(towerMenu.sellAmount);
            _screenStrings.Add(towerMenu.menuTitle);
            _screenComponents.Add(towerMenu.sellButton);
            _screenComponents.Add(towerMenu.exitButton);
            foreach (Advanced_Button button in towerMenu.advancedButtons)
            {
                _screenStrings.Add(button.name);
                _screenStrings.Add(button.level);
                _screenStrings.Add(button.cost);
                _screenStrings.Add(button.dmg);
                _screenStrings.Add(button.spd);
                _screenStrings.Add(button.rng);
                _screenStrings.Add(button.uDmg);
                _screenStrings.Add(button.uDur);
                _screenComponents.Add(button);
                _screenComponents.Add(button.towerImage);
            }

            // The highlight is created last, after the menu and buttons it works with.
            highlight       = new GridHighlight();
            _screenComponents.Add(highlight);
        }

        /// <summary>
        /// Unloads all data relevent for game mode.
        /// </summary>
        public void UnloadGameData(List<FloatingText> _screenStrings, List<AnimatedEntity> _screenComponents)
        {
            // Tears down what LoadGameData registered, nulls the fields, then empties the caller's
            // screen lists and the static queues, so the next level starts from empty lists.
            if (tutorial.isTutActive)
            {
                tutorial.UnloadTutorialContent();
            }
            valuePopUpManager.UnloadContent(_screenStrings);
            _screenComponents.Remove(towerManager.radiusRing);
            _screenStrings.Remove(sLives);
            _screenStrings.Remove(sGold);
            _screenStrings.Remove(sScore);
            _screenStrings.Remove(waveManager.sCurrentWaveNum);
            _screenStrings.Remove(waveManager.sTimeBeforeNextEvent);
            sGold = null;
            sLives = null;
            sScore = null;
            foreach (Button b in buttons)
            {
                _screenComponents.Remove(b);
            }
            buttons[0] = null;
            buttons[1] = null;

            // Dropping the dictionary means it must be loaded again through LoadGameData before
            // another session.
            towerManager.towerDictionary = null;

            _screenComponents.Remove(towerMenu);
            foreach (Standard_Button button in towerMenu.standardButtons)
            {
                _screenStrings.Remove(button.cost);
                _screenStrings.Remove(button.dmg);
                _screenStrings.Remove(button.spd);
                _screenStrings.Remove(button.name);
                _screenComponents.Remove(button);
                _screenComponents.Remove(button.towerImage);
            }
            _screenComponents.Remove(towerMenu.sellButton);
            _screenStrings.Remove(towerMenu.sellAmount);
            _screenStrings.Remove(towerMenu.menuTitle);
            _screenComponents.Remove(towerMenu.exitButton);
            foreach (Advanced_Button button in towerMenu.advancedButtons)
            {
                _screenStrings.Remove(button.name);
                _screenStrings.Remove(button.level);
                _screenStrings.Remove(button.cost);
                _screenStrings.Remove(button.dmg);
                _screenStrings.Remove(button.spd);
                _screenStrings.Remove(button.rng);
                _screenStrings.Remove(button.uDmg);
                _screenStrings.Remove(button.uDur);
                _screenComponents.Remove(button);
                _screenComponents.Remove(button.towerImage);
            }
            towerMenu = null;

            _screenComponents.Remove(highlight);
            highlight.TurnOff(); highlight = null;

            for (int t = 0; t < towerManager.towers.Count - 1; t++)
            {
                _screenComponents.Remove(towerManager.towers[t]);
            }
            for (int w = 0; w < towerManager.walls.Count - 1; w++)
            {
                _screenComponents.Remove(towerManager.walls[w]);
            }
            // The tower manager unloads before the wave manager, and only then are both fields
            // cleared.
            towerManager.UnloadTowerManager();            
            waveManager.UnloadWaveManager(_screenComponents, _screenStrings);
            towerManager = null;
            waveManager = null;
            levelLoader = null;

            tutorial.UnloadTutorialContent();
            

            // Walks backwards so RemoveAt never shifts an entry that has not yet been visited.
            for (int i = _screenComponents.Count-1; i >= 0; i--)
            {
                _screenComponents[i] = null;
                _screenComponents.RemoveAt(i);
            }
            _screenComponents.Clear();
            _screenStrings.Clear();


            QueueAdditionalContent.Clear();
            QueueAdditionalStrings.Clear();
            QueueRemoveContent.Clear();
            QueueRemoveStrings.Clear();
        }

        #endregion
    }
}
