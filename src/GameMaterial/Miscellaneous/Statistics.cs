/*
 * Holds the running figures of a game as static counters that any code can read or change, such as
 * lives, gold, waves, damage per element, enemies killed or leaked, and score. Because they are
 * static, they live for the whole process. ResetStatistics sets every one of the 25 fields back to
 * zero.
 */
namespace GameMaterial.Miscellaneous
{
    public static class Statistics
    {
        public static int firstcontact;
        public static int rnd_start;
        public static int rnd_end;
        public static int rnd_dmg;
        public static int lives;
        public static int waves_cur;
        public static int waves_max;
        public static int gold;
        public static int timePlayed;
        public static int timeToNextWave;
        public static int gridLength;
        public static int score;
        public static int eneLeaked;
        public static int eneKilled;
        public static int goldEarned;
        public static int totalDmg;
        public static int avgDPS;
        public static int avgDPSThisRound;
        public static int DMG_Norm;
        public static int DMG_Fire;
        public static int DMG_Frost;
        public static int BurnDMG;
        public static int FrostDMG;
        public static int longestPath;
        public static int max_timeBonus;

        /// <summary>
        /// Zero is the starting value for every counter, including lives and gold, so any starting
        /// lives or gold have to be set after this reset runs.
        /// </summary>
        public static void ResetStatistics()
        {
            firstcontact = 0;

            rnd_dmg = 0;
            rnd_end = 0;
            rnd_start = 0;

            lives = 0;
            waves_cur = 0;
            waves_max = 0;
            gold = 0;
            timePlayed = 0;
            timeToNextWave = 0;
            gridLength = 0;
            score = 0;
            eneKilled = 0;
            eneLeaked = 0;
            goldEarned = 0;
            totalDmg = 0;
            avgDPS = 0;
            avgDPSThisRound = 0;
            DMG_Norm = 0;
            DMG_Fire = 0;
            DMG_Frost = 0;
            BurnDMG = 0;
            FrostDMG = 0;
            longestPath = 0;
            max_timeBonus = 0;
        }
    }
}
