/*
 * Runs a level's waves as a state machine that advances one step per call to Update. It goes from
 * INITIALIZATION to PREPTIME, then alternates SPAWNINGUNITS and BETWEENWAVES until the last finite
 * wave has spawned, then moves to FINISHING and EXIT. Calls run in this order: constructor,
 * ReInitializeWaveData, AddNewWave for each wave, then Update every tick. waves[0] is the wave
 * being spawned or the one waiting next, and it is removed only after its last unit is released.
 * Each unit takes a route from one Pathing object in turn and joins listOfActiveEnemies, which
 * FindNewPathForAllCreeps can re-route. Wave number, total and countdown live in Statistics static
 * fields, and the property setters also refresh the on-screen labels.
 */
using GameMaterial.Entities.Enemies;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using GameMaterial.Miscellaneous;

namespace GameMaterial
{
    public class WaveManager
    {
        /// <summary>
        /// Wave types; each name is also used to build enemy sprite paths in WaveOrderOverlay.
        /// NEXTINLINE marks a level entry whose type, when endless waves are generated, is taken
        /// from a rotating index over the other entries.
        /// </summary>
        public enum Enemies
        {
            NORMAL,
            ARMORED,
            SPEED,
            FLYING,
            DIVIDING,
            PARACHUTE,
            NEXTINLINE
        }
        #region Variables And Objects
        public Graphics.Display.FloatingText sCurrentWaveNum { get; private set; }
        public string sWaveCount;
        /// <summary>
        /// One route finder per spawn point; units are spread over them in turn, and a unit's
        /// _PathIdentifier indexes back into this list.
        /// </summary>
        public List<Path_Finding.Pathing> pathing = new List<Path_Finding.Pathing>();
        public int TotalPaths { get { return pathing.Count; } }
        private int timeBetweenWaves;
        private int timeBeforeFirstWave;
        private int timeBetweenUnits;
        private int currentUnitNum;
        private bool isWaveManagerCompleted;

        public List<GameMaterial.Entities.Enemies.Entity> listOfActiveEnemies = new List<GameMaterial.Entities.Enemies.Entity>();
        public WaveOrderOverlay waveOrderOverlay;

        /// <summary>
        /// Grid origin in pixels and node size handed to every Pathing; both constructors build 14
        /// by 7 node grids.
        /// </summary>
        private Point _GridStartingPos = new Point(76, 26);
        private int _GridNodeSize = 50;

