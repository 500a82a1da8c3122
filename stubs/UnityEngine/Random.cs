// Stand-in for UnityEngine.Random: seedable random numbers (int max exclusive, float max inclusive).
namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Fixed seed 0 until InitState is called; Unity seeds differently on each run.
        /// </summary>
        static System.Random s_Random = new System.Random(0);

        public static void InitState(int seed)
        {
            s_Random = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return max > min ? s_Random.Next(min, max) : min;
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static float value
        {
            get { return (float)(s_Random.Next(0, 0x1000001) / (double)0x1000000); }
        }
    }
}
