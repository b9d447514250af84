// The scene's managers, UI, dialogs, services and Photon prefabs, with the serialized values a
// scene file would hold (the track's objects come from TrackScene). Objects are made in an order
// in which every Awake finds what it looks up (EndScene wakes them in creation order).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneUtil;

public static class Scene
{
    // Panels that open like dialogs but are not UIController's: the screen dump lists them too.
    public static readonly List<GameObject> Panels = new List<GameObject>();
    // Images that are filled bars (the dump shows their fill even when full).
    public static readonly HashSet<Image> Bars = new HashSet<Image>();
    /// <summary>
    /// Inactive roots copied at run time. Pressable refuses anything under them, so press never
    /// calls a component on a template.
    /// </summary>
    static readonly List<GameObject> templates = new List<GameObject>();
    /// <summary>
    /// The UI root; Pressable also refuses anything under it, which keeps hidden dialogs and panels
    /// out of press's fallback search.
    /// </summary>
    static GameObject ui;

    // A button may call a manager on an inactive object (as the connection-lost dialog's Reconnect
    // calls the connection manager): anything but templates and the UI's own hidden parts.
    public static bool Pressable(GameObject go)
    {
        // Walks from the object up through every ancestor. One template or the UI root anywhere on
        // that path excludes it, so for example a dialog's hidden child under UI is never
        // pressable.
        for (var t = go.transform; t != null; t = t.parent)
            if (templates.Contains(t.gameObject) || t.gameObject == ui) return false;
        return true;
    }

