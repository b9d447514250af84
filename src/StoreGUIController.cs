/*
 * Store dialog that opens on its store tab and closes on Escape or on a click outside its panel.
 * ShowStoreDialog and HideStoreDialog switch the object directly and keep
 * Controller.c.IsDialogVisible in step with it.
 */
using UnityEngine;

public class StoreGUIController : DialogController
{
    public RectTransform panelRT;
    private Controller gc;
    public StoreTabsController storeTabsController;

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            HideStoreDialog();
        }

        if (Input.GetMouseButtonDown(0))
        {
            var r = panelRT.rect;
            // The panel's size is centred on the screen so it can be compared with the mouse in
            // pixels. Example: an 800×600 panel on a 1920×1080 screen spans x 560–1360 and y
            // 240–840, so a click at (100,100) closes the store.
            r.x = (Screen.width - r.width) / 2f;
            r.y = (Screen.height - r.height) / 2f;
            if (!r.Contains(Input.mousePosition))
            {
                HideStoreDialog();
            }
        }
    }

    public override void Show()
    {
        base.Show();
        storeTabsController.ShowStoreTab();
    }

    public void ShowStoreDialog()
    {
        gameObject.SetActive(true);
        Controller.c.IsDialogVisible = true;
        storeTabsController.ShowStoreTab();
    }

    public void HideStoreDialog()
    {
        gameObject.SetActive(false);
        Controller.c.IsDialogVisible = false;
    }
}
