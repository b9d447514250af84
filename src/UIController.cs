/*
 * Holds the dialogs assigned in the Unity inspector and offers one Show method per dialog. Each
 * Show method sets Controller.c.IsDialogVisible to true. Some of them first hide every dialog so
 * the new one stands alone, while others open on top of whatever is already showing. Some also
 * show or hide the ad banner. HideAllDialogs clears the visibility flag and hides every registered
 * dialog. The first instance to run Awake becomes the static uic.
 */
using UnityEngine;

public class UIController : MonoBehaviour {
    [SerializeField]
    DialogController loadingScreen;
    [SerializeField]
    DialogController noConnection;
    [SerializeField]
    DialogController connectionLost;
    [SerializeField]
    DialogController mainMenu;
    [SerializeField]
    InvitationDialog invitation;
    [SerializeField]
    DialogController friendsLobby;
    [SerializeField]
    DialogController multiplayerLobby;
    [SerializeField]
    DialogController playWithFriendsConnecting;
    [SerializeField]
    DialogController replayWithFriendsConnecting;
    [SerializeField]
    DialogController exitFromTrainingGame;
    [SerializeField]
    RunFinishedDialogController gameFinished;
    [SerializeField]
    DialogController infoDialog;
    [SerializeField]
    DialogController settingsDialog;
    [SerializeField]
    DialogController exitDialog;
    [SerializeField]
    DialogController cookiesConsentDialog;
    [SerializeField]
    DialogController shop;
    [SerializeField]
    DialogController notEnoughGemsInfoDialog;
    [SerializeField]
    DialogController newUpdateDialog;

    private DialogController[] dialogs;

    /// <summary>
    /// Only the first Awake sets this. Later instances still build their own dialogs array but
    /// never replace the static reference.
    /// </summary>
    public static UIController uic { get; private set; }

    public void Awake() {
        if (null == uic) {
            uic = this;
        }
        // HideAllDialogs closes only what is listed here, so a new dialog field left out of this
        // array stays open when the others are hidden. The invitation and game-finished dialogs
        // are held through their DialogController type.
        dialogs = new DialogController[] {
            loadingScreen,
            noConnection,
            connectionLost,
            mainMenu,
            invitation,
            friendsLobby,
            multiplayerLobby,
            playWithFriendsConnecting,
            replayWithFriendsConnecting,
            exitFromTrainingGame,
            gameFinished,
            infoDialog,
            settingsDialog,
            exitDialog,
            cookiesConsentDialog,
            shop,
            notEnoughGemsInfoDialog,
            newUpdateDialog
        };
    }

    public void ShowLoadingScreen() {
        // The banner is hidden while loading. It is shown again with the main menu, the
        // game-finished dialogs and the exit-from-training dialog.
        Ads.ads.HideBanner();
        Controller.c.IsDialogVisible = true;
        HideAllDialogs();
        loadingScreen.Show();
    }

    public void ShowNoConnection() {
        Controller.c.IsDialogVisible = true;
        // Opens on top of any dialog already showing, without hiding the others.
        noConnection.Show();
    }

    public void ShowConnectionLost() {
        Controller.c.IsDialogVisible = true;
        connectionLost.Show();
    }

    public void ShowMainMenu() {
        Ads.ads.ShowBanner();
        Controller.c.IsDialogVisible = true;
        HideAllDialogs();
        mainMenu.Show();
    }

    public void ShowInvitationDialog(ChatEvent e, string room) {
        Controller.c.IsDialogVisible = true;
        // Both invitation methods use the same dialog object. Which method is called picks between
        // the play-with-friends and play-again layouts.
        invitation.ShowPlayWithFriendsDialog(e, room);
    }

    public void ShowPlayAgainInvitationDialog(ChatEvent e, string room) {
        Controller.c.IsDialogVisible = true;
        invitation.ShowPlayAgainDialog(e, room);
    }

    public void ShowFriendsMultiplayerLobby() {
        HideAllDialogs();
        Controller.c.IsDialogVisible = true;
        friendsLobby.Show();
    }

    public void ShowRandomMultiplayerLobby() {
        HideAllDialogs();
        Controller.c.IsDialogVisible = true;
        multiplayerLobby.Show();
    }

    public void ShowPlayWithFriendsConnectingDialog() {
        HideAllDialogs();
        Controller.c.IsDialogVisible = true;
        playWithFriendsConnecting.Show();
    }

    public void ShowReplayWithFriendsConnectingDialog() {
        Controller.c.IsDialogVisible = true;
        replayWithFriendsConnecting.Show();
    }

    /// <summary>
    /// isActiveAndEnabled is true only while the component is enabled and its GameObject is active
    /// in the hierarchy. This tells the caller whether the connecting dialog is still up.
    /// </summary>
    public bool IsReplayWithFriendsStillInConnectingState() {
        return replayWithFriendsConnecting.isActiveAndEnabled;
    }

    public void ShowExitFromTrainingGameDialog() {
        Ads.ads.ShowBanner();
        Controller.c.IsDialogVisible = true;
        exitFromTrainingGame.Show();
    }

    public void ShowMultiplayerGameFinishedDialog() {
        Ads.ads.ShowBanner();
        Controller.c.IsDialogVisible = true;
        // One dialog object serves both modes, with ShowMultiplayer and ShowSingleplayer selecting
        // which one.
        gameFinished.ShowMultiplayer();
    }

    public void ShowSingleplayerGameFinishedDialog() {
        Ads.ads.ShowBanner();
        Controller.c.IsDialogVisible = true;
        gameFinished.ShowSingleplayer();
    }

    public void ShowInfoDialog() {
        Controller.c.IsDialogVisible = true;
        infoDialog.Show();
    }

    public void ShowSettingsDialog() {
        Controller.c.IsDialogVisible = true;
        settingsDialog.Show();
    }

    public void ShowExitDialog() {
        Controller.c.IsDialogVisible = true;
        exitDialog.Show();
    }

    public void ShowCookiesConsentDialog() {
        Controller.c.IsDialogVisible = true;
        cookiesConsentDialog.Show();
    }

    public void ShowShop() {
        Controller.c.IsDialogVisible = true;
        shop.Show();
    }

    /// <summary>
    /// Hiding the shop here, or the not-enough-gems dialog below, leaves IsDialogVisible unchanged,
    /// because other dialogs may still be open beneath it.
    /// </summary>
    public void HideShop() {
        shop.Hide();
    }

    public void ShowNotEnoughGemsInfoDialog() {
        Controller.c.IsDialogVisible = true;
        notEnoughGemsInfoDialog.Show();
    }

    public void HideShowNotEnoughGemsInfoDialog() {
        notEnoughGemsInfoDialog.Hide();
    }

    public void ShowNewUpdateAvailableDialog() {
        Controller.c.IsDialogVisible = true;
        newUpdateDialog.Show();
    }

    /// <summary>
    /// Every entry is hidden, including ones already hidden. Awake must have run first, or dialogs
    /// is still null and the loop throws.
    /// </summary>
    public void HideAllDialogs() {
        Controller.c.IsDialogVisible = false;
        foreach(DialogController dc in dialogs) {
            dc.Hide();
        }
    }
}