    public static void Build(bool bot, bool fbExamples)
    {
        // The test bot's UI: destroyed by its own Awake unless the start keeps it (--bot).
        var agent = Add<Agent>("Agent");
        // The bot's UI is kept only when --bot was given.
        agent.isDisabled = !bot;
        var agentGui = Make("SimpleGUI", agent.gameObject, null, false);
        Set(agent, "simpleGUI", agentGui);
        Set(agent, "statusText", Tx("statusText", agentGui, "stopped"));
        // FillUi's new children for the agent are moved under SimpleGUI. SimpleGUI is listed in
        // Panels so the dump reports it whenever it is active.
        FillIn(agent, agentGui);
        Panels.Add(agentGui);

        // Photon managers (before Controller: analytics ask MultiplayerManager whether this is a robot).
        var mmGo = Make("MultiplayerManager");
        // The state manager sits on the same object as MultiplayerManager and is wired into it
        // before any Awake runs.
        var mm = Add<MultiplayerManager>(mmGo);
        mm.stateManager = Add<MultiplayerStateManager>(mmGo);
        Add<RandomMultiplayer>(mmGo);
        Add<FriendsMultiplayer>(mmGo);

        var analyticsGo = Make("Analytics");
        var ga = Add<GoogleAnalyticsV3>(analyticsGo);
        var analytics = Add<DravodexAnalytics>(analyticsGo);
        // Analytics gets the Google Analytics component from the same object, with its own logging
        // turned off.
        analytics.googleAnalytics = ga;
        analytics.printLogs = false;

        var music = Add<AudioSource>("Music", null, "Music");
        music.clip = Clip("music");
        music.loop = true;

        // BuildUi must run here: the code below reads the loading, finished, countDown, clues,
        // tutorialGo, obstaclesClue, storeTab, boosts and ratingDialog fields that it sets.
        BuildUi();

        // DataHolder before the game controller: the GameStats that Controller makes hands it the level.
        Add<DataHolder>("DataHolder", null, "DATA_HOLDER");

        // The game controller and what lives on its object.
        var gc = Make("GameController", null, "GameController");
        Add<Cache>(gc);
        var c = Add<Controller>(gc);
        var ac = Add<AudioController>(gc);
        Add<AudioSource>(gc);
        // Each sound field gets a clip named after the field itself, such as "gameOver".
        foreach (var f in new[] { "beep", "go", "buttonSound", "touchMe", "pleaseHoldTheLine", "sight", "gameOver", "scoreCount",
                                  "excellent", "highScore", "gemCollected", "coinCollected", "continueGame", "dcComplete", "shield" })
            Set(ac, f, Clip(f));
        var um = Add<UpgradesManager>(gc);
        var cui = Add<CollectibleUIController>(gc);
        // Four power-up icons; only Haste uses its own controller type.
        cui.shield = PowerUp<CollectibleProgressController>("Shield");
        cui.wings = PowerUp<CollectibleProgressController>("Wings");
        cui.haste = PowerUp<HasteCollectibleProgressController>("Haste");
        cui.scoreX2 = PowerUp<CollectibleProgressController>("ScoreX2");
        c.collectibleUIController = cui;
        // The track objects come from TrackScene, so TrackScene.Build must already have run, as
        // the start does.
        c.playView = TrackScene.PlayView;
        c.toBeCached = TrackScene.ToBeCached;
        c.gemCollectedAnim = Add<Animator>("GemCollectedAnim");
        c.dcpc = Add<DCProgressController>("DCProgress");
        // The DC progress object is placed at (0, 8, -1).
        c.dcpc.transform.position = new Vector3(0f, 8f, -1f);

        var iap = Add<IAPController>("IAPController");
        iap.analytics = analytics;
        // The store UI that FillIn creates for IAPController is moved into the shop's store tab
        // built in BuildUi.
        FillIn(iap, storeTab);
        // The boosts controller was made in BuildUi before analytics and the upgrades manager
        // existed, so those links are set only now.
        boosts.analytics = analytics;
        boosts.um = um;

        Add<Ads>("Ads").areAdsDisabled = false;

        var cm = Add<ConnectionManager>("ConnectionManager");
        Set(cm, "loadingDialogController", loading);

        var spm = Add<SinglePlayerManager>("SinglePlayerManager");
        Set(spm, "finishDialog", finished);
        Set(spm, "countDown", countDown);
        // One count-down and one results dialog are shared by the single-player manager, the
        // multiplayer manager and the tutorial.
        mm.countDown = countDown;
        mm.gameFinishedDialogController = finished;

        var tutorial = tutorialGo.GetComponent<Tutorial>();
        Set(tutorial, "finishDialog", finished);
        Set(tutorial, "initialClues", clues);
        Set(tutorial, "movingObstaclesClues", obstaclesClue);

        var social = Make("Social");
        Add<Chat>(social);
        Add<FriendsFinder>(social);
        var fb = Add<FBController>(social);
        fb.analytics = analytics;
        fb.c = c;
        Add<FBPicLoader>(social);

        BuildHud();

        Add<TrailManager>("TrailManager");

        // The rating manager's type cannot be named in code, so its fields and nested
        // Configuration are set through reflection by name. Both store URLs are built from the
        // bundle identifier. The configuration gets 2 days and 3 launches before the first prompt,
        // 3 custom events before it, and 3 days and 5 custom events between prompts.
        var rating = AddByName(Make("RatingManager"), "MeldaDor.RatingManager");
        Set(rating, "androidUrl", "market://details?id=" + Application.bundleIdentifier);
        Set(rating, "fallbackUrl", "market://details?id=" + Application.bundleIdentifier);
        var conf = Activator.CreateInstance(rating.GetType().GetNestedType("Configuration"));
        Set(conf, "DaysBefore", 2f);
        Set(conf, "GameLaunchesBefore", 3);
        Set(conf, "CustomEventsBefore", 3);
        Set(conf, "DaysBetween", 3f);
        Set(conf, "CustomEventsBetween", 5f);
        Set(rating, "configuration", conf);
        Set(rating, "dialogUI", ratingDialog);

        Add<TapjoyUnity.Internal.TapjoyUnityInit>("TapjoyUnity");

        // The SDK example objects exist only with --fb-examples.
        if (fbExamples)
        {
            AddByName(Make("FBAppEvents"), "Facebook.Unity.Example.AppEvents");
            AddByName(Make("FBAppLinks"), "Facebook.Unity.Example.AppLinks");
        }

        // Photon prefabs (inactive templates; PhotonNetwork.Instantiate copies them).
        Add<MultiplayerReorder>(TrackScene.Runner);
        templates.Add(TrackScene.Runner);
        var sync = Make("MultiplayerSynchronizer", null, null, false);
        Add<PhotonView>(sync);
        Add<MultiplayerSynchronizer>(sync);
        // The synchronizer is registered as a resource under its name so it can be found by that
        // name at run time.
        EngineHost.RegisterResource("MultiplayerSynchronizer", sync);
        templates.Add(sync);
    }

    /// <summary>
    /// Objects made in BuildUi and wired in Build; they are set only once BuildUi has run.
    /// </summary>
    static LoadingDialogController loading;
    static RunFinishedDialogController finished;
    static CountDown countDown;
    static InitialClues clues;
    static GameObject tutorialGo;
    static MovingObstaclesClue obstaclesClue;
    static GameObject storeTab;
    static BoostsController boosts;
    static Component ratingDialog;

