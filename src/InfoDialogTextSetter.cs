/*
 * Sets the info dialog's title and close button label from Texts once, when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoDialogTextSetter : MonoBehaviour
{

    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text ExitButtonText;
    // Use this for initialization
    public void Start()
    {
        titleText.text = Texts.InfoDialogTitle;
        ExitButtonText.text = Texts.Close;
    }
}
