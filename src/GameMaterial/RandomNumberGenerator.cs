/*
 * Wraps one shared Random; both overloads return values from min inclusive up to max exclusive.
 */
namespace GameMaterial
{
    using System;

    public static class RandomNumberGenerator
    {
        private static Random rand = new Random();

        public static int GetRandInt(int min, int max)
        {
            return rand.Next(min, max);
        }

        public static int GetRandInt(int max)
        {
            return rand.Next(0, max);
        }
    }
}