    static void BuildUi()
    {
        // UIController lives on the UI root, and Dialog writes each dialog into the UIController
        // field of the same name.
        ui = Make("UI");
        // The tutorial's clues are its children: they hide with it when the tutorial ends.
        tutorialGo = Make("Tutorial");
        Add<Tutorial>(tutorialGo);
        var uic = Add<UIController>(ui);

        // The loading dialog's progress bar starts empty and is registered as a bar. Four
        // connector status rows follow, held in its "states" array.
        loading = Dialog<LoadingDialogController>(uic, "loadingScreen");
        Filled(loading, "progressbar");
        var status = Add<StatusController>("ConnectorStatus", loading.gameObject);
        var rows = new ConnectorStatus[4];
        for (int i = 0; i < rows.Length; i++) { rows[i] = Add<ConnectorStatus>("Row" + i, status.gameObject); FillUi(rows[i]); }
        Set(status, "states", rows);

        Dialog<NoInternetConnection>(uic, "noConnection");
        Dialog<ConnectionLost>(uic, "connectionLost");

        // The main menu is not filled on creation. FillUi runs only after its sign-in and invite
        // buttons and texts are made and assigned by hand.
        var menu = Dialog<MainMenuDialogController>(uic, "mainMenu", false);
        Set(menu, "backgroundElements", TrackScene.MenuBackground);
        var login = Btn("loginToFBButton", menu.gameObject);
        var invite = Btn("inviteFBFRiendsButton", menu.gameObject);
        Set(menu, "loginToFBButton", login);
        Set(menu, "inviteFBFRiendsButton", invite);
        Set(menu, "loginToFBText", Tx("loginToFBText", login.gameObject));
        Set(menu, "loginToFBDescText", Tx("loginToFBDescText", login.gameObject));
        Set(menu, "inviteFBFriendsText", Tx("inviteFBFriendsText", invite.gameObject));
        Set(menu, "inviteFBFriendsDescText", Tx("inviteFBFriendsDescText", invite.gameObject));
        FillUi(menu);

        Dialog<InvitationDialog>(uic, "invitation");

        // The friends' lobby: the players in the room, the friends list and its row original.
        var friendsLobby = Dialog<DialogController>(uic, "friendsLobby");
        // The friends' lobby shows the local player plus four other rows; the plain multiplayer
        // lobby further down shows three.
        var flPlayers = Lobby(friendsLobby.gameObject, 4);
        var flm = Add<FriendsLobbyManager>(friendsLobby.gameObject);
        Set(flm, "lobbyPlayerManager", flPlayers);
        Set(flm, "friendsPanel", Make("FriendsPanel", friendsLobby.gameObject).transform);
        // Friend rows are copied from an inactive root listed in templates, so the row itself is
        // never pressable.
        var prefabs = Make("Prefabs", null, null, false);
        templates.Add(prefabs);
        var row = Add<FriendUIItem>("FriendRow", prefabs);
        Add<LayoutElement>(row.gameObject);
        Add<FriendUIElementMinHeight>(row.gameObject);
        FillUi(row);
        // These fields already hold the GameObjects made by FillUi. Each gets an Image, and each
        // status icon gets a label with its status word.
        foreach (var f in new[] { "onlineIcon", "offlineIcon", "invitedIcon", "joinedIcon", "divider" })
            Add<Image>((GameObject)Get(row, f));
        foreach (var f in new[] { "online", "offline", "invited", "joined" })
            Tx("Label", (GameObject)Get(row, f + "Icon"), f);
        Tx("Label", (GameObject)Get(row, "inviteButton"), "Invite");
        Set(flm, "friendPrefab", row.gameObject);
        FillUi(Add<FriendsLobbyTextSetter>(friendsLobby.gameObject));

        var lobby = Dialog<DialogController>(uic, "multiplayerLobby");
        Lobby(lobby.gameObject, 3);

        Set(Dialog<PlayWithFriendsConnect>(uic, "playWithFriendsConnecting"), "mainMenu", menu);
        Dialog<ReplayWithFriendsConnect>(uic, "replayWithFriendsConnecting");
        FillUi(Add<ExitDialogTextSetter>(Dialog<DialogController>(uic, "exitFromTrainingGame").gameObject));

        // Results: four rows, stats, the next level's preview camera and the level progress.
        finished = Dialog<RunFinishedDialogController>(uic, "gameFinished", false);
        // Four result rows, each filled with its own UI.
        finished.players = new RunFinishedPlayerPosition[4];
        for (int i = 0; i < 4; i++) { finished.players[i] = Add<RunFinishedPlayerPosition>("Player" + (i + 1), finished.gameObject); FillUi(finished.players[i]); }
        var nlCam = Make("NextLevelCamera", null, null, false);
        // The next-level preview camera sits at (100, 100, -10) and is orthographic with size 3.
        nlCam.transform.position = new Vector3(100f, 100f, -10f);
        var cam = Add<Camera>(nlCam);
        cam.orthographic = true;
        cam.orthographicSize = 3f;
        Set(finished, "nextLevelCamera", cam);
        var nlc = Add<NextLevelController>(finished.gameObject);
        var finishedSign = Make("finishedSign", finished.gameObject);
        var comingSoon = Make("commingSoon", finished.gameObject);
        var unlock = Btn("UnlockButton", finished.gameObject);
        Set(nlc, "finishedSign", finishedSign);
        Set(nlc, "commingSoon", comingSoon);
        Set(nlc, "gemsToUnlock", Tx("gemsToUnlock", unlock.gameObject));
        FillUi(nlc);
        Filled(nlc, "coverImage");
        var fts = Add<GameFinishedDialogTextSetter>(finished.gameObject);
        Set(fts, "levelUnlocked", Tx("levelUnlockedText", finishedSign));
        Set(fts, "comingSoon", Tx("comingSoonText", comingSoon));
        Set(fts, "unlockLevel", Tx("unlockLevelText", unlock.gameObject));
        FillUi(fts);
        // The results dialog is filled last, after its rows, camera, next-level controller and
        // text setter are in place.
        FillUi(finished);

        FillUi(Add<InfoDialogTextSetter>(Dialog<DialogController>(uic, "infoDialog").gameObject));
        var settings = Dialog<SettingsDialogController>(uic, "settingsDialog", false);
        foreach (var f in new[] { "music", "sound" })
        {
            // Tx returns the Text on the "Label" child, so .transform.parent.gameObject gives back
            // the icon object; for example "musicIconOn" gets the object showing "music on".
            Set(settings, f + "IconOn", Tx("Label", Add<Image>(f + "IconOn", settings.gameObject).gameObject, f + " on").transform.parent.gameObject);
            Set(settings, f + "IconOff", Tx("Label", Add<Image>(f + "IconOff", settings.gameObject).gameObject, f + " off").transform.parent.gameObject);
            Set(settings, f + "ButtonOn", Btn(f + "ButtonOn", settings.gameObject).gameObject);
            Set(settings, f + "ButtonOff", Btn(f + "ButtonOff", settings.gameObject).gameObject);
        }
        FillUi(Add<SettingsDialogTextSetter>(settings.gameObject));
        var exit = Dialog<DialogController>(uic, "exitDialog");
        Add<ExitDialogController>(exit.gameObject);
        FillUi(Add<ExitDialogTextSetter>(exit.gameObject));
        var cookies = Dialog<DialogController>(uic, "cookiesConsentDialog");
        Add<CookiesConsentDialogController>(cookies.gameObject);
        FillUi(Add<CookiesConsentDialogTextSetter>(cookies.gameObject));

        // The shop: a centred panel with the store and boosts tabs.
        var shop = Dialog<StoreGUIController>(uic, "shop", false);
        // The shop panel is 960 by 1500, with its rect transform handed to the shop for layout.
        var panel = Make("Panel", shop.gameObject);
        Add<Image>(panel);
        var rt = panel.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(960f, 1500f);
        shop.panelRT = rt;
        storeTab = Make("StoreTab", panel);
        var boostsTab = Make("BoostsTab", panel, null, false);
        // Both tabs go into Panels, so the dump names whichever tab is active.
        Panels.Add(storeTab);
        Panels.Add(boostsTab);
        var tabs = Add<StoreTabsController>(panel);
        tabs.StoreTab = storeTab;
        tabs.BoostsTab = boostsTab;
        shop.storeTabsController = tabs;
        var sts = Add<ShopTextSetter>(shop.gameObject);
        FillIn(sts, panel);
        boosts = Add<BoostsController>(boostsTab);
        boosts.stc = tabs;
        // Green and gray are in the dump's colour palette, so the boost lights print as "green"
        // and "gray".
        boosts.onColor = Color.green;
        boosts.offColor = Color.gray;
        boosts.shieldController = Boost(boostsTab, "Shield");
        boosts.wingsController = Boost(boostsTab, "Wings");
        boosts.hasteController = Boost(boostsTab, "Haste");
        boosts.scoreController = Boost(boostsTab, "Score");
        tabs.bc = boosts;

        var notEnough = Dialog<NoEnoughGemsToBuyCinsDialogController>(uic, "notEnoughGemsInfoDialog");
        FillUi(Add<NotEnoughGemsTextSetter>(notEnough.gameObject));
        var update = Dialog<DialogController>(uic, "newUpdateDialog");
        FillUi(Add<DownloadNewVersionDialogController>(update.gameObject));

        // Panels outside UIController: count-down, tutorial clues, the rating dialog.
        countDown = Add<CountDown>("countDown", ui);
        FillUi(countDown);
        countDown.gameObject.SetActive(false);
        clues = Add<InitialClues>("initialClues", tutorialGo);
        FillUi(clues);
        clues.gameObject.SetActive(false);
        obstaclesClue = Add<MovingObstaclesClue>("movingObstaclesClue", tutorialGo);
        FillUi(obstaclesClue);
        obstaclesClue.gameObject.SetActive(false);
        var rd = Make("ratingDialog", ui, null, false);
        ratingDialog = AddByName(rd, "MeldaDor.RatingDialog");
        FillUi(ratingDialog);
        Panels.AddRange(new[] { countDown.gameObject, clues.gameObject, obstaclesClue.gameObject, rd });
    }

