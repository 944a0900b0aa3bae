/*
 * Binds the settings panel's mute toggle, auto-play toggle and volume slider to the current user's
 * UserSettings. Init must run first: it stores the user statically, copies the stored values into
 * the controls and raises the three UnityEvents so listeners start in sync. After that, Mute,
 * Volume and AutoPlay write each change into UserSettings and re-raise the matching event, while
 * other code reads the values through the static properties.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour {

    [SerializeField] private Toggle settingsOpenToggle;

    [SerializeField] private Toggle muteToggle;
    [SerializeField] private Toggle playAutomaticallyToggle;
    [SerializeField] private Slider volumeSlider;
    [SerializeField] private Graphic[] tintedGraphics;
    [SerializeField] private Graphic[] fullcolorGraphics;
    [SerializeField] private Button[] buttons;
    [SerializeField] private Color[] tints;
    [SerializeField] private Color[] fullcolor;

    /// <summary>
    /// Unity only serializes concrete UnityEvent subclasses, so these wrap the generic forms for
    /// the Inspector.
    /// </summary>
    [Serializable] private class VolumeEvent : UnityEvent<float> {}
    [Serializable] private class BoolEvent : UnityEvent<bool> {}

    [SerializeField] private VolumeEvent onVolumeChanged;
    [SerializeField] private BoolEvent onAutoPlayChanged;
    [SerializeField] private BoolEvent onMuteChanged;

    /// <summary>
    /// Static so the public getters work without an instance; until Init sets it they return the
    /// defaults false, 1 and true.
    /// </summary>
    private static User user;

    public static bool mute {
        get { return (user == null) ? false : settings.mute; }
    }
    public static float volume {
        get { return (user == null) ? 1f : settings.volume; }
    }
    public static bool autoPlay {
        get { return (user == null) ? true : settings.autoPlay; }
    }

    /// <summary>
    /// Dereferences user directly, so Mute, Volume and AutoPlay need Init to have run first.
    /// </summary>
    private static UserSettings settings {
        get { return SettingsController.user.settings; }
    }

    public void Init(User user) {
        SettingsController.user = user;

        muteToggle.isOn = mute;
        playAutomaticallyToggle.isOn = autoPlay;
        volumeSlider.value = volume;

        onMuteChanged.Invoke(mute);
        onVolumeChanged.Invoke(volume);
        onAutoPlayChanged.Invoke(autoPlay);

        settingsOpenToggle.isOn = false;

        // fudge to get UI to look right for new colours
        volumeSlider.interactable = !mute;
    }

    public void Tint(int color) {
    }

    public void Mute(bool value) {
        // fudge to get UI to look right for new colours
        volumeSlider.interactable = !value;

        settings.SetMute(value);
        
        onMuteChanged.Invoke(value);
    }

    public void Volume(float value) {
        settings.SetVolume(value);
        
        onVolumeChanged.Invoke(value);
    }

    public void AutoPlay(bool value) {
        settings.SetAutoPlay(value);
        
        onAutoPlayChanged.Invoke(value);
    }

}
