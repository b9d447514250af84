/*
 * Runs the gem store: it registers six consumable gem products with Unity IAP and credits gems
 * when a purchase completes. It also sells coins in exchange for gems without going through the
 * store. Awake needs Controller.c and the analytics field to be ready. Awake grants starting gems
 * on the first run and starts store initialization. Initialization is asynchronous, and the
 * product fields and localized price labels are filled only when OnInitialized runs. Balances live
 * in the CurrencyController, and this class forwards credits, debits and saves to it.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPController : MonoBehaviour, IStoreListener {

	public static IAPController iapc;
    CurrencyController currencyController;
    public DravodexAnalytics analytics;

	public void Awake()
	{
		iapc = this;
        currencyController = Controller.c.GetCurrencyController();
        InitStaticTexts();
        // The static texts are set before the store starts, while the price labels wait for
        // OnInitialized.
        InitIAP();
	}

    private void InitIAP() {
        analytics.LogScreen("Init IAP");
        InitCurrency();
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(SOME_GEMS_ID, ProductType.Consumable);
        builder.AddProduct(SOME_MORE_GEMS_ID, ProductType.Consumable);
        builder.AddProduct(BUCKET_OF_GEMS_ID, ProductType.Consumable);
        builder.AddProduct(SACK_OF_GEMS_ID, ProductType.Consumable);
        builder.AddProduct(CHEST_OF_GEMS_ID, ProductType.Consumable);
        builder.AddProduct(WAGON_OF_GEMS_ID, ProductType.Consumable);
        // IsInitialized stays false until OnInitialized. A failed initialization never sets it, so
        // RestoreTransactions stays a no-op.
        IsInitialized = false;
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized { get; 
        private set; }
	const int INITIAL_GEMS_COUNT = 5; 

    public const string SOME_GEMS_ID = "com.dravodex.somegems";
    public const string SOME_MORE_GEMS_ID = "com.dravodex.somemoregems";
    public const string BUCKET_OF_GEMS_ID = "com.dravodex.bucketofgems";
    public const string SACK_OF_GEMS_ID = "com.dravodex.sackofgems";
    public const string CHEST_OF_GEMS_ID = "chestofgems";
    public const string WAGON_OF_GEMS_ID = "com.dravodex.wagonofgems";

    public const int SOME_GEMS_AMMOUNT = 20;
    public const int SOME_MORE_GEMS_AMMOUNT = 120;
    public const int BUCKET_OF_GEMS_AMMOUNT = 260;
    public const int SACK_OF_GEMS_AMMOUNT = 550;
    public const int CHEST_OF_GEMS_AMMOUNT = 1600;
    public const int WAGON_OF_GEMS_AMMOUNT = 4500;

    public const int SOME_COINS_AMMOUNT = 2000;
    public const int SOME_COINS_PRICE = 18;
    public const int SOME_MORE_COINS_AMMOUNT = 20000;
    public const int SOME_MORE_COINS_PRICE = 160;
    public const int MUCH_MORE_COINS_AMMOUNT = 200000;
    public const int MUCH_MORE_COINS_PRICE = 1200;

    const string IS_NOT_FIRST_GAME = "not_first_game";

    private void InitStaticTexts() {
        someGemsCountText.text = SOME_GEMS_AMMOUNT.ToString();
        someMoreGemsCountText.text = SOME_MORE_GEMS_AMMOUNT.ToString();
        bucketOfGemsCountText.text = BUCKET_OF_GEMS_AMMOUNT.ToString();
        sackOfGemsCountText.text = SACK_OF_GEMS_AMMOUNT.ToString();
        chestOfGemsCountText.text = CHEST_OF_GEMS_AMMOUNT.ToString();
        wagonOfGemsCountText.text = WAGON_OF_GEMS_AMMOUNT.ToString();

        someCoinsCountText.text = SOME_COINS_AMMOUNT.ToString();
        someCoinsPriceText.text = SOME_COINS_PRICE.ToString();
        someMoreCoinsCountText.text = SOME_MORE_COINS_AMMOUNT.ToString();
        someMoreCoinsPriceText.text = SOME_MORE_COINS_PRICE.ToString();
        muchMoreCoinsCountText.text = MUCH_MORE_COINS_AMMOUNT.ToString();
        muchMoreCoinsPriceText.text = MUCH_MORE_COINS_PRICE.ToString();
    }

    private void InitCurrency() {
        // The flag is kept in SecurePlayerPrefs, so the starting gems are granted only once per
        // install. Both stores are saved whether or not gems were added.
        if (!SecurePlayerPrefs.GetBool(IS_NOT_FIRST_GAME, false))
        {
            SecurePlayerPrefs.SetBool(IS_NOT_FIRST_GAME, true);
            AddGems(INITIAL_GEMS_COUNT);
        }
        print("currency controller: " + currencyController);
        currencyController.Save();
        SecurePlayerPrefs.Save();
    }

    public int GetGems() {
        return (int)currencyController.Balance(DebitableItem.DebitalbeItemType.GEMS);
    }

    public void AddGems(int count) {
        currencyController.CreditAmmount(DebitableItem.DebitalbeItemType.GEMS, count);
    }

    /// <summary>
    /// The debit is logged before the balance check, so declined debits are logged too. The return
    /// value is the CurrencyController's verdict.
    /// </summary>
    public bool SpendGems(int count) {
        analytics.LogEvent("IAP", "Debit Gems", "DEBIT", count);
        if (currencyController.DebitAmmount(DebitableItem.DebitalbeItemType.GEMS, count)) {
            return true;
        }
        return false;
    }

    public int GetCoins() {
        return (int)currencyController.Balance(DebitableItem.DebitalbeItemType.COINS);
    }

    public void AddCoins(int ammount) {
        currencyController.CreditAmmount(DebitableItem.DebitalbeItemType.COINS, ammount);
    }

    public bool SpendCoins(int ammount) {
        analytics.LogEvent("IAP", "Debit Coins", "DEBIT", ammount);
        if (currencyController.DebitAmmount(DebitableItem.DebitalbeItemType.COINS, ammount)) {
            return true;
        }
        return false;
    }

    public void Save() {
        currencyController.Save();
    }

    public void PurchaseSomeGems()
    {
        PurchaseItem(someGemsProduct);
    }

    public void PurchaseSomeMoreGems()
    {
        PurchaseItem(someMoreGemsProduct);
    }

    public void PurchaseBucketOfGems()
    {
        PurchaseItem(bucketOfGemsProduct);
    }

    public void PurchaseSackOfGems()
    {
        PurchaseItem(sackOfGemsProduct);
    }

    public void PurchaseChestOfGems()
    {
        PurchaseItem(chestOfGemsProduct);
    }

    public void PurchaseWagonOfGems()
    {
        PurchaseItem(wagonOfGemsProduct);
    }

    /// <summary>
    /// The product fields are assigned only in OnInitialized. If availableToPurchase is false, only
    /// an analytics event is recorded.
    /// </summary>
    void PurchaseItem(Product p) {
        if (p.availableToPurchase)
        {
            controller.InitiatePurchase(p);
        }
		else
		{
            DravodexAnalytics.analytics.LogEvent("IAP", "ProductNotAvailable", p.ToString(), 0);
		}
    }

    public Text someGemsPriceText;
    public Text someMoreGemsPriceText;
    public Text bucketOfGemsPriceText;
    public Text sackOfGemsPriceText;
    public Text chestOfGemsPriceText;
    public Text wagonOfGemsPriceText;
    public Text someCoinsPriceText;
    public Text someMoreCoinsPriceText;
    public Text muchMoreCoinsPriceText;

    public Text someGemsCountText;
    public Text someMoreGemsCountText;
    public Text bucketOfGemsCountText;
    public Text sackOfGemsCountText;
    public Text chestOfGemsCountText;
    public Text wagonOfGemsCountText;
    public Text someCoinsCountText;
    public Text someMoreCoinsCountText;
    public Text muchMoreCoinsCountText;

    private Product someGemsProduct;
    private Product someMoreGemsProduct;
    private Product bucketOfGemsProduct;
    private Product sackOfGemsProduct;
    private Product chestOfGemsProduct;
    private Product wagonOfGemsProduct;

    public void PurchaseSomeCoins()
    {
        PurchaseCoins(SOME_COINS_AMMOUNT, SOME_COINS_PRICE);
    }

    public void PurchaseSomeMoreCoins()
    {
        PurchaseCoins(SOME_MORE_COINS_AMMOUNT, SOME_MORE_COINS_PRICE);
    }

    public void PurchaseMuchCoins()
    {
        PurchaseCoins(MUCH_MORE_COINS_AMMOUNT, MUCH_MORE_COINS_PRICE);
    }

    /// <summary>
    /// Coins are bought with gems inside the game. For example, PurchaseSomeCoins spends 18 gems
    /// for 2000 coins. If the debit is refused, no coins are added and the not-enough-gems dialog
    /// is shown.
    /// </summary>
    private void PurchaseCoins(int coins, int forGems)
    {
        if(SpendGems(forGems))
        {
            AddCoins(coins);
            Controller.c.PlayGemCollected();
        }
        else
        {
            UIController.uic.ShowNotEnoughGemsInfoDialog();
        }
    }





    #region Unity IAPs

    private IStoreController controller; // The Unity Purchasing system.
    private IExtensionProvider extensions; // The store-specific Purchasing subsystems.

    public void OnInitializeFailed(InitializationFailureReason error) {
        print("IAP initialization failed!");
    }

    /// <summary>
    /// Gems are credited by matching the product id against the registered ids. An unknown id
    /// credits nothing, but the sound still plays and the purchase is still logged. Returning
    /// Complete tells Unity IAP the consumable has been delivered, so it is not offered for
    /// processing again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        string purchasedItem = e.purchasedProduct.definition.id;

        print ("processing purchase: " + e.purchasedProduct);

        Controller.c.PlayGemCollected();

        switch (purchasedItem) {
            case SOME_GEMS_ID:
                AddGems(SOME_GEMS_AMMOUNT);
                break;
            case SOME_MORE_GEMS_ID:
                AddGems(SOME_MORE_GEMS_AMMOUNT);
                break;
            case BUCKET_OF_GEMS_ID:
                AddGems(BUCKET_OF_GEMS_AMMOUNT);
                break;
            case SACK_OF_GEMS_ID:
                AddGems(SACK_OF_GEMS_AMMOUNT);
                break;
            case CHEST_OF_GEMS_ID:
                AddGems(CHEST_OF_GEMS_AMMOUNT);
                break;
            case WAGON_OF_GEMS_ID:
                AddGems(WAGON_OF_GEMS_AMMOUNT);
                break;

            default:
                print("Unknown thing purchased: " + purchasedItem);
                break;
        }
        analytics.LogEvent("IAP", "Purchased", e.purchasedProduct.ToString(), 1);
            

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
        var name = i.definition.id;
        print("Purchase "+name+" failed: " + p.ToString());
        analytics.LogEvent("IAP", "PurchaseFailed", name, 1);
    }

    /// <summary>
    /// Keeps the store controller and extensions for later purchases and restores. Each registered
    /// product is bound to its field, and its price label is set from the store's localized price
    /// string. Ids not matched here are only printed.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        IsInitialized = true;
        this.controller = controller;
        this.extensions = extensions;

        Product[] products = this.controller.products.all;
        print("IAP PRODUCTS: " + products.Length);
        for (int i = 0; i < products.Length; ++i) {
            switch (products[i].definition.id)
            {
                case SOME_GEMS_ID:
                    someGemsProduct = products[i];
                    someGemsPriceText.text = someGemsProduct.metadata.localizedPriceString;
                    break;
                case SOME_MORE_GEMS_ID:
                    someMoreGemsProduct = products[i];
                    someMoreGemsPriceText.text = someMoreGemsProduct.metadata.localizedPriceString;
                    break;
                case BUCKET_OF_GEMS_ID:
                    bucketOfGemsProduct = products[i];
                    bucketOfGemsPriceText.text = bucketOfGemsProduct.metadata.localizedPriceString;
                    break;
                case SACK_OF_GEMS_ID:
                    sackOfGemsProduct = products[i];
                    sackOfGemsPriceText.text = sackOfGemsProduct.metadata.localizedPriceString;
                    break;
                case CHEST_OF_GEMS_ID:
                    chestOfGemsProduct = products[i];
                    chestOfGemsPriceText.text = chestOfGemsProduct.metadata.localizedPriceString;
                    break;
                case WAGON_OF_GEMS_ID:
                    wagonOfGemsProduct = products[i];
                    wagonOfGemsPriceText.text = wagonOfGemsProduct.metadata.localizedPriceString;
                    break;

                default:
                    print("unkkonw product: " + products[i].definition.id);
                    break;
            }
        }
    }

    public void RestoreTransactions() {
        if (IsInitialized) {
            
            // The Apple extension is requested, and the callback ignores the result.
            extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
            });
        }
    }
    #endregion
}
