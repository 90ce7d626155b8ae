// Stand-in for UnityEngine.AudioSource and AudioClip: play state recorded, no sound.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length;
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		private bool m_Playing;
		private float m_StartTime;

		/// <summary>Playing since Play until Stop, or until the clip's length passed (unless looping).</summary>
		public bool isPlaying
		{
			get
			{
				if (!m_Playing || !isActiveAndEnabled)
					return false;
				if (loop)
					return true;
				return clip != null && (Time.time - m_StartTime) * Mathf.Abs(pitch) < clip.length;
			}
		}

		public void Play()
		{
			if (!isActiveAndEnabled)
				return;
			m_Playing = true;
			m_StartTime = Time.time;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}
}
