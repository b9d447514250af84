/*
 * Fills the exit dialog's title, question, exit button and close button labels from Texts once,
 * when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitDialogTextSetter : MonoBehaviour {

    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text areYouSureText;
    [SerializeField]
    private Text closeButtonText;
    [SerializeField]
    private Text exitButtonText;
    // Use this for initialization
    public void Start()
    {
        // The close button reuses the same Close string as the other dialogs, so one edit to Texts
        // changes all of them.
        titleText.text = Texts.ExitGame;
        areYouSureText.text = Texts.ExitWindowText;
        exitButtonText.text = Texts.Exit;
        closeButtonText.text = Texts.Close;
    }
}
