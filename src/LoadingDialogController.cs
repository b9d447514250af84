/*
 * Loading dialog that sets its connecting labels and a random tip once in Awake, hides the score
 * view each time it is shown, and shows progress by filling an Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingDialogController : DialogController
{
    [SerializeField]
    private Text connectingText1;
    [SerializeField]
    private Text connectingText2;
    [SerializeField]
    private Text tipTitleText;
    [SerializeField]
    private Text tipText;
    [SerializeField]
    private Image progressbar;

    public void Awake ()
    {
        connectingText1.text = Texts.Connecting;
        connectingText2.text = Texts.Connecting;
        tipTitleText.text = Texts.TipsTitle;
        tipText.text = Texts.GetARandomTip ();
    }

    public override void Show ()
    {
        base.Show ();
        ScoreView.sv.Hide ();
    }

    /// <summary>
    /// Image.fillAmount covers 0 to 1, so progress is a fraction rather than a percentage.
    /// </summary>
    public void SetProgress (float progress)
    {
        progressbar.fillAmount = progress;
    }
}
