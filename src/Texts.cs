using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static store of localized interface texts, the daily word list and tips, all loaded once by the
/// static constructor on first use of any member.
/// </summary>
public class Texts {
    public enum LANGS {
        EN,
        DE,
        IT
    }

    /// <summary>
    /// Set by the static constructor from the device language; only DE and EN are ever chosen
    /// there, IT is never selected.
    /// </summary>
    public static LANGS lang = LANGS.EN;
    /// <summary>
    /// Filled key by key from the English file first, then overwritten by the German file when the
    /// language is DE.
    /// </summary>
    private static Dictionary<string, string> texts = new Dictionary<string, string>();
    private static string[] words;
    private static string[] tips;

    /// <summary>
    /// English texts and words are always loaded first, so a key or word list missing from the
    /// German files keeps its English value.
    /// </summary>
    static Texts() {
        // Compared against the English enum name "German" because DetectLang asks Java for the
        // display language in the US locale, which gives English language names whatever the
        // device language.
        string deviceLanguage = DetectLang();
        if (SystemLanguage.German.ToString().Equals(deviceLanguage)) {
            lang = LANGS.DE;
        } else {
            lang = LANGS.EN;
        }
        ReadTexts("texts_en");
        LoadWords("words_en");
        // Tips are loaded once for the chosen language; LoadTips itself falls back to English when
        // that language has no tips.
        LoadTips(lang);
        switch (lang) {
            case LANGS.EN:
                break;
            case LANGS.DE:
                ReadTexts("texts_de");
                LoadWords("words_de");
                break;
        }
    }

    /// <summary>
    /// Calls java.util.Locale through the Android JNI bridge on an Android device; elsewhere, and
    /// in the editor, the system language names the language.
    /// </summary>
    private static string DetectLang() {
#if UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass cls_Locale = new AndroidJavaClass("java/util/Locale");
        AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault");
        AndroidJavaObject obj_Locale_US = cls_Locale.GetStatic<AndroidJavaObject>("US");
        // getDisplayLanguage(Locale.US) names the default locale's language in English, for
        // example "German" rather than "Deutsch".
        string displayName = obj_Locale.Call<string>("getDisplayLanguage", obj_Locale_US);
        return displayName;
#else
        return Application.systemLanguage.ToString();
#endif
    }

