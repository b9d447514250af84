/*
 * This dialog closes the shop when it appears, and its button reopens the shop.
 */
using UnityEngine;

public class NoEnoughGemsToBuyCinsDialogController : DialogController
{
    public override void Show()
    {
        base.Show();
        UIController.uic.HideShop();
    }

    /// <summary>
    /// The dialog hides itself before reopening the shop, because showing it had hidden the shop.
    /// </summary>
    public void CloseAndShowShop()
    {
        Hide();
        UIController.uic.ShowShop();
    }
}
