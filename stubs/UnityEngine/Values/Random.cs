// Part of the stand-in for the Unity engine: random numbers, seedable so a run can be repeated.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static void InitState(int seed)
        {
            s_random = new System.Random(seed);
        }

        public static float value { get { return Range(0f, 1f); } }

        public static int Range(int min, int max)
        {
            return max > min ? s_random.Next(min, max) : min;
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)(s_random.Next(0, 0x1000001) / (double)0x1000000);
        }
    }
}
