/*
 * Plays one clip through an AudioSource and mirrors its state on a play/stop image, a progress
 * slider and a canvas group. SetTarget stops and clears, then asks AudioStreamer for a clip, and
 * the callback hands that clip to SetClip. Play sets wasPlaying so that Update runs Stop once when
 * playback ends on its own, which resets the slider and the sprite. Volume and mute are copied
 * from SettingsController every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
	[SerializeField] private AudioSource source;

	[SerializeField] private CanvasGroup group;
	[SerializeField] private Slider slider;
	[SerializeField] private Image playImage;
	[SerializeField] private Sprite playSprite;
	[SerializeField] private Sprite stopSprite;

	private AudioClip _c;
	private bool wasPlaying;
	// Counts SetTarget calls, so a clip that arrives after a newer target's is ignored.
	private int targetCount;

	/// <summary>
	/// Assigning a clip stops any current playback and enables the controls only when the new clip
	/// is non-null.
	/// </summary>
	private AudioClip clip
	{
		get { return _c; }
		set
		{
			if (isPlaying)
			{
				source.Stop();
			}
			_c = value;

			if (group)
			{
				group.interactable = (value != null);
			}
		}
	}

	public bool isPlaying
	{
		get { return source.isPlaying; }
	}

	private bool isReady
	{
		get { return clip != null; }
	}

	private void Start()
	{
		source.playOnAwake = false;
		source.loop = false;
	}

	public void SetTarget(Word word, bool autoPlay)
	{
		Stop();
		Clear();
		int thisTarget = ++targetCount;

		AudioStreamer.GetClipForWord(word, (clip) => {
			if(clip != null && thisTarget == targetCount)
			{
				SetClip(clip, autoPlay);
			}
		});
	}

	public void SetTarget(Sentence sentence, bool autoPlay)
	{
		Stop();
		Clear();
		int thisTarget = ++targetCount;

		AudioStreamer.GetClipForSentence(sentence, (clip) => {
			if(clip != null && thisTarget == targetCount)
			{
				SetClip(clip, autoPlay);
			}
		});
	}

	public void Clear()
	{
		clip = null;
	}

	public void SetClip(AudioClip clip, bool autoPlay)
	{
		this.clip = clip;

		// A null clip leaves isReady false, so autoPlay then does nothing.
		if (isReady && autoPlay)
		{
			Play();
		}
	}

	public void Toggle()
	{
		if (!isPlaying)
		{
			Play();
		}
		else
		{
			Stop();
		}
	}

	public void Play()
	{
		if (isReady)
		{
			if (isPlaying)
			{
				Stop();
			}
			source.clip = clip;
			source.Play();
			wasPlaying = true;
			if (playImage)
			{
				playImage.sprite = stopSprite;
			}
		}
		else
		{
			UnityEngine.Debug.Log("Cannot play, not ready");
		}
	}

	public void Stop()
	{
		source.Stop();
		if (slider)
		{
			slider.value = 0;
		}
		if (playImage)
		{
			playImage.sprite = playSprite;
		}
	}

	private void Update()
	{
		if (isPlaying)
		{
			if (slider)
			{
				// Progress is time over length, kept at 0.1 or more while playing: 1.5 s into a 3
				// s clip gives 0.5, and 0.1 s in gives 0.033, which shows as 0.1.
				slider.value = Mathf.Max(0.1f, source.time / clip.length);
			}
		}
		else if (wasPlaying)
		{
			Stop();
			wasPlaying = false;
		}

		source.volume = SettingsController.volume;
		source.mute = SettingsController.mute;
	}
}
