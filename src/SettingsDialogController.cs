/*
 * Settings dialog that shows music and sound as on/off pairs of icons and buttons. Every toggle
 * writes the new state to AudioController and then redraws from AudioController's state. Show
 * redraws too, so the dialog reflects changes made elsewhere while it was closed.
 */
using UnityEngine;

public class SettingsDialogController : DialogController
{

    [SerializeField]
    GameObject musicIconOn;
    [SerializeField]
    GameObject musicIconOff;
    [SerializeField]
    GameObject musicButtonOn;
    [SerializeField]
    GameObject musicButtonOff;
    [SerializeField]
    GameObject soundIconOn;
    [SerializeField]
    GameObject soundIconOff;
    [SerializeField]
    GameObject soundButtonOn;
    [SerializeField]
    GameObject soundButtonOff;

    public override void Show()
    {
		base.Show ();
        UpdateSettingsState();
    }

    /// <summary>
    /// For each setting, the On icon and button are active exactly when the setting is on, and the
    /// Off pair exactly when it is off, so one of each pair is visible.
    /// </summary>
    void UpdateSettingsState()
    {
        musicIconOn.SetActive(AudioController.ac.IsMusicOn());
        musicIconOff.SetActive(!AudioController.ac.IsMusicOn());
        musicButtonOn.SetActive(AudioController.ac.IsMusicOn());
        musicButtonOff.SetActive(!AudioController.ac.IsMusicOn());
        
        soundIconOn.SetActive(AudioController.ac.IsSoundOn());
        soundIconOff.SetActive(!AudioController.ac.IsSoundOn());
        soundButtonOn.SetActive(AudioController.ac.IsSoundOn());
        soundButtonOff.SetActive(!AudioController.ac.IsSoundOn());
    }

    public void TurnMusicOn()
    {
        // TurnMusicOn(false) turns music off; the same method serves both buttons, and the same
        // holds for sound.
        AudioController.ac.TurnMusicOn(true);
        UpdateSettingsState();
    }

    public void TurnMusicOff()
    {
        AudioController.ac.TurnMusicOn(false);
        UpdateSettingsState();
    }

    public void TurnSoundOn()
    {
        AudioController.ac.TurnSoundOn(true);
        UpdateSettingsState();
    }

    public void TurnSoundOff()
    {
        AudioController.ac.TurnSoundOn(false);
        UpdateSettingsState();
    }
}
