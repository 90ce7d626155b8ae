// Stand-in for the legacy UnityEngine.Animation, AnimationState and AnimationClip: a Play is
// recorded and counts as playing until the clip's length has passed in Time.time (at once for an
// unknown or empty clip). Curves are kept but not applied: nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	public sealed class AnimationClip : Object
	{
		private struct Binding
		{
			public string path;
			public Type type;
			public string property;
			public AnimationCurve curve;
		}

		private readonly List<Binding> m_Curves = new List<Binding>();

		public bool legacy;
		public float frameRate = 60f;
		public WrapMode wrapMode = WrapMode.Default;

		/// <summary>Time of the last key over all curves, in seconds.</summary>
		public float length
		{
			get
			{
				float len = 0f;
				foreach (Binding b in m_Curves)
				{
					if (b.curve == null)
						continue;
					foreach (Keyframe k in b.curve.keys)
						if (k.time > len)
							len = k.time;
				}
				return len;
			}
		}

		/// <summary>Sets (or with a null curve removes) the curve of one property.</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			m_Curves.RemoveAll(b => b.path == relativePath && b.type == type && b.property == propertyName);
			if (curve != null)
				m_Curves.Add(new Binding { path = relativePath, type = type, property = propertyName, curve = curve });
		}

		public void ClearCurves()
		{
			m_Curves.Clear();
		}
	}

	// [Serializable] so that Instantiate gives the copy its own states (Unity copies the clips).
	[Serializable]
	public sealed class AnimationState
	{
		private AnimationState() { }

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
			speed = 1f;
			weight = 1f;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public float speed { get; set; }
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool enabled { get; set; }
		// Time.time at which the state was started.
		internal float startTime;

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		/// <summary>Seconds into the clip (playback speed applied); 0 when not playing.</summary>
		public float time
		{
			get { return enabled ? (Time.time - startTime) * speed : 0f; }
			set { startTime = speed != 0f ? Time.time - value / speed : Time.time; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		/// <summary>Playing: enabled and (looping or its length not yet elapsed).</summary>
		internal bool Playing(WrapMode ownerMode)
		{
			if (!enabled || length <= 0f || speed == 0f)
				return false;
			WrapMode mode = wrapMode == WrapMode.Default ? ownerMode : wrapMode;
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever)
				return true;
			return (Time.time - startTime) * Mathf.Abs(speed) < length;
		}
	}

	public sealed class Animation : Behaviour
	{
		private AnimationClip m_Clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;

		private List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public AnimationState this[string name]
		{
			get { return Find(name); }
		}

		private AnimationState Find(string name)
		{
			return m_States.Find(s => s.name == name);
		}

		public bool isPlaying
		{
			get
			{
				if (!isActiveAndEnabled)
					return false;
				foreach (AnimationState s in m_States)
					if (s.Playing(wrapMode))
						return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && isActiveAndEnabled && s.Playing(wrapMode);
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
				throw new NullReferenceException("AddClip: clip is null");
			AnimationState s = Find(newName);
			if (s != null)
			{
				s.clip = clip;
				return;
			}
			m_States.Add(new AnimationState(clip, newName));
		}

		public void RemoveClip(string clipName)
		{
			m_States.RemoveAll(s => s.name == clipName);
		}

		public void RemoveClip(AnimationClip clip)
		{
			m_States.RemoveAll(s => s.clip == clip);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = Find(name);
			return s != null ? s.clip : null;
		}

		/// <summary>Plays the default clip.</summary>
		public bool Play()
		{
			return Play(PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode mode)
		{
			if (m_Clip == null)
				return false;
			AnimationState s = m_States.Find(x => x.clip == m_Clip);
			if (s == null)
			{
				s = new AnimationState(m_Clip, m_Clip.name);
				m_States.Add(s);
			}
			return Start(s);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		/// <summary>Starts the named clip from its beginning; false when no clip has that name.</summary>
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = Find(animation);
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			return Start(s);
		}

		// Every state shares one layer here, so both play modes stop the others.
		private bool Start(AnimationState s)
		{
			if (!isActiveAndEnabled)
				return false;
			foreach (AnimationState o in m_States)
				o.enabled = false;
			s.enabled = true;
			s.startTime = Time.time;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
				s.enabled = false;
		}

		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null)
				s.enabled = false;
		}
	}
}
