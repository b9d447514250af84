using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The player's gem and coin balances, read back from SecurePlayerPrefs when constructed. A
/// missing balance starts at 0; the first-game gems are credited by IAPController.
/// </summary>
public class CurrencyController {

	private const string BALANCE = "balance_";

	private Dictionary<DebitableItem.DebitalbeItemType, long> balances = new Dictionary<DebitableItem.DebitalbeItemType, long>();

	public CurrencyController() {
		foreach (DebitableItem.DebitalbeItemType type in Enum.GetValues(typeof(DebitableItem.DebitalbeItemType))) {
			long amount;
			// A missing, unreadable or tampered value reads as 0.
			if (!long.TryParse(SecurePlayerPrefs.GetString(GetKey(type), "0"), NumberStyles.Integer, CultureInfo.InvariantCulture, out amount)) {
				amount = 0;
			}
			balances[type] = amount;
		}
	}

	public long Balance(DebitableItem.DebitalbeItemType type) {
		return balances[type];
	}

	public void CreditAmmount(DebitableItem.DebitalbeItemType type, long ammount) {
		SetBalance(type, balances[type] + ammount);
	}

	/// <summary>
	/// Returns false and leaves the balance unchanged when it is smaller than the amount.
	/// </summary>
	public bool DebitAmmount(DebitableItem.DebitalbeItemType type, long ammount) {
		if (balances[type] < ammount) {
			return false;
		}
		SetBalance(type, balances[type] - ammount);
		return true;
	}

	/// <summary>
	/// Writes both balances and saves the prefs to storage.
	/// </summary>
	public void Save() {
		foreach (KeyValuePair<DebitableItem.DebitalbeItemType, long> b in balances) {
			Store(b.Key, b.Value);
		}
		SecurePlayerPrefs.Save();
	}

	/// <summary>
	/// Each change is put into the prefs at once, so any later prefs save keeps it; Save writes
	/// them to storage.
	/// </summary>
	private void SetBalance(DebitableItem.DebitalbeItemType type, long ammount) {
		balances[type] = ammount;
		Store(type, ammount);
	}

	private void Store(DebitableItem.DebitalbeItemType type, long ammount) {
		SecurePlayerPrefs.SetString(GetKey(type), ammount.ToString(CultureInfo.InvariantCulture));
	}

	private string GetKey(DebitableItem.DebitalbeItemType type) {
		return BALANCE + type.ToString().ToLower();
	}
}
