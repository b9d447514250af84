/*
 * Checks the currency controller's refused and accepted debits, its credits and the balances it
 * saves, and a power-up item that runs out over simulated engine time. The class belongs to the
 * "engine" collection, whose definition turns off parallel runs because the engine's statics are
 * shared. Each test instance sets EngineHost.DataPath from Started.NewDataFolder, so it reads and
 * writes its own playerprefs.json.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>In-process tests share the engine's statics, so they run one at a time.</summary>
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection {
}

[Collection("engine")]
public class CurrencyAndPowerUpTests {
	public CurrencyAndPowerUpTests() {
		EngineHost.DataPath = Started.NewDataFolder();
	}

	[Fact]
	public void DebitRefusedWhenShortAndBalancesKeptAcrossControllers() {
		CurrencyController currency = new CurrencyController();
		currency.CreditAmmount(DebitableItem.DebitalbeItemType.GEMS, 10);
		// Debiting 11 from a balance of 10 must fail and leave 10; the debit of 4 that follows
		// leaves 6.
		Assert.False(currency.DebitAmmount(DebitableItem.DebitalbeItemType.GEMS, 11));
		Assert.Equal(10, currency.Balance(DebitableItem.DebitalbeItemType.GEMS));
		Assert.True(currency.DebitAmmount(DebitableItem.DebitalbeItemType.GEMS, 4));
		currency.CreditAmmount(DebitableItem.DebitalbeItemType.COINS, 250);
		currency.Save();

		Assert.True(File.Exists(Path.Combine(EngineHost.DataPath, "playerprefs.json")));
		// A fresh controller must read the saved balances back: 10 − 4 = 6 gems and 250 coins.
		CurrencyController again = new CurrencyController();
		Assert.Equal(6, again.Balance(DebitableItem.DebitalbeItemType.GEMS));
		Assert.Equal(250, again.Balance(DebitableItem.DebitalbeItemType.COINS));
	}

	[Fact]
	public void PowerUpRunsOutAndHides() {
		GameObject icon = new GameObject("shield icon");
		CollectibleProgressController item = icon.AddComponent<CollectibleProgressController>();
		item.ActivateItem(0.5f, 2f);
		Assert.True(item.ItemActive());
		// After 0.4 s the item is still active and shown; after 0.6 s in all it has ended and its
		// object is deactivated.
		EngineHost.Run(0.4f);
		Assert.True(item.ItemActive());
		Assert.True(icon.activeSelf);
		EngineHost.Run(0.2f);
		Assert.False(item.ItemActive());
		Assert.False(icon.activeSelf);
		Object.Destroy(icon);
	}
}