    // A dialog object under UI, inactive until shown, filled and wired into UIController.
    static T Dialog<T>(UIController uic, string field, bool fill = true) where T : DialogController
    {
        // The dialog object is named after its UIController field, so the dump's dialog list,
        // built from field names, matches the object names used by press with @.
        var d = Add<T>(Make(field, ui, null, false));
        if (fill) FillUi(d);
        Set(uic, field, d);
        return d;
    }

    static PlayerLobbyManager Lobby(GameObject dialog, int others)
    {
        // The local player's row plus one row for each other player, a nickname field, the waiting
        // notice and a start button, wired before FillUi fills the rest.
        var plm = Add<PlayerLobbyManager>(dialog);
        plm.me = Row("Me", dialog);
        plm.lobbyPlayers = new LobbyPlayerInfo[others];
        for (int i = 0; i < others; i++) plm.lobbyPlayers[i] = Row("Player" + (i + 1), dialog);
        var edit = Add<InputField>("editNickname", dialog);
        Set(plm, "editNickname", edit);
        var waiting = Make("waitingForPlayers", dialog);
        Set(plm, "waitingForPlayers", waiting);
        FillUi(Add<WaitingForPlayersTextSetter>(waiting));
        plm.startButton = Btn("startButton", dialog);
        Tx("Label", plm.startButton.gameObject, "Start");
        FillUi(plm);
        var lts = Add<LobbyTextSetter>(dialog);
        Set(lts, "nicknamePlaceholder", Tx("Placeholder", edit.gameObject));
        FillUi(lts);
        FillUi(Add<LobbyTimer>(dialog));
        Add<LobbyDialogMasterClient>(dialog);
        return plm;
    }

