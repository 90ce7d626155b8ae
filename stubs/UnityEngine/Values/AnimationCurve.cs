// Stand-in for UnityEngine.AnimationCurve: keys sorted by time, evaluated as Hermite splines between
// keys and clamped to the first/last value outside them. AddKey(time, value) gives its keys
// Unity's "clamped auto" tangents (flat at the ends and at peaks, no overshoot between keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		readonly List<Keyframe> mKeys = new List<Keyframe>();
		// Parallel to mKeys: true for keys whose tangents are computed (added by time and value).
		readonly List<bool> mAuto = new List<bool>();

		public AnimationCurve() { }

		public Keyframe[] keys
		{
			get { return mKeys.ToArray(); }
			set
			{
				mKeys.Clear();
				mAuto.Clear();
				if (value == null) return;
				foreach (Keyframe k in value) Insert(k, false);
			}
		}

		public int length { get { return mKeys.Count; } }

		// Index of the new key, or -1 when a key already stands at that time.
		public int AddKey(float time, float value)
		{
			int index = Insert(new Keyframe(time, value), true);
			if (index >= 0) UpdateAutoTangents();
			return index;
		}

		public int AddKey(Keyframe key)
		{
			int index = Insert(key, false);
			if (index >= 0) UpdateAutoTangents();
			return index;
		}

		int Insert(Keyframe key, bool auto)
		{
			int i = 0;
			while (i < mKeys.Count && mKeys[i].time < key.time) i++;
			if (i < mKeys.Count && mKeys[i].time == key.time) return -1;
			mKeys.Insert(i, key);
			mAuto.Insert(i, auto);
			return i;
		}

		void UpdateAutoTangents()
		{
			int n = mKeys.Count;
			for (int i = 0; i < n; i++)
			{
				if (!mAuto[i]) continue;
				float tangent = 0f;
				if (i > 0 && i < n - 1)
				{
					Keyframe p = mKeys[i - 1], k = mKeys[i], q = mKeys[i + 1];
					float left = (k.value - p.value) / (k.time - p.time);
					float right = (q.value - k.value) / (q.time - k.time);
					// A peak or a flat side keeps the key flat; otherwise the mean slope, limited so
					// that the curve does not overshoot its neighbours.
					if (left * right > 0f)
					{
						tangent = (q.value - p.value) / (q.time - p.time);
						float limit = 3f * Math.Min(Math.Abs(left), Math.Abs(right));
						if (Math.Abs(tangent) > limit) tangent = Math.Sign(tangent) * limit;
					}
				}
				Keyframe key = mKeys[i];
				key.inTangent = tangent;
				key.outTangent = tangent;
				mKeys[i] = key;
			}
		}

		public float Evaluate(float time)
		{
			int n = mKeys.Count;
			if (n == 0) return 0f;
			if (n == 1 || time <= mKeys[0].time) return mKeys[0].value;
			if (time >= mKeys[n - 1].time) return mKeys[n - 1].value;
			int i = 1;
			while (mKeys[i].time < time) i++;
			Keyframe a = mKeys[i - 1], b = mKeys[i];
			float dt = b.time - a.time;
			float s = (time - a.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			// An infinite tangent makes a step (constant) segment, as in Unity.
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
		}
	}
}
