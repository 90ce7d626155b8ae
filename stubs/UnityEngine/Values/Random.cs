// Stand-in for UnityEngine.Random (seedable pseudo-random numbers shared by the whole game).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int mSeed = Environment.TickCount;
		static System.Random mRandom = new System.Random(mSeed);

		public static void InitState(int seed)
		{
			mSeed = seed;
			mRandom = new System.Random(seed);
		}

		public static int seed
		{
			get { return mSeed; }
			set { InitState(value); }
		}

		// A float in [0, 1], both ends included as in Unity.
		public static float value { get { return (float)(mRandom.Next(0, 16777217) / 16777216.0); } }

		// min inclusive and max inclusive.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min inclusive and max exclusive; with max < min the range is (max, min]; max == min gives min.
		public static int Range(int min, int max)
		{
			if (max > min) return mRandom.Next(min, max);
			if (max < min) return mRandom.Next(max + 1, min + 1);
			return min;
		}
	}
}
