/*
 * Fills the store dialog's labels with localized texts once at start. After that it keeps the
 * shown coin and gem balances current by polling the currency controller found on the object
 * tagged GameController.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopTextSetter : MonoBehaviour {

	public Text shopTitle;

	public Text pileOfGem;

	public Text bagOfGems;

	public Text bucketOfGems;

	public Text sackOfOfGems;

	public Text chestOfOfGems;

	public Text wagonOfOfGems;

	public Text pileOfCoins;

	public Text sackOfCoins;

	public Text chestOfCoins;

	public Text availableGems;

	public Text availableCoins;

	public Text storeTab1Text;
	public Text storeTab2Text;
	public Text boostsTab1Text;
	public Text boostsTab2Text;

	private float lastUpdateBefore;

	private CurrencyController cc; // Get player balance from this

	public void Start() {
		// The scene needs an object tagged GameController with a Controller component, or this
		// lookup fails.
		cc = GameObject.FindGameObjectWithTag ("GameController").
			GetComponent<Controller> ().GetCurrencyController();

		shopTitle.text = Texts.Store;
		pileOfGem.text = Texts.PileOfGems;
		bagOfGems.text = Texts.BagOfGems;
		bucketOfGems.text = Texts.BucketOfGems;
		sackOfOfGems.text = Texts.SackOfGems;
		chestOfOfGems.text = Texts.ChestOfGems;
		wagonOfOfGems.text = Texts.WagonOfGems;
		pileOfCoins.text = Texts.PileOfCoins;
		sackOfCoins.text = Texts.SackOfCoins;
		chestOfCoins.text = Texts.ChestOfCoins;
		storeTab1Text.text = Texts.StoreDialogStoreTabTitle;
		storeTab2Text.text = Texts.StoreDialogStoreTabTitle;
		boostsTab1Text.text = Texts.StoreDialogBoostsTabTitle;
		boostsTab2Text.text = Texts.StoreDialogBoostsTabTitle;

	}

	public void Update () {
		// With no coin label assigned, nothing is polled, and that includes the gem label.
		if (null != availableCoins) {
			lastUpdateBefore += Time.deltaTime;
			// Limits the balance refresh to about twice a second: deltaTime adds up until it
			// passes 0.5 s, then the counter resets to zero.
			if (lastUpdateBefore > 0.5f) {
				lastUpdateBefore = 0.0f;
				availableCoins.text = cc.Balance (DebitableItem.DebitalbeItemType.COINS).ToString ();
				availableGems.text = cc.Balance (DebitableItem.DebitalbeItemType.GEMS).ToString ();
			}	
		}
	}

}
