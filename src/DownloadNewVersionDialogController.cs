using UnityEngine;
using UnityEngine.UI;

public class DownloadNewVersionDialogController : MonoBehaviour
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text newVersionText;
    [SerializeField]
    private Text DownloadButtonText;

    public void Awake ()
    {
        titleText.text = Texts.NewVersionTitle;
        newVersionText.text = Texts.NewVersionText;
        DownloadButtonText.text = Texts.DownloadNewVersion;
        // Logs the identifier used to build the store link.
        print ("bundle identifier: " + Application.bundleIdentifier);
    }

    public void DownloadNewVersion ()
    {
        // The market scheme opens the store page for this app's own bundle identifier on Android.
        Application.OpenURL ("market://details?id=" + Application.bundleIdentifier);
    }
}