    static LobbyPlayerInfo Row(string name, GameObject parent)
    {
        var r = Add<LobbyPlayerInfo>(name, parent);
        FillUi(r);
        return r;
    }

    static UpgradeItemController Boost(GameObject tab, string name)
    {
        // Each boost item has six light images, an upgrade button with its price text, and a max
        // panel made with its active flag false.
        var item = Add<UpgradeItemController>(name, tab);
        item.bc = boosts;
        var lights = Make("images", item.gameObject);
        item.images = new Image[6];
        for (int i = 0; i < 6; i++) item.images[i] = Add<Image>("Light" + (i + 1), lights);
        item.upgradeButton = Btn("upgradeButton", item.gameObject).gameObject;
        item.priceText = Tx("priceText", item.upgradeButton);
        item.maxPanel = Make("maxPanel", item.gameObject, null, false);
        item.maxText = Tx("maxText", item.maxPanel);
        FillUi(item);
        return item;
    }

    static void BuildHud()
    {
        var sv = Add<ScoreView>("ScoreView");
        // Gems and coins use the right side with proportional digits; score and time use the left
        // side with monospaced digits.
        sv.gemsItemPane = Hud(sv, "Gems", false, false);
        sv.coinsItemPane = Hud(sv, "Coins", false, false);
        sv.scoreItemPane = Hud(sv, "Score", true, true);
        sv.timeItemPane = Hud(sv, "Time", true, true);

        var speedo = Add<Speedometer>("Speedometer");
        FillUi(speedo);
        Filled(speedo, "plusSpeed");
        Filled(speedo, "minusSpeed");

        var gpc = Add<GameProgressController>("GameProgress");
        var start = Make("Start", gpc.gameObject);
        // The progress track runs from local y = -2 to y = 3, five units apart.
        start.transform.localPosition = new Vector3(0f, -2f, 0f);
        var end = Make("End", gpc.gameObject);
        end.transform.localPosition = new Vector3(0f, 3f, 0f);
        Set(gpc, "start", start.transform);
        Set(gpc, "end", end.transform);
        var markers = new GameProgressPlayer[4];
        for (int i = 0; i < 4; i++)
        {
            // Each of the four markers is made with its active flag false. Its "player" and "line"
            // children are active, and only "death" is made inactive.
            markers[i] = Add<GameProgressPlayer>(Make("Marker" + (i + 1), gpc.gameObject, null, false));
            foreach (var f in new[] { "player", "line", "death" })
            {
                var go = Make(f, markers[i].gameObject, null, f != "death");
                Add<SpriteRenderer>(go).sprite = Blank(20, 20);
                Set(markers[i], f, go);
            }
            FillUi(markers[i]);
        }
        Set(gpc, "player", markers);
    }

