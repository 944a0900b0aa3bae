// Stand-in for Unity's UnityEngine.AudioSource (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
	// Nothing is heard: playing runs the clip's length in game time, then stops (or wraps when looping).
	public class AudioSource : Behaviour
	{
		private AudioClip m_Clip;
		private float m_Volume = 1f;
		private float m_Time;
		private bool m_Playing;
		private readonly List<float> m_OneShotsLeft = new List<float>();

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying { get { return m_Playing || m_OneShotsLeft.Count > 0; } }

		public float time { get { return m_Time; } set { m_Time = Mathf.Clamp(value, 0f, m_Clip != null ? m_Clip.length : 0f); } }

		public void Play()
		{
			if (m_Clip == null) return;
			m_Time = 0f;
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Time = 0f;
			m_OneShotsLeft.Clear();
		}

		// Plays beside the current clip without changing it.
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		/// <summary>
		/// volumeScale is ignored here, while Unity multiplies the one-shot's volume by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null) m_OneShotsLeft.Add(clip.length);
		}

		private void OnEnable()
		{
			if (playOnAwake) Play();
		}

		private void OnDisable()
		{
			Stop();
		}

		private void Update()
		{
			float dt = Time.deltaTime;
			for (int i = m_OneShotsLeft.Count - 1; i >= 0; i--)
			{
				m_OneShotsLeft[i] -= dt;
				if (m_OneShotsLeft[i] <= 0f) m_OneShotsLeft.RemoveAt(i);
			}
			if (!m_Playing) return;
			if (m_Clip == null) { Stop(); return; }
			m_Time += dt;
			if (m_Time + 1e-4f < m_Clip.length) return;
			if (loop && m_Clip.length > 0f) m_Time %= m_Clip.length;
			else Stop();
		}
	}
}
