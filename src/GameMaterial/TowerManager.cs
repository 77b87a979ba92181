/*
 * Keeps every placed tower for the current game and drives their targeting each frame. CreateTower
 * builds a tower from a DTower record, which GetTowerData finds in the static table that
 * TowerDictionary fills. It places the tower on a grid cell and adds it to towers and to either
 * activeTowers or walls. RemoveTower undoes this by grid cell and queues the object on
 * GameController.QueueRemoveContent. tower_counts tracks the non-wall towers per type and feeds
 * both the repetition surcharge and GetCountOfTowers. Update uses GameController.UserFocus to show
 * or hide the range ring, then aims and fires the active towers.
 */
namespace GameMaterial
{
    using Audio;
    using GameMaterial.Entities;
    using GameMaterial.Entities.Enemies;
    using GameMaterial.Entities.Towers;
    using Graphics.Animation;
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;
    
    public class TowerManager
    {
        public TowerDictionary towerDictionary = new TowerDictionary();
        public List<Tower> towers = new List<Tower>();
        public List<Tower> walls = new List<Tower>();
        public List<Tower> activeTowers = new List<Tower>();
        public List<Tower> blocks = new List<Tower>();
        /// <summary>
        /// CreateTower increments slots 0 to 3 by literal index for arrow, cannon, sonic and
        /// anti-air, while RemoveTower and GetCountOfTowers index by (int)type.
        /// </summary>
        public int[] tower_counts = new int[5];
        /// <summary>
        /// Extra cost added to totalCost when a tower of the same type already exists; walls never
        /// pay it.
        /// </summary>
        public int repetitionCharge = 5;
        public TowerRadiusRing radiusRing;
        /// <summary>
        /// Scratch value Update reuses for each enemy distance; it means nothing between calls.
        /// </summary>
        private float distance = 10000f;

        public TowerManager()
        {
            this.radiusRing = new TowerRadiusRing();
        }

        /// <summary>
        /// Linear search for an exact element, type and level match. Returns the first hit, or null
        /// when there is no match or LoadData has not filled the table.
        /// </summary>
        public DTower GetTowerData(Tower.TowerElement element, Tower.TowerType type, int level)
        {
            foreach (DTower tower in TowerDictionary.Dictionary_Tower)
            {
                if (((tower.element == element) && (tower.type == type)) && (tower.level == level))
                {
                    return tower;
                }
            }
            return null;
        }