        /// <summary>
        /// Setting this also rewrites the wave label: for example, 3 with sWaveCount "10" shows
        /// "3/10", or just "3" when waves_max is -1 (endless).
        /// </summary>
        private int CurrentWaveNum
        {
            get { return Statistics.waves_cur; }
            set
            {
                Statistics.waves_cur = value;
                if (Statistics.waves_max != -1)
                    sCurrentWaveNum.Text = value.ToString() + "/" + sWaveCount;
                else
                    sCurrentWaveNum.Text = value.ToString();

            }
        }
        /// <summary>
        /// -1 means endless waves. The string copy feeds the wave label, so it must be set before
        /// CurrentWaveNum for the label to show the right total.
        /// </summary>
        private int WaveCount
        {
            get { return Statistics.waves_max; }
            set
            {
                sWaveCount = value.ToString();
                Statistics.waves_max = value;
            }
        }
        public Graphics.Display.FloatingText sTimeBeforeNextEvent { get; private set; }
        /// <summary>
        /// Countdown in Update ticks; the label shows it divided by 30, so 95 reads "3", and
        /// anything at or below zero reads "0".
        /// </summary>
        public int TimeBeforeNextWave
        {
            get { return Statistics.timeToNextWave; }
            private set
            {
                Statistics.timeToNextWave = value;
                if (value <= 0)
                    sTimeBeforeNextEvent.Text = "0";
                else
                    sTimeBeforeNextEvent.Text = (value / 30).ToString();
            }
        }
        /// <summary>
        /// Ticks until the next unit of the current wave spawns; it starts at 0, so the very first
        /// unit appears on the first SPAWNINGUNITS tick.
        /// </summary>
        private int _timeBeforeNextUnit;
        public List<Wave> waves { get; private set; }
        public bool canSkipToNextWave;
        private WaveStages waveStage;
        public enum WaveStages
        {
            INITIALIZATION,
            PREPTIME,
            SPAWNINGUNITS,
            BETWEENWAVES,
            FINISHING,
            EXIT
        }
        /// <summary>
        /// True only once FINISHING has run and every spawned enemy has left listOfActiveEnemies.
        /// </summary>
        public bool IsWaveManagerComplete()
        {
            if (isWaveManagerCompleted && listOfActiveEnemies.Count == 0)
                return true;

            return false;
        }
        /// <summary>
        /// Index of the path the next unit uses; it wraps to 0 after the last path and is not reset
        /// between waves, so the rotation carries across waves.
        /// </summary>
        private int _LastSpawnedPath;
        #endregion
        #region Constructor and External Method Extensions
        /// <summary>
        /// Builds a single route across the grid from node (0,6) to node (13,0).
        /// Wave.nextEnemyCount is static and reset here so the endless-mode type rotation starts
        /// from the first level entry.
        /// </summary>
        public WaveManager(int _timeBetweenUnits)
        {
            Wave.nextEnemyCount = 0;
            waveStage = WaveStages.INITIALIZATION;
            isWaveManagerCompleted = false;
            this.sCurrentWaveNum = new Graphics.Display.FloatingText(Graphics.Display.FloatingText.Alignment.MIDDLE,
                                                                     new Rectangle(491, 449, 50, 20), Doodle_Defense.Game1.font_Sketch, Color.Blue, 0.25f);
            this.sTimeBeforeNextEvent = new Graphics.Display.FloatingText(Graphics.Display.FloatingText.Alignment.MIDDLE, new Rectangle(3, 41, 45, 20),
                                                                          Doodle_Defense.Game1.font_Sketch, Color.Black, 0.05f);

            // These go through the setters, so the labels created just above must already exist.
            CurrentWaveNum = 0;
            TimeBeforeNextWave = 0;

            this.timeBetweenUnits = _timeBetweenUnits;

            waves = new List<Wave>();

            pathing.Clear();
            pathing.Add(new Path_Finding.Pathing(_GridNodeSize, _GridStartingPos, 14, 7, new Point(0, 6), new Point(13, 0)));

            waveOrderOverlay = new WaveOrderOverlay(waves);
        }
        /// <summary>
        /// Pairs each start with the end at the same index; a start without a matching end is
        /// routed to node (6,0), and surplus ends are ignored.
        /// </summary>
        public WaveManager(int _timeBetweenUnits, List<GameMaterial.LevelLoader.Pt> Starts, List<GameMaterial.LevelLoader.Pt> Ends)
        {
            Wave.nextEnemyCount = 0;
            waveStage = WaveStages.INITIALIZATION;
            isWaveManagerCompleted = false;
            this.sCurrentWaveNum = new Graphics.Display.FloatingText(Graphics.Display.FloatingText.Alignment.MIDDLE,
                                                                     new Rectangle(491, 449, 50, 20), Doodle_Defense.Game1.font_Sketch, Color.Blue, 0.25f);
            this.sTimeBeforeNextEvent = new Graphics.Display.FloatingText(Graphics.Display.FloatingText.Alignment.MIDDLE, new Rectangle(3, 41, 45, 20),
                                                                          Doodle_Defense.Game1.font_Sketch, Color.Black, 0.05f);

            CurrentWaveNum = 0;
            TimeBeforeNextWave = 0;

            this.timeBetweenUnits = _timeBetweenUnits;

            waves = new List<Wave>();

            pathing.Clear();
            int counter = 0;
            foreach (var pt in Starts)
            {
                GameMaterial.LevelLoader.Pt e = new GameMaterial.LevelLoader.Pt(6, 0);
                if(Ends.Count>counter)
                    e = Ends[counter];
                pathing.Add(new Path_Finding.Pathing(_GridNodeSize, _GridStartingPos, 14, 7, new Point(pt.X, pt.Y), new Point(e.X,e.Y)));
                counter++;
            }

            waveOrderOverlay = new WaveOrderOverlay(waves);
        }
        /// <summary>
        /// Must run before the first Update: INITIALIZATION reads timeBeforeFirstWave and treats
        /// WaveCount == -1 as endless mode. A finite count of 0 set here is replaced by waves.Count
        /// there.
        /// </summary>
        public void ReInitializeWaveData(bool _isInfinite, int _timeBeforeFirstWave, int _timeBetweenWaves)
        {
            if (_isInfinite)
                WaveCount = -1;
            else
                WaveCount = 0;

            this.timeBeforeFirstWave = _timeBeforeFirstWave;
            this.timeBetweenWaves = _timeBetweenWaves;
        }
        /// <summary>
        /// Each enemy's position is overwritten once per path, so it ends at the entry point of the
        /// last path in the list.
        /// </summary>
        public void AddNewWave(int _count, Enemies _type, int _level, bool _boss)
        {
            Wave w = new Wave();
            w.CreateNewWave(_count, _type, _level, _boss);
            foreach (var path in pathing)
            {
                foreach (var c in w.enemies)
                {
                    c.position = new Vector2(path.entryPoint.X, path.entryPoint.Y);
                }
            }
            waves.Add(w);
        }
        /// <summary>
        /// Zeroing the countdown makes the next Update start the wave, since PREPTIME fires on
        /// exactly 0 and BETWEENWAVES on anything below 1. The call has no effect while units are
        /// spawning or after the last wave.
        /// </summary>
        public void SkipToNextWave()
        {
            if (waveStage == WaveStages.BETWEENWAVES || waveStage == WaveStages.PREPTIME)
                this.TimeBeforeNextWave = 0;
        }
        #endregion
        #region Main Method For Waves And Unit Spawning
        /// <summary>
        /// Each call handles one stage, and a stage change takes effect on the following call.
        /// </summary>
        public void Update()
        {
            switch (waveStage)
            {
                case WaveStages.INITIALIZATION:
                    {
                        waveStage = WaveStages.PREPTIME;
                        TimeBeforeNextWave = this.timeBeforeFirstWave;
                        // Waves must already be queued: the finite total is taken from
                        // waves.Count, and the bonus sum below reads enemies[0] of every wave, so
                        // every wave needs at least one enemy.
                        if (WaveCount != -1)
                            WaveCount = waves.Count;
                        CurrentWaveNum = 0;
                        canSkipToNextWave = true;

                        #region Statistics

                        if (WaveCount != -1)
                        {
                            // Upper bound for the time bonus: first delay plus 150, plus, for each
                            // wave, the gap after it and the time to spawn all but its first unit.
                            // For example, gap 300, timeBetweenUnits 60, speed 2 and 10 enemies
                            // add 300 + 30 * 9 = 570.
                            Statistics.max_timeBonus = timeBeforeFirstWave;
                            Statistics.max_timeBonus += 150;
                            for (int i = 0; i < waves.Count; i++)
                                Statistics.max_timeBonus += timeBetweenWaves + (int)(timeBetweenUnits / waves[i].enemies[0].speed * (waves[i].enemies.Count() - 1));
                        }
                        else
                        {
                            Statistics.max_timeBonus = 0;
                        }


                        #endregion
                        break;
                    }
                case WaveStages.PREPTIME:
                    {
                        // A countdown of -1 holds the prep stage until SkipToNextWave sets it to
                        // 0.
                        if (TimeBeforeNextWave != -1)
                        {
                            // Post-decrement, so the test sees the old value: a start value of 2
                            // triggers on the third call.
                            if (TimeBeforeNextWave-- == 0)
                            {
                                waveStage = WaveStages.SPAWNINGUNITS;
                                Audio.SoundManager.PlaySound("WaveStart");

                                // The new countdown covers releasing every unit of this wave plus
                                // the gap after it, and it keeps running through SPAWNINGUNITS.
                                TimeBeforeNextWave = timeBetweenWaves + (int)(timeBetweenUnits / waves[0].enemies[0].speed * (waves[0].enemies.Count() - 1));
                                CurrentWaveNum++;
                                canSkipToNextWave = false;

                                waveOrderOverlay.AdvanceWaveOrder();

                                #region Statistics

                                Statistics.rnd_dmg = 0;
                                Statistics.firstcontact = Statistics.timePlayed + 30;
                                Statistics.rnd_start = Statistics.timePlayed + 30;


                                #endregion
                            }
                        }
                        break;
                    }
                case WaveStages.BETWEENWAVES:
                    {
                        // Fires once the old countdown value is 0 or less; waves[0] is now the
                        // next wave, because the finished one was removed at the end of spawning.
                        if (TimeBeforeNextWave-- < 1)
                        {
                            CurrentWaveNum++;
                            waveStage = WaveStages.SPAWNINGUNITS;
                            Audio.SoundManager.PlaySound("WaveStart");

                            // On the last finite wave no further countdown is shown.
                            if (waves.Count - 1 <= 0 && WaveCount != -1) { TimeBeforeNextWave = 0; }
                            else
                                TimeBeforeNextWave = timeBetweenWaves + (int)(timeBetweenUnits / waves[0].enemies[0].speed * (waves[0].enemies.Count() - 1));
                            canSkipToNextWave = false;

                            waveOrderOverlay.AdvanceWaveOrder();

                            #region Statistics

                            Statistics.rnd_dmg = 0;
                            Statistics.rnd_start = Statistics.timePlayed;

                            #endregion
                        }
                        break;
                    }
                case WaveStages.SPAWNINGUNITS:
                    {
                        // The wave countdown keeps running while units spawn, so BETWEENWAVES only
                        // waits out whatever is left of it.
                        TimeBeforeNextWave--;
                        if (_timeBeforeNextUnit-- < 1)
                        {
                            // Spacing shrinks with enemy speed and is split across paths. For
                            // example, timeBetweenUnits 60 and speed 2 give 30 ticks, or 10 with 3
                            // paths, so each path still gets a unit about every 30 ticks.
                            _timeBeforeNextUnit = (int)(timeBetweenUnits / waves[0].enemies[0].speed);
                            if (TotalPaths > 1)
                                _timeBeforeNextUnit = _timeBeforeNextUnit / TotalPaths;

                            #region Find New Paths
                            // Ground waves get a fresh route that honours the wave's
                            // restrictedCollision and updates the longest-path statistic (node
                            // count minus 2). PARACHUTE waves use the other FindPath overload and
                            // do not count toward it.
                            if (waves[0].type != WaveManager.Enemies.PARACHUTE)
                            {
                                pathing[_LastSpawnedPath].FindPath(pathing[_LastSpawnedPath].GridPointStart, pathing[_LastSpawnedPath].GridPointEnd, waves[0].restrictedCollision, true, true);
                                if (Statistics.longestPath < pathing[_LastSpawnedPath].pathNodeCount - 2)
                                    Statistics.longestPath = pathing[_LastSpawnedPath].pathNodeCount - 2;
                            }
                            else
                            {
                                pathing[_LastSpawnedPath].FindPath(pathing[_LastSpawnedPath].GridPointStart, pathing[_LastSpawnedPath].GridPointEnd, false);
                            }
                            #endregion
                            // StartNewPath reads the path that FindPath just filled; the same
                            // Pathing is replanned for the next unit sent down this route.
                            waves[0].enemies[currentUnitNum].StartNewPath(pathing[_LastSpawnedPath].path, pathing[_LastSpawnedPath].pathNodeCount);
                            waves[0].enemies[currentUnitNum].Enabled = true;
                            waves[0].enemies[currentUnitNum].Visible = true;
                            waves[0].enemies[currentUnitNum]._PathIdentifier = _LastSpawnedPath;
                            listOfActiveEnemies.Add(waves[0].enemies[currentUnitNum]);


                            //update _LastSpawnedPath
                            _LastSpawnedPath++;
                            if (_LastSpawnedPath >= TotalPaths)
                                _LastSpawnedPath = 0;

                            // Post-increment, so the test compares the index of the unit just
                            // spawned: the wave ends once unit count - 1 is released.
                            if (currentUnitNum++ >= waves[0].count - 1)
                            {
                                currentUnitNum = 0;
                                // On the last finite wave, the wave stays in the list, and the
                                // break leaves the switch so FINISHING runs on the next tick.
                                if (waves.Count - 1 <= 0 && WaveCount != -1)
                                {
                                    TimeBeforeNextWave = 0;
                                    waveStage = WaveStages.FINISHING;
                                    break;
                                }
                                //Adds Infinite Waves
                                if (WaveCount == -1)
                                {
                                    int value;
                                    int levelMax = LevelLoader.LevelLoader.LoadedLevel.listOfWaves.Count;
                                    // Endless mode cycles through the level's wave list by wave
                                    // number; with 5 entries, wave 6 reuses entry 0. The level
                                    // becomes the entry's own level plus 5 * ((6 - 1 + 5) / 5) =
                                    // 10, so each pass through the list raises it by the list
                                    // length. The new wave keeps the type of the wave just
                                    // spawned.
                                    if (LevelLoader.LevelLoader.LoadedLevel.listOfWaves[(Statistics.waves_cur - 1) % levelMax].type != Enemies.NEXTINLINE)
                                    {
                                        value = (Statistics.waves_cur - 1) % levelMax;
                                        this.AddNewWave(LevelLoader.LevelLoader.LoadedLevel.listOfWaves[value].count, waves[0].type, LevelLoader.LevelLoader.LoadedLevel.listOfWaves[value].level + levelMax * ((Statistics.waves_cur - 1 + levelMax) / levelMax), LevelLoader.LevelLoader.LoadedLevel.listOfWaves[value].boss);
                                    }
                                    else
                                    {
                                        // For a NEXTINLINE entry, the type comes from the static
                                        // rotating index Wave.nextEnemyCount, which steps past
                                        // NEXTINLINE entries and wraps at the list length; count
                                        // and boss are copied from the wave just spawned.
                                        do
                                        {
                                            value = Wave.nextEnemyCount++;
                                            if (Wave.nextEnemyCount >= levelMax) { Wave.nextEnemyCount = 0; }
                                        }
                                        while (LevelLoader.LevelLoader.LoadedLevel.listOfWaves[value].type == Enemies.NEXTINLINE);
                                        this.AddNewWave(waves[0].count, LevelLoader.LevelLoader.LoadedLevel.listOfWaves[value].type, LevelLoader.LevelLoader.LoadedLevel.listOfWaves[(Statistics.waves_cur - 1) % levelMax].level + levelMax * ((Statistics.waves_cur - 1 + levelMax) / levelMax), waves[0].boss);
                                    }
                                    // Enemies of the generated wave are queued into the game's
                                    // content, enabled and set to full color.
                                    foreach (Entity o in waves[waves.Count - 1].enemies)
                                    {
                                        GameController.QueueAdditionalContent.Add(o);
                                        o.Enabled = true;
                                        o.curColor = o.fullColor;
                                    }
                                }

                                // The finished wave is removed last, after the endless branch has
                                // read waves[0] to build its successor.
                                waveStage = WaveStages.BETWEENWAVES;
                                canSkipToNextWave = true;
                                waves.RemoveAt(0);

                            }
                        }
                        break;
                    }
                // FINISHING takes one extra tick, then EXIT idles; completion also waits for
                // listOfActiveEnemies to empty.
                case WaveStages.FINISHING:
                    {
                        waveStage = WaveStages.EXIT;
                        isWaveManagerCompleted = true;
                        break;
                    }
                case WaveStages.EXIT:
                    {
                        break;
                    }
            }
        }
        #endregion
        /// <summary>
        /// Re-routes enemies already walking; flying ones and those whose pointsInNodePath is 1 or
        /// less keep their route. Each replan starts at the grid node of the enemy's current
        /// node-path point and reuses the Pathing it spawned on, so StartNewPath must follow each
        /// FindPath before the next enemy overwrites it.
        /// </summary>
        public void FindNewPathForAllCreeps()
        {
            int max_pathCount = 0;
            foreach (Entity e in listOfActiveEnemies)
            {
                if (!e.isFlying && e.pointsInNodePath > 1)
                {
                    pathing[e._PathIdentifier].FindPath(pathing[e._PathIdentifier].ConvertToGridCoor(e.nodePath[e.pointsInNodePath]), pathing[e._PathIdentifier].GridPointEnd, true, false, true);
                    e.StartNewPath(pathing[e._PathIdentifier].path, pathing[e._PathIdentifier].pathNodeCount);

                    if (max_pathCount < pathing[e._PathIdentifier].pathNodeCount - 2)
                        max_pathCount = pathing[e._PathIdentifier].pathNodeCount - 2;
                }
            }
            // Only the longest new route is compared to the statistic, once after the loop.
            if (max_pathCount > Statistics.longestPath)
                Statistics.longestPath = max_pathCount;
        }
        /// <summary>
        /// Tears down the manager; pathing and the overlay become null, so Update and
        /// FindNewPathForAllCreeps must not be called afterwards. The overlay's icons and texts are
        /// unloaded before the overlay and its background leave the screen list.
        /// </summary>
        public void UnloadWaveManager(List<Graphics.Animation.AnimatedEntity> _screenComponents, List<Graphics.Display.FloatingText> _screenStrings)
        {
            //remove wave order overlay
            waveOrderOverlay.UnloadWaveOverlay(_screenComponents, _screenStrings);
            _screenComponents.Remove(waveOrderOverlay.WaveBackground);
            _screenComponents.Remove(waveOrderOverlay);
            waveOrderOverlay = null;
            pathing = null;

            //remove currently displayed enemies & clear all existing lists
            for (int i = 0; i < listOfActiveEnemies.Count; i++)
            {
                _screenComponents.Remove(listOfActiveEnemies[i]);
                listOfActiveEnemies[i] = null;
            }
            listOfActiveEnemies.Clear();
            // Queued waves that never spawned still hold enemies that may be in the screen list,
            // so each is removed and released.
            for (int i = 0; i < waves.Count; i++)
            {
                for (int c = 0; c < waves[i].enemies.Count; c++)
                {
                    _screenComponents.Remove(waves[i].enemies[c]);
                    waves[i].enemies[c] = null;
                }
                waves[i].enemies.Clear();
                waves[i] = null;
            }
            waves.Clear();
        }
    }
}
