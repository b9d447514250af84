/*
 * Fills the settings dialog's title, close button, music label and sound label from Texts once,
 * when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsDialogTextSetter : MonoBehaviour {

    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text ExitButtonText;
    [SerializeField]
    private Text MusicText;
    [SerializeField]
    private Text SoundText;
    // Use this for initialization
    public void Start()
    {
        titleText.text = Texts.Settings;
        // The close button shares the same Close string used by the other dialogs.
        ExitButtonText.text = Texts.Close;
        MusicText.text = Texts.Music;
        SoundText.text = Texts.Sound;
    }
}