        /// <summary>
        /// loc is the grid cell's rectangle, and costSoFar is added into totalCost so
        /// GetCostOfTowerAt can report the whole amount spent on the cell. The type checks are
        /// separate ifs, but a DTower has one type, so at most one branch runs; a type with no
        /// branch creates nothing.
        /// </summary>
        public void CreateTower(DTower t, Rectangle loc, Point gridLoc, int costSoFar)
        {
            SoundManager.PlaySound("Scribble");
            if (t.type == Tower.TowerType.ARROW)
            {
                ArrowTower arrow = new ArrowTower(t);
                // Cells further right or down draw at a slightly higher depth, so overlapping
                // sprites layer consistently; cell (3,4) adds 0.007.
                arrow.depth += (gridLoc.X + gridLoc.Y) * 0.001f;
                // Position and bounding box both anchor one pixel up and left of the cell centre.
                arrow.position.X = arrow.boundingBox.X = loc.Center.X - 1;
                arrow.position.Y = arrow.boundingBox.Y = loc.Center.Y - 1;
                arrow.gridLocation = gridLoc;
                arrow.totalCost = costSoFar + arrow.stats.cost;
                // Only the first arrow tower avoids the surcharge: with none placed, a stats cost
                // of 20 and costSoFar 0 give 20, and the next identical tower gives 25.
                if (this.tower_counts[0] != 0)
                {
                    arrow.totalCost += this.repetitionCharge;
                }
                // Grey tint brightens with level: level 0 gives 135, level 1 gives 175 and level 2
                // gives 215 per channel.
                arrow.fullColor = arrow.curColor = new Color(135 + (arrow.level * 40), 135 + (arrow.level * 40), 135 + (arrow.level * 40), 0xff);
                this.towers.Add(arrow);
                // Only entries in activeTowers are considered by Update for targeting.
                this.activeTowers.Add(arrow);
                this.tower_counts[0]++;
            }
            if (t.type == Tower.TowerType.CANNON)
            {
                CannonTower cannon = new CannonTower(t);
                cannon.depth += (gridLoc.X + gridLoc.Y) * 0.001f;
                cannon.position.X = cannon.boundingBox.X = loc.Center.X - 1;
                cannon.position.Y = cannon.boundingBox.Y = loc.Center.Y - 1;
                cannon.gridLocation = gridLoc;
                cannon.totalCost = costSoFar + cannon.stats.cost;
                if (this.tower_counts[1] != 0)
                {
                    cannon.totalCost += this.repetitionCharge;
                }
                cannon.fullColor = cannon.curColor = new Color(135 + (cannon.level * 40), 135 + (cannon.level * 40), 135 + (cannon.level * 40), 0xff);
                this.towers.Add(cannon);
                this.activeTowers.Add(cannon);
                this.tower_counts[1]++;
            }
            if (t.type == Tower.TowerType.SONIC)
            {
                SonicTower sonic = new SonicTower(t);
                sonic.depth += (gridLoc.X + gridLoc.Y) * 0.001f;
                sonic.position.X = sonic.boundingBox.X = loc.Center.X - 1;
                sonic.position.Y = sonic.boundingBox.Y = loc.Center.Y - 1;
                sonic.gridLocation = gridLoc;
                sonic.totalCost = costSoFar + sonic.stats.cost;
                if (this.tower_counts[2] != 0)
                {
                    sonic.totalCost += this.repetitionCharge;
                }
                sonic.fullColor = sonic.curColor = new Color(135 + (sonic.level * 40), 135 + (sonic.level * 40), 135 + (sonic.level * 40), 0xff);
                this.towers.Add(sonic);
                this.activeTowers.Add(sonic);
                this.tower_counts[2]++;
            }
            if (t.type == Tower.TowerType.ANTIAIR)
            {
                AntiAir air = new AntiAir(t);
                air.depth += (gridLoc.X + gridLoc.Y) * 0.001f;
                air.position.X = air.boundingBox.X = loc.Center.X - 1;
                air.position.Y = air.boundingBox.Y = loc.Center.Y - 1;
                air.gridLocation = gridLoc;
                air.totalCost = costSoFar + air.stats.cost;
                if (this.tower_counts[3] != 0)
                {
                    air.totalCost += this.repetitionCharge;
                }
                air.fullColor = air.curColor = new Color(135 + (air.level * 40), 135 + (air.level * 40), 135 + (air.level * 40), 0xff);
                this.towers.Add(air);
                this.activeTowers.Add(air);
                this.tower_counts[3]++;
            }
            if (t.type == Tower.TowerType.WALL)
            {
                // Walls skip tower_counts, the surcharge and activeTowers, so they never target or
                // attack.
                Wall wall = new Wall(t);
                wall.depth += (gridLoc.X + gridLoc.Y) * 0.001f;
                wall.position.X = wall.boundingBox.X = loc.Center.X - 1;
                wall.position.Y = wall.boundingBox.Y = loc.Center.Y - 1;
                wall.gridLocation = gridLoc;
                // Called before this wall joins walls, so the list it receives holds only the
                // walls placed earlier.
                wall.CreateAndUpdateTower(this.walls);
                wall.totalCost = wall.stats.cost + costSoFar;
                this.towers.Add(wall);
                this.walls.Add(wall);
            }
        }

        /// <summary>
        /// Returns the accumulated totalCost of the first tower on that cell, or 0 when the cell is
        /// empty.
        /// </summary>
        public int GetCostOfTowerAt(Point _towerGridLoc)
        {
            foreach (Tower tower in this.towers)
            {
                if (tower.gridLocation == _towerGridLoc)
                {
                    return tower.totalCost;
                }
            }
            return 0;
        }

