/*
 * Runs the main menu. Buttons start single player, random multiplayer or a friends game, and open
 * settings, leaderboard, store or info through UIController. Show and Hide also switch the in-game
 * score view and the background decorations. Each frame, Update keeps the Facebook buttons in step
 * with the login state, opens the exit dialog on Escape and shows the entry ad until it is done.
 * Other code reaches the menu through the static mm.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuDialogController : DialogController
{
    /// <summary>
    /// Awake sets this to the instance that woke most recently, so other code can use the menu
    /// without holding a reference.
    /// </summary>
    public static MainMenuDialogController mm;
    [SerializeField]
    private Button loginToFBButton;
    [SerializeField]
    private Button inviteFBFRiendsButton;
    [SerializeField]
    private GamesBGElements backgroundElements;

    [SerializeField]
    private Text playWithFriendsText;
    [SerializeField]
    private Text playWithFriendsDescText;
    [SerializeField]
    private Text randomMultiplayerText;
    [SerializeField]
    private Text randomMultiplayerDescText;
    [SerializeField]
    private Text singleplayerTrainingText;
    [SerializeField]
    private Text singleplayerTrainingDescText;
    [SerializeField]
    private Text inviteFBFriendsText;
    [SerializeField]
    private Text inviteFBFriendsDescText;
    [SerializeField]
    private Text loginToFBText;
    [SerializeField]
    private Text loginToFBDescText;

    /// <summary>
    /// This is the last login state seen. Update compares it with the SDK on each frame, so the
    /// buttons are switched only when the state changes.
    /// </summary>
    [SerializeField]
    private bool isLoggedInFB;

    public void Awake()
    {
        mm = this;

        playWithFriendsText.text = Texts.PlayWithFriends;
        playWithFriendsDescText.text = Texts.PlayWithFriendsDesc;
        randomMultiplayerText.text = Texts.RandomMultiplayer;
        randomMultiplayerDescText.text = Texts.RandomMultiplayerDesc;
        singleplayerTrainingText.text = Texts.SingleplayerTraining;
        singleplayerTrainingDescText.text = Texts.SingleplayerTrainingDesc;
        inviteFBFriendsText.text = Texts.InviteFBFriends;
        inviteFBFriendsDescText.text = Texts.InviteFBFriendsDesc;
        loginToFBText.text = Texts.LoginToFB;
        loginToFBDescText.text = Texts.LoginToFBDesc;
    }

    /// <summary>
    /// Entering the menu hides the run's score view, shows the background and sets the music volume
    /// to the game-over level.
    /// </summary>
    public override void Show()
    {
        base.Show();
        ScoreView.sv.Hide();
        backgroundElements.Show();
        AudioController.ac.SetMusicVolumeToGameOverLevel();
    }

    public override void Hide()
    {
        base.Hide();
        backgroundElements.Hide();
    }

    /// <summary>
    /// The steps run in order: any pending entry ad is cancelled and the menu hidden before the
    /// game starts, and then the score view comes back for the run.
    /// </summary>
    public void PlaySinglePlayer()
    {
        CancelEntryAd();
        Hide();
        SinglePlayerManager.spm.StartNewGame();
        ScoreView.sv.Show();
    }

    /// <summary>
    /// Only an entry ad that is still pending is cancelled; once it is done, starting a game leaves
    /// ads alone.
    /// </summary>
    private void CancelEntryAd()
    {
        if (!Ads.ads.isEntryAdDone)
        {
            Ads.ads.CancelEntryAd();
        }
    }

    public void PlayMultiplayer()
    {
        CancelEntryAd();
        Hide();
        MultiplayerManager.mm.InitiateNewRandomGame();
        ScoreView.sv.Show();
    }

    public void PlayWithFriends()
    {
        UIController.uic.ShowPlayWithFriendsConnectingDialog();
    }

    public void InviteFBFriends()
    {
        FBController.fb.InviteFBFriends();
    }

    public void LogInToFB()
    {
        FBController.fb.Login();
    }

    public void ShowSettings()
    {
        UIController.uic.ShowSettingsDialog();
    }

    public void ShowLeaderboard()
    {
        Leaderboard.ShowLeaderboard();
    }

    public void ShowStore()
    {
        UIController.uic.ShowShop();
    }

    public void ShowAbout()
    {
        UIController.uic.ShowInfoDialog();
    }

    /// <summary>
    /// The cache is seeded from the current login state, so the buttons are correct before the
    /// first Update.
    /// </summary>
    public void Start()
    {
        isLoggedInFB = Facebook.Unity.FB.IsLoggedIn;
        UpdateFBButtons();
    }

    public void Update()
    {
        if (isLoggedInFB != Facebook.Unity.FB.IsLoggedIn)
        {
            isLoggedInFB = Facebook.Unity.FB.IsLoggedIn;
            UpdateFBButtons();
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            UIController.uic.ShowExitDialog();
        }
         
        // While the entry ad is not done, ShowEntryAd is called again on every frame the menu
        // updates.
        if (!Ads.ads.isEntryAdDone)
        {
            Ads.ads.ShowEntryAd();
        }
    }

    /// <summary>
    /// Exactly one of the two buttons is active: invite when logged in, login when not.
    /// </summary>
    private void UpdateFBButtons()
    {
        inviteFBFRiendsButton.gameObject.SetActive(Facebook.Unity.FB.IsLoggedIn);
        loginToFBButton.gameObject.SetActive(!Facebook.Unity.FB.IsLoggedIn);
    }
}
