// Stand-in for UnityEngine.Random (Unity engine): System.Random with Unity's ranges (int max exclusive, float max inclusive).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int s_Seed = Environment.TickCount;
        static System.Random s_Rng = new System.Random(s_Seed);

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s_Rng = new System.Random(seed);
        }

        public static int seed { get => s_Seed; set => InitState(value); }

        /// <summary>
        /// When max is below min this gives min, unlike Unity, which swaps the bounds.
        /// </summary>
        public static int Range(int min, int max) => max <= min ? min : min + s_Rng.Next(max - min);
        public static float Range(float min, float max) => min + (max - min) * value;

        // [0, 1] inclusive, as in Unity.
        public static float value => (float)(s_Rng.Next(0, int.MaxValue) / (double)(int.MaxValue - 1));

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = s_Rng.NextDouble() * 2 * Math.PI, r = Math.Sqrt(s_Rng.NextDouble());
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }

    }
}
