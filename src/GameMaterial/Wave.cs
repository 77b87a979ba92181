/*
 * Describes one wave both as XML-serializable data (type, count, level, boss) and as the list of
 * enemy objects built from that data. CreateNewWave fills enemies with count new enemies of the
 * chosen kind at the origin. It also records whether that kind uses restricted collision. The
 * NEXTINLINE kind borrows the type of a later wave in GameController.waveManager, using a static
 * cursor shared by all Wave instances.
 */
using System.Collections.Generic;
using GameMaterial.Entities;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using GameMaterial.Entities.Enemies;


namespace GameMaterial
{
    /// <summary>
    /// a storage class for wave data
    /// </summary>
    public class Wave
    {
        /// <summary>
        /// Serialized as an attribute, while count, level and boss become child elements; the
        /// XmlIgnore members are not written.
        /// </summary>
        [XmlAttribute]
        public WaveManager.Enemies type;
        public int count;
        public int level;
        public bool boss;

        [XmlIgnore]
        public bool restrictedCollision { get; private set; }
        [XmlIgnore]
        public List<Entity> enemies { get; private set; }

        /// <summary>
        /// Cursor into waveManager.waves used by NEXTINLINE waves; nothing here resets it.
        /// </summary>
        [XmlIgnore]
        public static int nextEnemyCount = 0;

        /// <summary>
        /// Used by XmlSerializer; a wave built this way has null enemies until CreateNewWave is
        /// called.
        /// </summary>
        public Wave()
        {
        }

        public Wave(WaveManager.Enemies _type, int _count, int _level, bool _boss)
        {
            CreateNewWave(_count, _type, _level, _boss);
        }

        public void CreateNewWave(int _cnt, WaveManager.Enemies _type, int _level, bool _boss)
        {
            enemies = new List<Entity>();
            type = _type;
            count = _cnt;
            level = _level;
            boss = _boss;

            switch (_type)
            {
                case WaveManager.Enemies.NORMAL:
                    // Ground kinds use restricted collision; FLYING and PARACHUTE set it to false.
                    // A count of 0 leaves an empty list.
                    restrictedCollision = true;
                    for (int i = 0; i < count; i++)
                    {
                        enemies.Add(new Normal(Vector2.Zero, level, _boss));
                    }
                    break;
                case WaveManager.Enemies.SPEED:
                    restrictedCollision = true;
                    for (int i = 0; i < count; i++)
                    {
                        enemies.Add(new Speed(Vector2.Zero, level, _boss));
                    }
                    break;
                case WaveManager.Enemies.ARMORED:
                    restrictedCollision = true;
                    for (int i = 0; i < count; i++)
                    {
                        enemies.Add(new Armored(Vector2.Zero, level, _boss));
                    }
                    break;
                case WaveManager.Enemies.FLYING:
                    restrictedCollision = false;
                    for (int i = 0; i < count; i++)
                    {
                        enemies.Add(new Flying(Vector2.Zero, level, _boss));
                    }
                    break;
                case WaveManager.Enemies.DIVIDING:
                    restrictedCollision = true;
                    for (int i = 0; i < count; i++)
                    {
                        enemies.Add(new Dividing(Vector2.Zero, level, Dividing.Stage.FULL, _boss));
                    }
                    break;
                case WaveManager.Enemies.PARACHUTE:
                    restrictedCollision = false;
                    for (int i = 0; i < count; i++)
                    {
                        enemies.Add(new Parachute(Vector2.Zero, level, _boss));
                    }
                    break;
                // Scans forward from the cursor, skipping NEXTINLINE entries. With waves
                // [NEXTINLINE, SPEED] and cursor 0, it checks index 0, then index 1, leaves the
                // cursor at 2 and builds a SPEED wave with this wave's count, level and boss. If
                // waveManager is missing or has no waves, enemies stays empty and type stays
                // NEXTINLINE. If no other kind lies ahead, indexing past the list throws.
                case WaveManager.Enemies.NEXTINLINE:
                    {

                        if (GameController.waveManager != null && GameController.waveManager.waves != null &&
                            GameController.waveManager.waves.Count != 0)
                        {
                            enemies = null;
                            int nextWave = 0;
                            do
                            {
                                nextWave = nextEnemyCount;
                                nextEnemyCount++;
                            } while (GameController.waveManager.waves[nextWave].type == WaveManager.Enemies.NEXTINLINE);

                            // The recursive call overwrites type with the resolved kind and
                            // replaces enemies with a new list.
                            CreateNewWave(_cnt, GameController.waveManager.waves[nextWave].type, _level, _boss);
                        }


                    }
                    break;
            }
        }
    }
}