        public int GetCountOfTowers(Tower.TowerType type, Tower.TowerElement element)
        {
            int num = 0;
            // Returns early when the type's counter is zero; otherwise the scan also filters by
            // element, which the counter does not track.
            if (this.tower_counts[(int)type] == 0)
            {
                return 0;
            }
            foreach (Tower tower in this.towers)
            {
                if ((tower.type == type) && (tower.element == element))
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Removes the first tower on the given cell. The return right after the lists change ends
        /// the foreach before its enumerator advances. An empty cell only plays the sound.
        /// </summary>
        public void RemoveTower(Point _towerGridLoc)
        {
            SoundManager.PlaySound("Erase");
            foreach (Tower t in this.towers)
            {
                if (t.gridLocation == _towerGridLoc)
                {
                    // Ordinary towers reverse what CreateTower did: decrement the counter, leave
                    // both lists, then get queued for removal by the game controller.
                    if (!t.isWall && !t.isBlock)
                    {
                        this.tower_counts[(int)t.type]--;
                        this.towers.Remove(t);
                        this.activeTowers.Remove(t);
                        GameController.QueueRemoveContent.Add(t);
                    }
                    else
                    {
                        // Finds the wall on the same cell and runs RemoveAndUpdateTower against
                        // walls while that wall is still in the list; break stops at the first
                        // match.
                        foreach (Wall wall in this.walls)
                        {
                            if (wall.gridLocation == t.gridLocation)
                            {
                                wall.RemoveAndUpdateTower(this.walls);
                                break;
                            }
                        }
                        // The object is taken out of whichever list holds it, walls or blocks,
                        // before it leaves towers.
                        if (t.isWall)
                        {
                            this.walls.Remove(t);
                        }
                        else
                        {
                            this.blocks.Remove(t);
                        }
                        this.towers.Remove(t);
                        GameController.QueueRemoveContent.Add(t);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Runs once per frame with the enemies in play. A tower with a valid target fires when the
        /// target is in range and otherwise drops it. A tower without a target only picks the
        /// nearest eligible enemy, so its first shot comes on a later call. Towers with canAttack
        /// false are skipped, and nothing here sets canAttack back to true.
        /// </summary>
        public void Update(List<Entity> activeEnemies)
        {
            if (GameController.UserFocus != null)
            {
                // The ring is created once per focus and not redrawn while Enabled; walls get no
                // ring.
                if (!this.radiusRing.Enabled && !GameController.UserFocus.isWall)
                {
                    this.radiusRing.CreateRing(GameController.UserFocus.position, GameController.UserFocus.stats.range);
                }
            }
            else
            {
                this.radiusRing.HideRing();
            }
            foreach (Tower tower in this.activeTowers)
            {
                if (tower.canAttack)
                {
                    // The target must still be in activeEnemies, so enemies removed from play
                    // since the last frame are not fired at.
                    if (((tower.target != null) && tower.Enabled) && activeEnemies.Contains(tower.target))
                    {
                        tower.distanceFromTarget = Vector2.Distance(tower.position, tower.target.position);
                        if (tower.distanceFromTarget < tower.stats.range)
                        {
                            tower.Attack();
                            tower.canAttack = false;
                            tower.cooldown = 0;
                        }
                        else
                        {
                            // Target has left range; the next call searches again.
                            tower.target = null;
                        }
                        continue;
                    }
                    // Search cap: an enemy must be nearer than 1000 units to be picked, whatever
                    // the tower's range.
                    tower.distanceFromTarget = 1000f;
                    foreach (Entity entity in activeEnemies)
                    {
                        // Flying enemies need canAttackAir and ground enemies need
                        // canAttackGround; disabled enemies are ignored.
                        if (entity.Enabled && ((!entity.isFlying || tower.canAttackAir) && (entity.isFlying || tower.canAttackGround)))
                        {
                            this.distance = Vector2.Distance(tower.position, entity.position);
                            if (this.distance < tower.distanceFromTarget)
                            {
                                tower.target = entity;
                                tower.distanceFromTarget = this.distance;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nulls every entry, then the lists, the ring and the dictionary reference, so any later
        /// call on this instance, such as Update or CreateTower, throws NullReferenceException. The
        /// static tower table is left as it is.
        /// </summary>
        public void UnloadTowerManager()
        {
            for (int i = 0; i < this.towers.Count; i++)
            {
                this.towers[i] = null;
            }
            for (int j = 0; j < this.walls.Count; j++)
            {
                this.walls[j] = null;
            }
            for (int k = 0; k < this.blocks.Count; k++)
            {
                this.blocks[k] = null;
            }
            this.towers.Clear();
            this.walls.Clear();
            this.blocks.Clear();
            this.activeTowers.Clear();
            this.towers = null;
            this.activeTowers = null;
            this.walls = null;
            this.blocks = null;
            this.activeTowers = null;
            this.radiusRing = null;
            this.towerDictionary = null;
        }
    }
}
