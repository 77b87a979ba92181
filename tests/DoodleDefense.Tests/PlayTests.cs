/*
 * Gameplay tests: most start level 2 or survival through the Play helpers and act by tapping grid
 * nodes and menu buttons, checking gold, lives, score and the results icon; the rest build a wave
 * manager, a pathing grid, a tower manager or enemies directly and step them by hand. Game state
 * such as Statistics, GameController, Pathing.nodeGrid and LevelLoader.LoadedLevel is static and
 * shared, so each test leaves its level or restores what it replaced. Level 2 runs inside
 * KeptSaves so the saves it changes are put back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using GameMaterial;
using GameMaterial.Entities;
using GameMaterial.Entities.Enemies;
using GameMaterial.Entities.Towers;
using GameMaterial.LevelLoader;
using GameMaterial.Menu;
using GameMaterial.Miscellaneous;
using Graphics.Animation;
using Path_Finding;
using Xunit;

namespace DoodleDefense.Tests
{
    [Collection("Game")]
    public class PlayTests
    {
        readonly GameFixture game;

        public PlayTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void ALevelIsWonByTowersBoughtWithGold()
        {
            PlayLevel2(() =>
            {
                int gold = Statistics.gold;
                Node(3, 3);
                Play.Tap("0"); // an arrow tower
                // The arrow tower costs 10 gold.
                Assert.Equal(gold - 10, Statistics.gold);
                Play.Tap("EXIT");
                Play.Tap("Speed");
                Play.Tap("Speed");
                int time = Statistics.timeToNextWave;
                Play.Frames(10);
                // After two Speed taps the countdown falls 30 in 10 frames, 3 per frame.
                Assert.Equal(time - 30, Statistics.timeToNextWave); // at three times the speed
                Play.Tap("Next");
                Assert.Equal("1/6", GameController.waveManager.sCurrentWaveNum.Text);
                Assert.True(Statistics.score > 0); // the bonus for an early wave
                Play.Frames(300);
                Assert.True(Statistics.eneKilled > 0);
                // Gold moves only by the purchase and the kills' rewards.
                Assert.Equal(gold - 10 + Statistics.goldEarned, Statistics.gold);
                Node(3, 3);
                Play.Tap("0"); // the gold earned upgrades it
                // Up to 6000 frames are given for the waves to end on the results screen.
                Play.Until("WINLOSS", 6000);
                Assert.Equal(0, ResultIcon());
            });
        }

        [Fact]
        public void ALevelWithNoTowersIsLostAsItsEnemiesLeak()
        {
            PlayLevel2(() =>
            {
                int lives = Statistics.lives;
                Play.Tap("Speed");
                Play.Tap("Speed");
                Play.Tap("Next");
                Play.Frames(300);
                Assert.True(Statistics.eneLeaked > 0);
                // Each leaked enemy costs one life.
                Assert.Equal(lives - Statistics.eneLeaked, Statistics.lives);
                // At most 1000 rounds of 10 frames, sending the next wave whenever allowed so the
                // level ends sooner.
                for (int i = 0; i < 1000 && Play.Screen == "INGAME"; i++)
                {
                    if (GameController.waveManager.canSkipToNextWave)
                        Play.Tap("Next");
                    Play.Frames(10);
                }
                Assert.Equal(1, ResultIcon());
            });
        }

        [Fact]
        public void AWallThatWouldCloseEveryPathIsRefused()
        {
            PlaySurvival(() =>
            {
                int gold = Statistics.gold;
                // Walls go down column 1, rows 0 to 5, at 3 gold each.
                for (int y = 0; y < 6; y++)
                {
                    Node(1, y);
                    Play.Tap("4"); // a wall
                }
                // Row 6 is the column's last open cell; a wall there would close every path, so
                // the menu stays shut, the cell open and only 6 times 3 gold is spent.
                Node(1, 6);
                Assert.False(TowerMenu.isOpen);
                Assert.True(Pathing.nodeGrid[1, 6].open);
                Assert.Equal(gold - 6 * 3, Statistics.gold);
            });
        }

        [Fact]
        public void ATowerPlacedAfterAWallPaysItsRepetitionCharge()
        {
            PlaySurvival(() =>
            {
                int gold = Statistics.gold;
                Node(4, 0);
                Play.Tap("0"); // an arrow tower
                Play.Tap("EXIT");
                Node(4, 2);
                Play.Tap("4"); // a wall
                Node(4, 4);
                Play.Tap("0"); // a second arrow tower
                // 10 for the first arrow, 3 for the wall, then 10 plus a 5 charge for the second
                // arrow: 28 in all.
                Assert.Equal(gold - 10 - 3 - (10 + 5), Statistics.gold);
            });
        }

        [Fact]
        public void AHighlightMovedOntoATowerIsNoLongerValid()
        {
            game.Run(() =>
            {
                GridHighlight highlight = new GridHighlight();
                highlight.SetValidTo(true, false); // an empty tile
                highlight.SetValidTo(true, true); // then one holding a tower
                Assert.False(highlight.isValid);
            });
        }

        [Fact]
        public void APointBeyondTheGridFindsTheDefaultPathFromItsNearestCell()
        {
            game.Run(() =>
            {
                Pathing path = new Pathing(50, new Point(76, 26), 14, 7, new Point(0, 6), new Point(13, 0));
                // The last cell is nodeGrid[13, 6]; a point past it, at (790, 470), must give the
                // same default path point as that cell's position.
                Point corner = path.FindClosestDefaultPath(Pathing.nodeGrid[13, 6].pos.ToVector2());
                Assert.Equal(corner, path.FindClosestDefaultPath(new Vector2(790, 470)));
            });
        }

        [Fact]
        public void InfinitePlayGoesOnPastALevelsOnlyWave()
        {
            game.Run(() =>
            {
                Level level = LevelLoader.LoadedLevel;
                // A level named ONE with a single wave replaces the loaded level until finally
                // puts it back.
                LevelLoader.LoadedLevel = new Level("ONE", 1, new List<Wave> { new Wave(WaveManager.Enemies.NORMAL, 1, 0, false) });
                try
                {
                    WaveManager waves = new WaveManager(120, new List<Pt> { new Pt(0, 3) }, new List<Pt> { new Pt(13, 3) });
                    waves.ReInitializeWaveData(true, 0, 0);
                    // A wave added beyond the level's only one must still spawn: up to 600 updates
                    // are given for a second enemy, and the manager must not report itself
                    // complete.
                    waves.AddNewWave(1, WaveManager.Enemies.NORMAL, 0, false);
                    for (int i = 0; i < 600 && waves.listOfActiveEnemies.Count < 2; i++)
                    {
                        waves.Update();
                    }
                    Assert.Equal(2, waves.listOfActiveEnemies.Count);
                    Assert.False(waves.IsWaveManagerComplete());
                }
                finally
                {
                    LevelLoader.LoadedLevel = level;
                }
            });
        }

        [Fact]
        public void ATowerIsUpgradedToAnElementThenByLevelAndSoldForThreeQuarters()
        {
            PlaySurvival(() =>
            {
                int gold = Statistics.gold;
                Node(4, 0);
                Play.Tap("0"); // an arrow tower
                Play.Tap("1"); // made ice
                Play.Tap("1"); // then ice level 2
                Tower tower = GameController.towerManager.towers.Single(t => t.gridLocation == new Point(4, 0));
                // Total cost 36 is 10 for the arrow, 10 to make it ice and 16 for ice level 2.
                Assert.Equal((Tower.TowerElement.ICE, 2, 10 + 10 + 16), (tower.element, tower.level, tower.totalCost));
                Play.Tap("2"); // level 3 costs more than is left
                // Unaffordable, the tap changes nothing: the same tower stands and gold is still
                // 36 less.
                Assert.Equal((tower, gold - 36), (GameController.towerManager.towers.Single(t => t.gridLocation == new Point(4, 0)), Statistics.gold));
                Play.Tap("Sell");
                // Selling returns 27, three quarters of 36, and reopens the cell for paths.
                Assert.Equal(gold - 36 + 27, Statistics.gold);
                Assert.True(Pathing.nodeGrid[4, 0].open);
            });
        }

        [Fact]
        public void ADividingEnemyBroughtDownGoesOnAsItsNextStage()
        {
            PlaySurvival(() =>
            {
                // one walks in as the wave manager sends one
                WaveManager waves = GameController.waveManager;
                Pathing path = waves.pathing[0];
                path.FindPath(path.GridPointStart, path.GridPointEnd, true, true, true);
                Entity enemy = new Dividing(Vector2.Zero, 1, Dividing.Stage.FULL);
                enemy.StartNewPath(path.path, path.pathNodeCount);
                enemy.Enabled = enemy.Visible = true;
                waves.listOfActiveEnemies.Add(enemy);
                GameController.QueueAdditionalContent.Add(enemy);
                // FULL, then HALF (frame 1), then LONE (frame 0)
                Vector2 at = Vector2.Zero;
                foreach (int frame in new[] { 1, 0 })
                {
                    Play.Frames(20);
                    Assert.NotEqual(at, enemy.position); // on its way
                    at = enemy.position;
                    int gold = Statistics.gold;
                    // Damage equal to its current HP brings it down; one frame later its reward is
                    // paid and the next stage stands where it fell, found as the only Dividing in
                    // the list.
                    enemy.TakeDamage(enemy.CUR_HP, 0, 0);
                    Play.Frames(1);
                    Assert.Equal(gold + enemy.reward, Statistics.gold);
                    enemy = waves.listOfActiveEnemies.OfType<Dividing>().Single();
                    Assert.Equal((frame, at), (enemy.currentFrame, enemy.position));
                }
                enemy.TakeDamage(enemy.CUR_HP, 0, 0);
                Play.Frames(1);
                // The last stage leaves nothing behind.
                Assert.Empty(waves.listOfActiveEnemies.OfType<Dividing>());
            });
        }

        [Fact]
        public void FlyingEnemiesCrossTheWallsThatWalkersGoAround()
        {
            game.Run(() =>
            {
                WaveManager waves = new WaveManager(120, new List<Pt> { new Pt(0, 3) }, new List<Pt> { new Pt(13, 3) });
                // a wall across the grid, open at its top only
                for (int y = 1; y < 7; y++)
                {
                    Pathing.nodeGrid[6, y].open = false;
                }
                waves.ReInitializeWaveData(false, 0, 0);
                waves.AddNewWave(1, WaveManager.Enemies.FLYING, 0, false);
                waves.AddNewWave(1, WaveManager.Enemies.NORMAL, 0, false);
                for (int i = 0; i < 300 && waves.listOfActiveEnemies.Count < 2; i++)
                {
                    waves.Update();
                }
                Entity flyer = waves.listOfActiveEnemies[0], walker = waves.listOfActiveEnemies[1];
                Vector2 gap = Pathing.nodeGrid[6, 0].pos.ToVector2();
                // The gap at the top of column 6 is on the walker's path but not on the flyer's.
                Assert.DoesNotContain(gap, flyer.nodePath);
                Assert.Contains(gap, walker.nodePath);
            });
        }

        [Fact]
        public void IceSlowsAndFireBurnsForTheirDuration()
        {
            game.Run(() =>
            {
                TowerManager towers = new TowerManager();
                towers.towerDictionary.LoadData();
                // Level 1 arrow stats for each element give the values an arrow passes to
                // TakeDamage.
                Stats ice = towers.GetTowerData(Tower.TowerElement.ICE, Tower.TowerType.ARROW, 1).stats;
                Stats fire = towers.GetTowerData(Tower.TowerElement.FIRE, Tower.TowerType.ARROW, 1).stats;
                Entity slowed = Walker();
                Entity burnt = Walker();
                // hit as an arrow hits
                slowed.TakeDamage(ice.damage, ice.uDuration, ice.uDamage);
                burnt.TakeDamage(fire.damage, fire.uDuration, fire.uDamage);
                int hit = burnt.CUR_HP;
                // While slowed, the first step covers speed times one plus the ice effect, to
                // three decimals.
                Assert.Equal(slowed.speed * (1 + ice.uDamage), Step(slowed), 3);
                // After uDuration steps in all, the slow is over and a step is back to full speed.
                for (int i = 1; i < ice.uDuration; i++)
                {
                    Step(slowed);
                }
                Assert.Equal(slowed.speed, Step(slowed), 3);
                // Twice the fire duration makes sure the burn has run out; the HP lost to it is
                // its effect times its duration, rounded.
                for (int i = 0; i < 2 * fire.uDuration; i++)
                {
                    Step(burnt);
                }
                Assert.Equal(hit - (int)Math.Round(fire.uDamage * fire.uDuration), burnt.CUR_HP);
            });
        }

        // an enemy on its way along a long straight path, started as the wave manager starts one
        static Entity Walker()
        {
            Entity enemy = new Normal(Vector2.Zero, 10, false);
            // A two-point path 2000 pixels long leaves room for every step taken here.
            enemy.StartNewPath(new List<Point> { new Point(2000, 0), new Point(0, 0) }, 2);
            Step(enemy);
            return enemy;
        }

        // one update of an enemy; how far it went
        static float Step(Entity enemy)
        {
            Vector2 at = enemy.position;
            enemy.Update();
            return Vector2.Distance(at, enemy.position);
        }

        /// <summary>
        /// Grid cells are 50 pixels apart from (101, 51), so Node(3, 3) taps (251, 201).
        /// </summary>
        static void Node(int x, int y) => Play.Tap(101 + 50 * x, 51 + 50 * y);

        // level 2, opened by a star on level 1 as its tutorial gives; left through the results
        void PlayLevel2(Action play)
        {
            game.Run(() =>
            {
                using (new KeptSaves())
                {
                    Play.OpenLevel2();
                    Play.StartLevel("2");
                    play();
                    // Enter for the score's name on the soft keyboard, then the level selection and the title
                    Play.Type("");
                    Play.Frames(60);
                    Play.LeaveResults();
                }
            });
        }

        // survival, open from the start; left through the pause screen
        void PlaySurvival(Action play)
        {
            game.Run(() =>
            {
                Play.StartLevel("SURVIVAL");
                play();
                Play.LeaveLevel();
            });
        }

        // the results' win (0) or loss (1) icon
        static int ResultIcon()
        {
            Assert.Equal("WINLOSS", Play.Screen);
            Play.Frames(1);
            // The icon is read from the results screen's private field once a frame has passed.
            return Shown.Private<AnimatedEntity>("WinLoseIcon").currentFrame;
        }
    }
}