    static HUDItem Hud(ScoreView sv, string name, bool left, bool mono)
    {
        var h = Add<HUDItem>(name, sv.gameObject);
        h.isLeft = left;
        h.isTextMonospaced = mono;
        // Each HUD item gets three sprite children, each assigned to the field of its name.
        foreach (var f in new[] { "BGRound", "BG", "icon" })
        {
            var go = Make(f, h.gameObject);
            Add<SpriteRenderer>(go).sprite = Blank(16, 16);
            Set(h, f, go);
        }
        return h;
    }

    // A power-up icon of the HUD column, with its time bar.
    static T PowerUp<T>(string name) where T : CollectibleProgressController
    {
        // The object is named with a "Progress" suffix, such as "ShieldProgress". Its time bar is
        // registered in Bars so the dump shows it even when full.
        var p = Add<T>(name + "Progress");
        Add<SpriteRenderer>(p.gameObject).sprite = Blank(64, 64);
        p.progress = Add<Image>("progress", p.gameObject);
        Bars.Add(p.progress);
        return p;
    }

    static void Filled(Component c, string field)
    {
        // The field must hold an Image. It is emptied to 0 and registered as a bar, so the dump
        // shows it from the start.
        var img = (Image)Get(c, field);
        img.fillAmount = 0f;
        Bars.Add(img);
    }

    static object Get(object o, string field)
    {
        // Searches each class up the inheritance chain with DeclaredOnly, so private fields
        // declared in base classes are found too. MissingFieldException is thrown if no class has
        // the field.
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, field);
    }

    // FillUi, with the new children put under another object (e.g. a tab or a panel).
    static void FillIn(Component c, GameObject under)
    {
        // Children that existed before FillUi stay in place. Only the ones it adds are moved under
        // the given object, and SetParent with false keeps their local position, rotation and
        // scale.
        var before = new HashSet<Transform>();
        for (int i = 0; i < c.transform.childCount; i++) before.Add(c.transform.GetChild(i));
        FillUi(c);
        var added = new List<Transform>();
        for (int i = 0; i < c.transform.childCount; i++)
            if (!before.Contains(c.transform.GetChild(i))) added.Add(c.transform.GetChild(i));
        foreach (var t in added) t.SetParent(under.transform, false);
    }

    static Text Tx(string name, GameObject parent, string content = null)
    {
        var t = Add<Text>(name, parent);
        // A null content leaves the Text's existing content unchanged.
        if (content != null) t.text = content;
        return t;
    }

    static Button Btn(string name, GameObject parent)
    {
        // The Image is added before the Button on the new object.
        var go = Make(name, parent);
        Add<Image>(go);
        return Add<Button>(go);
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip(name);
    }

    // For the game's internal classes (rating, Facebook example menus), which this assembly cannot name.
    static Component AddByName(GameObject go, string typeName)
    {
        // GetType with true throws when the name is not found, so a wrong name stops the build
        // instead of returning null.
        return go.AddComponent(typeof(Controller).Assembly.GetType(typeName, true));
    }
}