    /// <summary>
    /// Throws if the resource is missing, because textAsset is used without a null check.
    /// </summary>
    private static void ReadTexts(string filename) {
        TextAsset textAsset = (TextAsset)Resources.Load(filename, typeof(TextAsset));

        var json = SimpleJSON.JSON.Parse(textAsset.text);

        // Only the keys listed here are copied into the table; a key in the JSON file that is not
        // read here is ignored, and a getter for a key that is not read throws
        // KeyNotFoundException.
        ReadTextForKey("play_with_friends", json);
        ReadTextForKey("play_with_friends_desc", json);
        ReadTextForKey("random_multiplayer", json);
        ReadTextForKey("random_multiplayer_desc", json);
        ReadTextForKey("training_singleplayer", json);
        ReadTextForKey("training_singleplayer_desc", json);
        ReadTextForKey("invite_fb_friends", json);
        ReadTextForKey("invite_fb_friends_desc", json);
        ReadTextForKey("login_to_fb", json);
        ReadTextForKey("login_to_fb_desc", json);
        ReadTextForKey("info_title", json);
        ReadTextForKey("close", json);
        ReadTextForKey("settings", json);
        ReadTextForKey("music", json);
        ReadTextForKey("sound", json);
        ReadTextForKey("cookie_consent_title", json);
        ReadTextForKey("cookie_consent_text", json);
        ReadTextForKey("cookie_consent_accept_and_close", json);
        ReadTextForKey("cookie_consent_more_info", json);
        ReadTextForKey("speedometer", json);
        ReadTextForKey("invitation_title", json);
        ReadTextForKey("new_game_invite", json);
        ReadTextForKey("play_again_invite", json);
        ReadTextForKey("accept", json);
        ReadTextForKey("decline", json);
        ReadTextForKey("connecting", json);
        ReadTextForKey("rate_our_app", json);
        ReadTextForKey("rate_text", json);
        ReadTextForKey("rate_yes", json);
        ReadTextForKey("rate_later", json);
        ReadTextForKey("rate_no", json);

        ReadTextForKey("hold_the_line", json);
        ReadTextForKey("touch_to_move", json);
        ReadTextForKey("touch_me", json);
        ReadTextForKey("to_play", json);
        ReadTextForKey("aware_of_moving_tiles", json);
        ReadTextForKey("skip_tutorial", json);
        ReadTextForKey("store", json);
        ReadTextForKey("open_store", json);
        ReadTextForKey("pile_of_gems", json);
        ReadTextForKey("bag_of_gems", json);
        ReadTextForKey("bucket_of_gems", json);
        ReadTextForKey("sack_of_gems", json);
        ReadTextForKey("chest_of_gems", json);
        ReadTextForKey("wagon_of_gems", json);
        ReadTextForKey("pile_of_coins", json);
        ReadTextForKey("sack_of_coins", json);
        ReadTextForKey("chest_of_coins", json);
        ReadTextForKey("store_dialog_store_tab_title", json);
        ReadTextForKey("store_dialog_boosts_tab_title", json);
        ReadTextForKey("not_enough_gems_title", json);
        ReadTextForKey("not_enough_gems_text", json);
        ReadTextForKey("shield_boost_name", json);
        ReadTextForKey("shield_boost_desc", json);
        ReadTextForKey("wings_boost_name", json);
        ReadTextForKey("wings_boost_desc", json);
        ReadTextForKey("haste_boost_name", json);
        ReadTextForKey("haste_boost_desc", json);
        ReadTextForKey("score_boost_name", json);
        ReadTextForKey("score_boost_desc", json);
        ReadTextForKey("boost_buy_max_text", json);

        ReadTextForKey("level", json);
        ReadTextForKey("playerLevel", json);
        ReadTextForKey("gameLevel", json);
        ReadTextForKey("nicknamePlaceholder", json);
        ReadTextForKey("nickname", json);
        ReadTextForKey("add_friends_title", json);
        ReadTextForKey("invite_fb_friends_button_top", json);
        ReadTextForKey("invite_fb_friends_button_bottom", json);
        ReadTextForKey("next_level", json);
        ReadTextForKey("unlock_level", json);
        ReadTextForKey("level_unlocked", json);
        ReadTextForKey("coming_soon", json);
        ReadTextForKey("new_version_title", json);
        ReadTextForKey("new_version_text", json);
        ReadTextForKey("download_new_version", json);
        ReadTextForKey("connection_lost_title", json);
        ReadTextForKey("connection_lost_desc", json);
        ReadTextForKey("try_to_reconnect", json);
        ReadTextForKey("waiting_for_players", json);
        ReadTextForKey("tips_title", json);
        ReadTextForKey("score", json);
        ReadTextForKey("highscore", json);
        ReadTextForKey("exit_game", json);
        ReadTextForKey("exit", json);
        ReadTextForKey("check_exit", json);
        ReadTextForKey("fb_feed_no_score", json);
        ReadTextForKey("fb_feed_score_pre", json);
        ReadTextForKey("fb_feed_score_post", json);
        ReadTextForKey("fb_feed_link_name", json);
        ReadTextForKey("fb_feed_link_cap", json);
        ReadTextForKey("you_crashed", json);
        ReadTextForKey("continue_free", json);
        ReadTextForKey("continue_spend", json);
        ReadTextForKey("store", json);

        ReadTextForKey("some_gems", json);
        ReadTextForKey("some_more_gems", json);
        ReadTextForKey("much_more_gems", json);
        ReadTextForKey("lots_of_gems", json);
        ReadTextForKey("some_coins", json);
        ReadTextForKey("some_more_coins", json);
        ReadTextForKey("much_more_coins", json);
        ReadTextForKey("lots_of_coins", json);
        ReadTextForKey("remove_ads", json);
        ReadTextForKey("ads_removed", json);
        ReadTextForKey("restore_purchases", json);
        ReadTextForKey("day", json);
        ReadTextForKey("today", json);
        ReadTextForKey("dc_complete", json);
        ReadTextForKey("daily_challenge", json);
        ReadTextForKey("collect_letters", json);
        ReadTextForKey("time_left", json);
        ReadTextForKey("next_challenge_in", json);

        ReadTextForKey("come_back_and_win", json);
        ReadTextForKey("download_game_button", json);
        ReadTextForKey("house_ads_dialog_title", json);
    }

