/*
 * Plays the correct or incorrect clip on one AudioSource through static methods, using whichever
 * instance ran Awake last. Each frame, mute follows SettingsController and volume follows it
 * scaled by volMod.
 */
using UnityEngine;

public class SoundEffects : MonoBehaviour
{
    private static SoundEffects instance;

    [SerializeField]
    private AudioSource source;
    [SerializeField]
    private AudioClip correct;
    [SerializeField]
    private AudioClip incorrect;

    [SerializeField]
    private float volMod = 0.7f;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        source.volume = SettingsController.volume * volMod;
        source.mute = SettingsController.mute;
    }

    public static void Correct()
    {
        instance.source.clip = instance.correct;
        // Play restarts the source, so a new sound cuts off the previous one.
        instance.source.Play();
    }

    public static void Incorrect()
    {
        instance.source.clip = instance.incorrect;
        instance.source.Play();
    }
}
