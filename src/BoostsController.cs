/*
 * Sells four boost upgrades for coins and keeps their store rows in step with the saved upgrade
 * levels. Awake gives each row its price table and localized texts. UpdateBoostsPanel copies the
 * levels from the upgrades manager into the rows, and each row redraws itself. Each Upgrade method
 * charges the price for the current level, raises the level, logs it, refreshes the rows and saves
 * through IAPController. If the coins can't be spent, it opens the store tab instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostsController : MonoBehaviour {

	public DravodexAnalytics analytics;

	// Upgrade buttons
	public UpgradeItemController shieldController;
	public UpgradeItemController wingsController;
	public UpgradeItemController hasteController;
	public UpgradeItemController scoreController;
		
	public StoreTabsController stc;
	public UpgradesManager um;

	public Color onColor;
	public Color offColor;

	// Each level from top array element shows the price for upgrade.
	private int[] shieldUpgradePrices = new int[] { 200, 700, 2500, 8500, 25000, 150000 };
	/// <summary>
	/// In each price table the index is the current level. Level 0 costs 200 to reach level 1, and
	/// level 5 costs 150000 to reach level 6, the last level. The array length is the cap that each
	/// Upgrade method checks.
	/// </summary>
	private int[] wingsUpgradePrices = new int[] { 200, 700, 2500, 8500, 25000, 150000 };
	private int[] hasteUpgradePrices = new int[] { 200, 700, 2500, 8500, 25000, 150000 };
	private int[] scoreUpgradePrices = new int[] { 200, 700, 2500, 8500, 25000, 150000 };

	public void Awake() {
		// This must run before UpdateBoostsPanel, because setting a row's Level reads its prices
		// to show the next cost.
		shieldController.prices = shieldUpgradePrices;
		shieldController.ItemNameText.text = Texts.BoostNameShield;
		shieldController.ItemDescText.text = Texts.BoostDescShield;

		wingsController.prices = wingsUpgradePrices;
		wingsController.ItemNameText.text = Texts.BoostNameWings;
		wingsController.ItemDescText.text = Texts.BoostDescWings;

		hasteController.prices = hasteUpgradePrices;
		hasteController.ItemNameText.text = Texts.BoostNameHaste;
		hasteController.ItemDescText.text = Texts.BoostDescHaste;

		scoreController.prices = scoreUpgradePrices;
		scoreController.ItemNameText.text = Texts.BoostNameScore;
		scoreController.ItemDescText.text = Texts.BoostDescScore;
	}

	/// <summary>
	/// Setting Level on a row makes the row redraw, so this call is all that is needed after a
	/// level changes.
	/// </summary>
	public void UpdateBoostsPanel() {
		// Update upgrade buttons
		shieldController.Level = um.ShieldLevel;
		wingsController.Level = um.WingsLevel;
		hasteController.Level = um.HasteLevel;
		scoreController.Level = um.ScoreLevel;
	}

	public void UpgradeShield() {
		// At level 6, the array length, the button does nothing, so prices is never indexed past
		// its end.
		if (um.ShieldLevel < shieldUpgradePrices.Length) {
			// SpendCoins decides the branch: the level rises only if the price was charged, and
			// otherwise the store tab opens.
			if (IAPController.iapc.SpendCoins (shieldUpgradePrices [um.ShieldLevel])) {
				// Enough coins, upgrade
				um.ShieldLevel++;
				analytics.LogEvent ("BOOSTS", "Upgrade Shield", "upgrade shield", um.ShieldLevel);
				UpdateBoostsPanel ();
				IAPController.iapc.Save ();
			} else {
				// Not enough coins, go to store
				stc.ShowStoreTab ();
			}
		}
	}

	public void UpgradeWings() {
		if (um.WingsLevel < wingsUpgradePrices.Length) {
			if (IAPController.iapc.SpendCoins (wingsUpgradePrices [um.WingsLevel])) {
				// Enough coins, upgrade
				um.WingsLevel++;
				analytics.LogEvent ("BOOSTS", "Upgrade Wings", "upgrade wings", um.WingsLevel);
				UpdateBoostsPanel ();
				IAPController.iapc.Save ();
			} else {
				// Not enough coins, go to store
				stc.ShowStoreTab ();
			}
		}
	}

	public void UpgradeHaste() {
		if (um.HasteLevel < hasteUpgradePrices.Length) {
			if (IAPController.iapc.SpendCoins (hasteUpgradePrices [um.HasteLevel])) {
				// Enough coins, upgrade
				um.HasteLevel++;
				analytics.LogEvent ("BOOSTS", "Upgrade Haste", "upgrade haste", um.HasteLevel);
				UpdateBoostsPanel ();
				IAPController.iapc.Save ();
			} else {
				// Not enough coins, go to store
				stc.ShowStoreTab ();
			}
		}
	}

	public void UpgradeScore() {
		if (um.ScoreLevel < scoreUpgradePrices.Length) {
			if (IAPController.iapc.SpendCoins (scoreUpgradePrices [um.ScoreLevel])) {
				// Enough coins, upgrade
				um.ScoreLevel++;
				analytics.LogEvent ("BOOSTS", "Upgrade Score", "upgrade score", um.ScoreLevel);
				UpdateBoostsPanel ();
				IAPController.iapc.Save ();
			} else {
				// Not enough coins, go to store
				stc.ShowStoreTab ();
			}
		}
	}
}