    /// <summary>
    /// Keeps the value already stored when the key is absent from this file, which is what makes
    /// the English fallback work.
    /// </summary>
    private static void ReadTextForKey(string key, SimpleJSON.JSONNode n)
    {
        string t = n[key];
        if (t != null)
        {
            texts[key] = t;
        }
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so any index from 0 to Length - 1
    /// can be returned; an empty tips array would throw.
    /// </summary>
    public static string GetARandomTip() {
        return tips[Random.Range(0, tips.Length)];
    }

    /// <summary>
    /// The modulo wraps the day into the list, for example day 200 with 7 words gives index 200 % 7
    /// = 4. A negative dayOfYear would give a negative index.
    /// </summary>
    public static string GetWordForDayOfYear(int dayOfYear) {
        return words[dayOfYear % words.Length];
    }

    private static void LoadWords(string filename) {
        // Trim drops a trailing newline so it does not become an empty last word; a file with
        // "\r\n" line endings leaves "\r" on each word.
        string[] ws = ((TextAsset)Resources.Load(filename, typeof(TextAsset))).text.Trim().Split('\n');
        // A file with zero or one line keeps the word list already loaded, so the German list only
        // replaces the English one when it has at least two entries.
        if (1 < ws.Length) {
            words = ws;
        }
    }

    private static void LoadTips(LANGS lang) {
        var json = SimpleJSON.JSON.Parse(((TextAsset)Resources.Load("tips", typeof(TextAsset))).text);
        // The tips file is keyed by the enum name, for example "DE".
        var tipsArr = json[lang.ToString()].AsArray;
        // A missing or empty language entry falls back to the English tips.
        if (tipsArr.Count == 0) {
            tipsArr = json[LANGS.EN.ToString()].AsArray;
        }
        LoadTips(tipsArr);
    }

    private static void LoadTips(SimpleJSON.JSONArray arr) {
        tips = new string[arr.Count];
        for (int i = 0; i < tips.Length; i++) {
            tips[i] = arr[i].Value;
            // Each tip is logged between > and < so that leading or trailing whitespace can be
            // seen.
            Debug.Log(">" + tips[i] + "<");
        }
    }

    public static string PlayWithFriends {
        get { return texts["play_with_friends"]; }
    }

    public static string PlayWithFriendsDesc {
        get { return texts["play_with_friends_desc"]; }
    }

    public static string RandomMultiplayer {
        get { return texts["random_multiplayer"]; }
    }

    public static string RandomMultiplayerDesc {
        get { return texts["random_multiplayer_desc"]; }
    }

    public static string SingleplayerTraining {
        get { return texts["training_singleplayer"]; }
    }

    public static string SingleplayerTrainingDesc {
        get { return texts["training_singleplayer_desc"]; }
    }

    public static string InviteFBFriends {
        get { return texts["invite_fb_friends"]; }
    }

    public static string InviteFBFriendsDesc {
        get { return texts["invite_fb_friends_desc"]; }
    }

    public static string LoginToFB {
        get { return texts["login_to_fb"]; }
    }

    public static string LoginToFBDesc {
        get { return texts["login_to_fb_desc"]; }
    }

    public static string InfoDialogTitle {
        get { return texts["info_title"]; }
    }

    public static string Close {
        get { return texts["close"]; }
    }

    public static string Settings {
        get { return texts["settings"]; }
    }

    public static string Music {
        get { return texts["music"]; }
    }

    public static string Sound {
        get { return texts["sound"]; }
    }

    public static string ExitGame {
        get { return texts["exit_game"]; }
    }

    public static string Exit {
        get { return texts["exit"]; }
    }

    public static string ExitWindowText {
        get { return texts["check_exit"]; }
    }

    public static string CookieConsentTitle {
        get { return texts["cookie_consent_title"]; }
    }

    public static string CookieConsentText {
        get { return texts["cookie_consent_text"]; }
    }

    public static string CookieConsentAccept {
        get { return texts["cookie_consent_accept_and_close"]; }
    }

    public static string CookieConsentInfo {
        get { return texts["cookie_consent_more_info"]; }
    }

    public static string Speedometer {
        get { return texts["speedometer"]; }
    }

    public static string InvitationTitle {
        get { return texts["invitation_title"]; }
    }

    public static string NewGameInvite {
        get { return texts["new_game_invite"]; }
    }

    public static string PlayAgainInvite {
        get { return texts["play_again_invite"]; }
    }

    public static string Accept {
        get { return texts["accept"]; }
    }

    public static string Decline {
        get { return texts["decline"]; }
    }

    public static string Connecting {
        get { return texts["connecting"]; }
    }

    public static string RateOurApp {
        get { return texts["rate_our_app"]; }
    }

    public static string RateText {
        get { return texts["rate_text"]; }
    }

    public static string RateYes {
        get { return texts["rate_yes"]; }
    }

    public static string RateLater {
        get { return texts["rate_later"]; }
    }

    public static string RateNo {
        get { return texts["rate_no"]; }
    }

    public static string StayOnTheLine {
        get { return texts["hold_the_line"]; }
    }

    public static string KeepTouching {
        get { return texts["touch_to_move"]; }
    }

    public static string TouchMe {
        get { return texts["touch_me"]; }
    }

    public static string ToPlay {
        get { return texts["to_play"]; }
    }

    public static string AwareMovingTiles {
        get { return texts["aware_of_moving_tiles"]; }
    }

    public static string SkipTutorial {
        get { return texts["skip_tutorial"]; }
    }

    public static string Store {
        get { return texts["store"]; }
    }

    public static string OpenStore {
        get { return texts["open_store"]; }
    }

    public static string PileOfGems {
        get { return texts["pile_of_gems"]; }
    }

    public static string BagOfGems {
        get { return texts["bag_of_gems"]; }
    }

    public static string BucketOfGems {
        get { return texts["bucket_of_gems"]; }
    }

    public static string SackOfGems {
        get { return texts["sack_of_gems"]; }
    }

    public static string ChestOfGems {
        get { return texts["chest_of_gems"]; }
    }

    public static string WagonOfGems {
        get { return texts["wagon_of_gems"]; }
    }

    public static string PileOfCoins {
        get { return texts["pile_of_coins"]; }
    }

    public static string SackOfCoins {
        get { return texts["sack_of_coins"]; }
    }

    public static string ChestOfCoins {
        get { return texts["chest_of_coins"]; }
    }

    public static string StoreDialogStoreTabTitle {
        get { return texts["store_dialog_store_tab_title"]; }
    }

    public static string StoreDialogBoostsTabTitle {
        get { return texts["store_dialog_boosts_tab_title"]; }
    }

    public static string NotEnoughGemsTitle {
        get { return texts["not_enough_gems_title"]; }
    }

    public static string NotEnoughGemsText {
        get { return texts["not_enough_gems_text"]; }
    }

    public static string BoostNameShield {
        get { return texts["shield_boost_name"]; }
    }

    public static string BoostDescShield {
        get { return texts["shield_boost_desc"]; }
    }

    public static string BoostNameWings {
        get { return texts["wings_boost_name"]; }
    }

    public static string BoostDescWings {
        get { return texts["wings_boost_desc"]; }
    }

    public static string BoostNameHaste {
        get { return texts["haste_boost_name"]; }
    }

    public static string BoostDescHaste {
        get { return texts["haste_boost_desc"]; }
    }

    public static string BoostNameScore {
        get { return texts["score_boost_name"]; }
    }

    public static string BoostDescScore {
        get { return texts["score_boost_desc"]; }
    }

    public static string BoostBuyMax {
        get { return texts["boost_buy_max_text"]; }
    }

    public static string Level {
        get { return texts["level"]; }
    }

    public static string PlayerLevel {
        get { return texts["playerLevel"]; }
    }

    public static string GameLevel {
        get { return texts["gameLevel"]; }
    }

    public static string NicknamePlaceholder {
        get { return texts["nicknamePlaceholder"]; }
    }

    public static string Nickname {
        get { return texts["nickname"]; }
    }

    public static string AddFriendsTitle {
        get { return texts["add_friends_title"]; }
    }

    public static string InviteFBFriendsTop {
        get { return texts["invite_fb_friends_button_top"]; }
    }

    public static string InviteFBFriendsBottom {
        get { return texts["invite_fb_friends_button_bottom"]; }
    }

    public static string NextLevel {
        get { return texts["next_level"]; }
    }

    public static string UnlockLevel {
        get { return texts["unlock_level"]; }
    }

    public static string LevelUnlocked {
        get { return texts["level_unlocked"]; }
    }

    public static string ComingSoon {
        get { return texts["coming_soon"]; }
    }

    public static string NewVersionTitle {
        get { return texts["new_version_title"]; }
    }

    public static string NewVersionText {
        get { return texts["new_version_text"]; }
    }

    public static string DownloadNewVersion {
        get { return texts["download_new_version"]; }
    }

    public static string ConnectionLostTitle {
        get { return texts["connection_lost_title"]; }
    }

    public static string ConnectionLostDesc {
        get { return texts["connection_lost_desc"]; }
    }

    public static string TryToReconnect {
        get { return texts["try_to_reconnect"]; }
    }

    public static string WaitingForPlayers {
        get { return texts["waiting_for_players"]; }
    }

    public static string TipsTitle {
        get { return texts["tips_title"]; }
    }

    public static string Score {
        get { return texts["score"]; }
    }

    public static string Highscore {
        get { return texts["highscore"]; }
    }

    public static string FBFeedNoScore {
        get { return texts["fb_feed_no_score"]; }
    }

    public static string FBFeedScorePre {
        get { return texts["fb_feed_score_pre"]; }
    }

    public static string FBFeedScorePost {
        get { return texts["fb_feed_score_post"]; }
    }

    public static string FBFeedLinkName {
        get { return texts["fb_feed_link_name"]; }
    }

    public static string FBFeedLinkCap {
        get { return texts["fb_feed_link_cap"]; }
    }

    public static string YouCrashed {
        get { return texts["you_crashed"]; }
    }

    public static string ContinueForFree {
        get { return texts["continue_free"]; }
    }

    public static string SpendGems {
        get { return texts["continue_spend"]; }
    }

    public static string Day {
        get { return texts["day"]; }
    }

    public static string Today {
        get { return texts["today"]; }
    }

    public static string DCComplete {
        get { return texts["dc_complete"]; }
    }

    public static string DailyChallenge {
        get { return texts["daily_challenge"]; }
    }

    public static string CollectLetters {
        get { return texts["collect_letters"]; }
    }

    public static string TimeLeft {
        get { return texts["time_left"]; }
    }

    public static string NextChallengeIn {
        get { return texts["next_challenge_in"]; }
    }

    public static string ComeBackAndWin {
        get { return texts["come_back_and_win"]; }
    }

    public static string DownloadAGameButton {
        get { return texts["download_game_button"]; }
    }

    public static string HouseAdsDialogTitle {
        get { return texts["house_ads_dialog_title"]; }
    }
}
