/*
 * Runs the in-game index book as a state machine that Update advances once per frame. A closed
 * cover slides in from the right, an opening animation plays, and three tabs and two arrow buttons
 * fade in. The open book then shows two facing pages for the selected tab. ShowBook and HideBook
 * only start the entry and exit sequences; every later step happens in Update. Update first
 * handles touch input, then updates tabs and pages, then advances BookState. Choosing a tab swaps
 * which pair of pages is visible, the arrows step through entries two at a time, and the close tab
 * hands control back through CloseBookDelegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using Graphics.Animation;
using Graphics.InputManager;
using Graphics.Display.Buttons;


using static GameMaterial.WaveManager;
using GameMaterial.Entities.Towers;
using Graphics.Display;
using Doodle_Defense.GameMaterial;
using GameMaterial;

namespace Doodle_Defense.GameMaterial.Index
{
    class Book : AnimatedEntity
    {
        /// <summary>
        /// Read top to bottom, this is the order Update walks through. INITIALIZE resets and drops
        /// to IDLE_HIDDEN, ShowBook starts the three FADEIN steps that end in IDLE, HideBook starts
        /// the three FADEOUT steps, and EXIT loops back to INITIALIZE.
        /// </summary>
        private enum BookStates
        {
            INITIALIZE,
            IDLE_HIDDEN,

            FADEIN_SLIDE,
            FADEIN_ANIMATE,
            FADEIN_TABS,

            IDLE,

            FADEOUT_TABS,
            FADEOUT_ANIMATED,
            FADEOUT_SLIDE,
            EXIT,
        }
        /// <summary>
        /// Each value up to CLOSE gets a tab built from its name. TOTAL_TABS has no tab and is the
        /// fallback value when a tab's text does not parse.
        /// </summary>
        public enum BookTabs
        {
            ENEMIES,
            TOWERS,
            CLOSE,

            TOTAL_TABS,
        }
        public enum CycleButtons
        {
            CYCLE_LEFT,
            CYCLE_RIGHT,
        }

        /// <summary>
        /// Starts in INITIALIZE so the first Update sets the book up; until that Update has run,
        /// ShowBook is ignored because the state is not yet IDLE_HIDDEN.
        /// </summary>
        private BookStates BookState = BookStates.INITIALIZE;
        /// <summary>
        /// Starts as TOWERS, so the ChangeSelectedTab(ENEMIES) call at the end of the first opening
        /// is not skipped as a repeat.
        /// </summary>
        public BookTabs SelectedTab = BookTabs.TOWERS;
        /// <summary>
        /// Tab object for SelectedTab, pressed again on every Update so it stays highlighted; null
        /// until a tab is first chosen.
        /// </summary>
        private Tab TabSelected = null;
        private Tab[] Tabs;
        public Tab[] GetTabs { get { return Tabs; } }
        /// <summary>
        /// Fixed at 3, which must match Tabs.Length (CLOSE + 1) for the loops that use it to reach
        /// every tab.
        /// </summary>
        public int TotalTabs { get { return 3; } }

        public delegate void CloseBook();
        /// <summary>
        /// Invoked directly with no null check when the close tab is chosen, so it must be assigned
        /// before the book is opened.
        /// </summary>
        public CloseBook CloseBookDelegate = null;

        /// <summary>
        /// Slide motion is in pixels per frame. Book_Destination is the X the current slide stops
        /// at: 400 when sliding in and 900 when sliding out.
        /// </summary>
        private float Book_Speed_Cur = 0.0f;
        private int Book_Destination = 400;
        private float Book_Speed_Max = 20;
        private float Book_Acceleration = 1; // How Fast it gets to its top speed

        /// <summary>
        /// Left-page entry index remembered per tab, so switching tabs returns to the spread last
        /// viewed there.
        /// </summary>
        private int LeftPage_Enemies = 0;
        private int LeftPage_Towers = 0;

        public Page_Enemy[] Pages_Enemy;
        public Page_Tower[] Pages_Tower;

        public AnimatedEntity BookOpening;
        public AnimatedEntity BookOpen;

        public Button LeftArrow;
        public Button RightArrow;

        /// <summary>
        /// Holds both arrows so HandleInput can treat them in one loop.
        /// </summary>
        public List<Button> CycleButtonsList = new List<Button>();

        public Book()
            : base("Artwork\\Screens\\Miscellaneous\\Index-Closed", 1, 1, 3, .5f, true)
        {
            // Played forward to open the book and rewound to close it; its scale switches between
            // 2 while animating and 2.35 otherwise.
            BookOpening = new AnimatedEntity("Artwork\\Screens\\Miscellaneous\\Index-Animated", 1, 11, 2, .5f, true);
            BookOpening.scale *= 2;

            BookOpen = new AnimatedEntity("Artwork\\Screens\\Miscellaneous\\Index-Open", 1, 1, 3, .5f, true);

            // X 1000 is where the closed cover waits before sliding left to Book_Destination.
            position = new Vector2(1000, 175);

            #region MakingTabs
            // One tab per BookTabs value up to CLOSE, three in all.
            Tabs = new Tab[(int)BookTabs.CLOSE + 1];
            

            int tabDelay = 10;
            // Tabs start 10 pixels right of the book's left edge as it will sit at
            // Book_Destination, level with the top of the closed sprite. Each next tab is placed
            // its own width plus 5 further right.
            Vector2 tabPos = new Vector2(Book_Destination - boundingBox.Width / 2 + 10, position.Y - boundingBox.Height / 2);

            for (int i = 0; i < Tabs.Length; i++)
            {
                // The enum name passed here is what ChangeSelectedTab later compares with each
                // tab's ID. The last argument grows by tabDelay per index: 0, 10 and 20.
                Tabs[i] = new Tab(((BookTabs)i).ToString(), tabPos, depth + .01f, 1, tabDelay * i);
                Tabs[i].Visible = false;
                Tabs[i].position.Y += Tabs[i].boundingBox.Height - 5;
                Tabs[i].text.position.Y = Tabs[i].position.Y + 20;
                Tabs[i].curColor = Tabs[i].fullColor;

                tabPos.X += Tabs[i].boundingBox.Width + 5;
            }
            #endregion

            #region CreatePages
            // Left pages sit at X 135 and right pages at X 420. The entries given here are
            // replaced by ShowPageOnLeft once a tab opens.
            Pages_Enemy = new Page_Enemy[2];
            Pages_Enemy[0] = new Page_Enemy(Enemies.NORMAL, depth - .1f, new Vector2(135, 80));
            Pages_Enemy[1] = new Page_Enemy(Enemies.ARMORED, depth - .1f, new Vector2(420, 80));

            Pages_Tower = new Page_Tower[2];
            Pages_Tower[0] = new Page_Tower(Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 0, depth, new Vector2(135, 80));
            Pages_Tower[1] = new Page_Tower(Tower.TowerType.ARROW, Tower.TowerElement.NORMAL, 1, depth, new Vector2(420, 80));

            #endregion

            #region ArrowButtons
            // Both arrows are marked Visible but start transparent; they only fade in during
            // FADEIN_TABS.
            LeftArrow = new Button(CycleButtons.CYCLE_LEFT.ToString(), "Artwork\\Buttons\\HighScores\\Btn_CycleArrow",
                                   new Vector2(50, position.Y - 30), 2, 1, depth);
            LeftArrow.Visible = true;
            LeftArrow.curColor = Color.Transparent;
            RightArrow = new Button(CycleButtons.CYCLE_RIGHT.ToString(), "Artwork\\Buttons\\HighScores\\Btn_CycleArrow",
                       new Vector2(750, position.Y + LeftArrow.boundingBox.Height - 30), 2, 1, depth);
            RightArrow.Visible = true;
            RightArrow.curColor = Color.Transparent;
            // The right arrow reuses the left arrow's art turned half a turn. Its hit rectangle is
            // moved up and left by its own size to follow the turned sprite.
            RightArrow.rotation = (float)Math.PI;
            RightArrow.boundingBox.X -= RightArrow.boundingBox.Width;
            RightArrow.boundingBox.Y -= RightArrow.boundingBox.Height;

            CycleButtonsList.Add(LeftArrow);
            CycleButtonsList.Add(RightArrow);
            #endregion
        }

        public override void Update()
        {
            HandleInput();

            // Keeps the chosen tab pressed even if input handling released it earlier in this
            // frame.
            if (TabSelected != null)
            {
                TabSelected.ChangeState(true);
            }

            for (int i = 0; i < TotalTabs; i++)
            {
                Tabs[i].Update();
            }

            foreach (Page_Enemy page in Pages_Enemy)
            {
                page.Update();
            }

            foreach (Page_Tower page in Pages_Tower)
            {
                page.Update();
            }

            switch (BookState)
            {
                #region Initialize, Idle, Sliding
                // Puts everything back to the hidden start: the closed cover at X 1000 with speed
                // already at maximum, both book sprites stopped at the slide destination, and all
                // pages and tabs fading out. Runs on the first Update and again after every exit.
                case BookStates.INITIALIZE:
                    {
                        Visible = true;
                        
                        position = new Vector2(1000, 175);
                        Book_Speed_Cur = Book_Speed_Max;
                        Book_Destination = 400;

                        curColor = fullColor;
                        scale = 1;

                        Enabled = true;
                        SetPlayState(AnimationState.STOP);

                        BookOpening.scale = 2.35f;
                        BookOpening.position = new Vector2(Book_Destination, position.Y);
                        BookOpening.curColor = BookOpening.fullColor;
                        BookOpening.Enabled = true;
                        BookOpening.SetPlayState(AnimationState.STOP);

                        BookOpen.curColor = BookOpen.fullColor;
                        BookOpen.Enabled = true;
                        BookOpen.position = new Vector2(Book_Destination, position.Y);
                        BookOpen.SetPlayState(AnimationState.STOP);

                        Pages_Enemy[0].SetPageVisiblity(false);
                        Pages_Enemy[1].SetPageVisiblity(false);
                        Pages_Tower[0].SetPageVisiblity(false);
                        Pages_Tower[1].SetPageVisiblity(false);

                        SetTabsVisible(false);

                        BookState = BookStates.IDLE_HIDDEN;
                        break;
                    }
                case BookStates.FADEIN_SLIDE:
                    {
                        // Speed rises by 1 per frame. Once X is within 100 of 400, speed is reset
                        // to a share of the maximum in proportion to the distance left. At X 450
                        // speed becomes 20 * 0.5 = 10, and the next frame adds 1 and moves 11, so
                        // the cover eases in.
                        Book_Speed_Cur += Book_Acceleration;
                        position.X -= Book_Speed_Cur;
                        if (position.X - 400 < 100)
                        {
                            Book_Speed_Cur = (Book_Speed_Max * ((position.X - 400) / 100));
                        }

                        // Near 400 each step is little more than 1 pixel, so the cover snaps once
                        // within 3. The destination is then set to 900 ready for the slide out,
                        // and the cover is swapped for the opening animation.
                        if (position.X <= Book_Destination + 3)
                        {
                            position.X = Book_Destination;
                            Book_Destination = 900;
                            Book_Speed_Cur = 0;
                            BookOpening.Visible = true;
                            Visible = false;

                            BookState = BookStates.FADEIN_ANIMATE;
                        }
                        break;
                    }
                // Plays the opening animation until it reaches its last frame, then shows the
                // static open book and starts the tabs appearing.
                case BookStates.FADEIN_ANIMATE:
                    {
                        BookOpening.scale = 2;
                        BookOpening.SetPlayState(AnimationState.PLAY);
                        if (BookOpening.currentFrame == BookOpening.frames.Length - 1)
                        {
                            BookOpening.SetPlayState(AnimationState.STOP);
                            BookOpening.Visible = false;
                            BookOpen.Visible = true;
                            BookState = BookStates.FADEIN_TABS;
                            SetTabsVisible(true);
                        }
                        break;
                    }
                case BookStates.FADEIN_TABS:
                    {
                        BookOpening.scale = 2.35f;
                        LeftArrow.Transition(15, LeftArrow.fullColor);
                        RightArrow.Transition(15, RightArrow.fullColor);

                        // The book rests in IDLE only once every tab reports IDLE_VISIBLE, while
                        // the arrows fade in alongside.
                        bool tabsOpened = true;
                        for (int i = 0; i < TotalTabs; i++)
                        {
                            if (Tabs[i].CurrentState != Tab.TabState.IDLE_VISIBLE)
                            {
                                tabsOpened = false;
                            }
                        }

                        if (tabsOpened)
                        {
                            // If ENEMIES is still selected from an earlier opening, this call does
                            // nothing. The ShowPageOnLeft(0) below is then what brings the enemy
                            // pages back, clamped into range.
                            ChangeSelectedTab(Book.BookTabs.ENEMIES);
                            BookState = Book.BookStates.IDLE;
                            ShowPageOnLeft(0);
                        }
                        break;
                    }
                // The only state in which HandleInput acts.
                case BookStates.IDLE:
                    {
                        BookOpening.scale = 2.35f;
                        break;
                    }
                case BookStates.FADEOUT_TABS:
                    {
                        // Arrows fade out while the tabs hide. Once all three tabs are
                        // IDLE_HIDDEN, the open sprite is swapped for the animation set to its
                        // last frame, so the rewind starts from the fully open picture.
                        LeftArrow.Transition(15, Color.Transparent);
                        RightArrow.Transition(15, Color.Transparent);

                        bool tabsOpened = true;
                        for (int i = 0; i < TotalTabs; i++)
                        {
                            if (Tabs[i].CurrentState != Tab.TabState.IDLE_HIDDEN)
                            {
                                tabsOpened = false;
                                break;
                            }
                        }
                        if (tabsOpened)
                        {
                            BookState = BookStates.FADEOUT_ANIMATED;
                            BookOpen.Visible = false;
                            BookOpening.Visible = true;

                            BookOpening.currentFrame = BookOpening.frames.Length - 1;
                        }
                        break;
                    }
                case BookStates.FADEOUT_ANIMATED:
                    {
                        // Rewinds to frame 0, then shows the closed cover again for the slide out.
                        BookOpening.scale = 2;
                        BookOpening.SetPlayState(AnimationState.REWIND);
                        if (BookOpening.currentFrame == 0)
                        {
                            Book_Destination = 900;
                            BookOpening.SetPlayState(AnimationState.STOP);
                            BookState = BookStates.FADEOUT_SLIDE;
                            BookOpening.Visible = false;
                            Visible = true;
                        }
                        break;
                    }
                case BookStates.FADEOUT_SLIDE:
                    {
                        BookOpening.scale = 2.35f;
                        // The slide out accelerates by 1 per frame with no easing. From 400, 1 + 2
                        // + ... + 32 = 528 passes the 500 to 900, so it takes 32 frames before the
                        // X is clamped. EXIT then leads to INITIALIZE, which moves the cover to X
                        // 1000.
                        Book_Speed_Cur += Book_Acceleration;
                        position.X += Book_Speed_Cur;
                        if (position.X >= Book_Destination)
                        {
                            position.X = Book_Destination;
                            Book_Speed_Cur = 0;
                            BookState = BookStates.EXIT;
                        }
                        break;
                    }
                case BookStates.EXIT:
                    {
                        BookState = BookStates.INITIALIZE;
                        break;
                    }
                #endregion
            }

            base.Update();
        }

        public override void Draw()
        {
            base.Draw();
        }

        /// <summary>
        /// Both are false during every transition, which tells a book in motion from one at rest.
        /// </summary>
        public bool IsHidden { get { return BookState == BookStates.IDLE_HIDDEN; } }
        public bool IsShown { get { return BookState == BookStates.IDLE; } }

        /// <summary>
        /// Shows/redisplays the index.
        /// </summary>
        public void ShowBook()
        {
            // Ignored unless fully hidden, so repeated calls while the book moves do nothing.
            if (BookState == BookStates.IDLE_HIDDEN)
            {
                Visible = true;
                currentFrame = 0; // Just to make sure
                BookState = BookStates.FADEIN_SLIDE;
            }
        }

        /// <summary>
        /// Fades/hides the index from view.
        /// </summary>
        public void HideBook()
        {
            // Ignored unless resting in IDLE. The tabs are told to hide here, and FADEOUT_TABS
            // waits until they all finish.
            if (BookState == BookStates.IDLE)
            {
                BookState = BookStates.FADEOUT_TABS;
                for (int i = 0; i < TotalTabs; i++)
                {
                    Tabs[i].HideTab();
                }
            }
        }

        private void SetTabsVisible(bool b)
        {
            // CLOSE + 1 is the same count as Tabs.Length.
            for (int i = 0; i < (int)BookTabs.CLOSE + 1; i++)
            {
                if (b)
                {
                    Tabs[i].ShowTab();
                }
                else
                {
                    Tabs[i].HideTab();
                }
            }
        }

        /// <summary>
        /// Does nothing when tab is already selected. Otherwise it presses the tab whose ID matches
        /// and releases the rest, fades out the old tab's pages, then shows the new tab's pages at
        /// the spread last viewed there. Choosing CLOSE fades all four pages and calls
        /// CloseBookDelegate. SelectedTab is left at CLOSE, so the next opening switches back to
        /// ENEMIES.
        /// </summary>
        private void ChangeSelectedTab(BookTabs tab)
        {
            Tab t = null;

            if (tab != SelectedTab)
            {
                foreach (Tab e in Tabs)
                {
                    if (e.ID == tab.ToString())
                    {
                        e.ChangeState(true);
                        t = e;
                    }
                    else
                    {
                        e.ChangeState(false);
                    }
                }

                // CLOSE shows no pages, so it has no case here.
                switch(SelectedTab)
                {
                    case BookTabs.ENEMIES:
                        {
                            Pages_Enemy[0].SetPageVisiblity(false);
                            Pages_Enemy[1].SetPageVisiblity(false);
                            break;
                        }
                    case BookTabs.TOWERS:
                        {
                            Pages_Tower[0].SetPageVisiblity(false);
                            Pages_Tower[1].SetPageVisiblity(false);
                            break;
                        }
                }

                TabSelected = t;

                SelectedTab = tab;
                switch (tab)
                {
                    case BookTabs.CLOSE:
                        {
                            Pages_Enemy[0].SetPageVisiblity(false);
                            Pages_Enemy[1].SetPageVisiblity(false);
                            Pages_Tower[0].SetPageVisiblity(false);
                            Pages_Tower[1].SetPageVisiblity(false);
                            CloseBookDelegate();
                            break;
                        }
                    case BookTabs.ENEMIES:
                        {
                            Pages_Enemy[0].SetPageVisiblity(true);
                            Pages_Enemy[1].SetPageVisiblity(true);
                            ShowPageOnLeft(LeftPage_Enemies);
                            break;
                        }
                    case BookTabs.TOWERS:
                        {
                            Pages_Tower[0].SetPageVisiblity(true);
                            Pages_Tower[1].SetPageVisiblity(true);
                            ShowPageOnLeft(LeftPage_Towers);
                            break;
                        }
                    default: break;
                }
            }
        }

        /// <summary>
        /// Acts only in IDLE and only on input nothing else has resolved; any hit sets
        /// InputResolved so later handlers skip it. On press, the control under the touch is shown
        /// pressed and any other pressed one is released. On release, the hit tab is chosen or the
        /// hit arrow turns the pages.
        /// </summary>
        private void HandleInput()
        {
            if (BookState == BookStates.IDLE)
            {
                if (InputManager.IsPressed && InputManager.InputResolved == false)
                {
                    foreach (Tab tab in Tabs)
                    {
                        if (tab.boundingBox.Contains(InputManager.touchLocation))
                        {
                            InputManager.InputResolved = true;
                            if (tab.isPressed == false)
                            {
                                tab.ChangeState(true);
                            }
                        }
                        else
                        {
                            if (tab.isPressed)
                            {
                                tab.ChangeState(false);
                            }
                        }
                    }

                    foreach (Button b in CycleButtonsList)
                    {
                        if (b.boundingBox.Contains(InputManager.touchLocation))
                        {
                            InputManager.InputResolved = true;
                            if (b.isPressed == false)
                            {
                                b.ChangeState(true);
                            }
                        }
                        else
                        {
                            if (b.isPressed)
                            {
                                b.ChangeState(false);
                            }
                        }
                    }
                }
                if (InputManager.IsReleased && InputManager.InputResolved == false)
                {
                    foreach (Tab tab in Tabs)
                    {
                        if (tab.boundingBox.Contains(InputManager.touchLocation))
                        {
                            InputManager.InputResolved = true;
                            tab.ChangeState(false);

                            bool found = true;
                            BookTabs newTab = BookTabs.TOTAL_TABS;
                            try
                            {
                                // The tab text is parsed back to a BookTabs value ignoring case.
                                // Text that matches no name throws and is skipped, leaving the
                                // selection unchanged.
                                newTab = (BookTabs)Enum.Parse(typeof(BookTabs), tab.text.Text, true);
                            }
                            catch (Exception e)
                            {
                                found = false;
                            }
                            if (found)
                            {
                                ChangeSelectedTab(newTab);
                            }
                        }
                        else
                        {
                            if (tab.isPressed)
                            {
                                tab.ChangeState(false);
                            }
                        }
                    }

                    foreach (Button b in CycleButtonsList) 
                    {
                        if (b.boundingBox.Contains(InputManager.touchLocation))
                        {
                            InputManager.InputResolved = true;
                            b.ChangeState(false);
                            // Each arrow moves two entries, one full spread. ShowPageOnLeft clamps
                            // the result, so stepping past either end stays in range.
                            if (b.ID == CycleButtons.CYCLE_LEFT.ToString())
                            {
                                if (SelectedTab == BookTabs.ENEMIES)
                                {
                                    ShowPageOnLeft(LeftPage_Enemies - 2);
                                }
                                else if (SelectedTab == BookTabs.TOWERS)
                                {
                                    ShowPageOnLeft(LeftPage_Towers - 2);
                                }
                            }
                            else
                            {
                                if (SelectedTab == BookTabs.ENEMIES)
                                {
                                    ShowPageOnLeft(LeftPage_Enemies + 2);
                                }
                                else if (SelectedTab == BookTabs.TOWERS)
                                {
                                    ShowPageOnLeft(LeftPage_Towers + 2);
                                }
                            }
                        }
                        else
                        {
                            if (b.isPressed)
                            {
                                b.ChangeState(false);
                            }
                        }
                    }
                }
            }

            // Runs in every state and re-presses the selected tab after a release has unpressed
            // it.
            foreach (Tab tab in Tabs)
            {
                if (tab.text.Text == SelectedTab.ToString())
                {
                    tab.ChangeState(true);
                }
            }
        }

        /// <summary>
        /// Fills the selected tab's two pages with entry pageNumber and the one after it.
        /// pageNumber is first brought into range and rounded down to even, so 5 becomes 4. The
        /// result is stored so the tab reopens at the same spread. Does nothing for CLOSE.
        /// </summary>
        private void ShowPageOnLeft(int pageNumber)
        {
            if (SelectedTab == BookTabs.ENEMIES)
            {
                // Values at or past NEXTINLINE go to DIVIDING and values below NORMAL go to
                // NORMAL, neither of them rounded to even.
                if (pageNumber >= (int)Enemies.NEXTINLINE) // Base Case
                {
                    pageNumber = (int)Enemies.DIVIDING;
                }
                else if (pageNumber < (int)Enemies.NORMAL) // Base Case
                {
                    pageNumber = (int)Enemies.NORMAL;
                }
                else
                {
                    pageNumber = (pageNumber / 2) * 2;
                }

                Pages_Enemy[0].ChangeEnemyOnPage((Enemies)(pageNumber));
                Pages_Enemy[0].SetPageVisiblity(true);

                // The right page is refilled only when a next enemy exists before NEXTINLINE.
                if (pageNumber + 1 < (int)Enemies.NEXTINLINE)
                {
                    Pages_Enemy[1].ChangeEnemyOnPage((Enemies)(pageNumber + 1));
                    Pages_Enemy[1].SetPageVisiblity(true);
                }

                LeftPage_Enemies = pageNumber;
            }
            else if (SelectedTab == BookTabs.TOWERS)
            {
                // Past the end goes to the last even index: with 7 towers, ((7 - 1) / 2) * 2 = 6,
                // and with 8 towers it is also 6.
                if (pageNumber >= TowerDictionary.Dictionary_Tower.Count) // Base Case
                {
                    pageNumber = ((TowerDictionary.Dictionary_Tower.Count - 1)/ 2) * 2;
                }
                else if (pageNumber < 0) // Base Case
                {
                    pageNumber = 0;
                }
                else
                {
                    pageNumber = ((pageNumber) / 2) * 2; 
                }

                DTower t = TowerDictionary.Dictionary_Tower[pageNumber];
                Pages_Tower[0].ChangeTowerOnPage(t.type, t.element, t.level);
                Pages_Tower[0].SetPageVisiblity(true);

                // With an odd count the last spread has no right entry, so that page fades out;
                // with 7 towers, index 6 stands alone on the left.
                if (pageNumber + 1 < TowerDictionary.Dictionary_Tower.Count)
                {
                    t = TowerDictionary.Dictionary_Tower[pageNumber + 1];
                    Pages_Tower[1].ChangeTowerOnPage(t.type, t.element, t.level);
                    Pages_Tower[1].SetPageVisiblity(true);
                }
                else
                {
                    Pages_Tower[1].SetPageVisiblity(false);
                }

                LeftPage_Towers = pageNumber;
            }
        }

    }
}
