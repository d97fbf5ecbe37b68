/*
 * Connects the game to an Android billing plugin and applies purchases to game state. init
 * subscribes to the plugin's purchase, consume and setup events, then loads the store. A
 * successful setup requests product details. A successful retrieval marks the manager ready,
 * reapplies every owned item through UpdateStoreData and lets InAppWindow fill in prices. A failed
 * retrieval shows an error and calls deInit, so the next init subscribes and loads again. Purchase
 * requests are throttled to one per second, and each bus item maps to VehicleSelectManager index
 * bus number minus one.
 */
using UnityEngine;
using UnityEngine.UI;

public class InAppManager : MonoBehaviour {

	// These codes must match with Android Native Settings
	public const string ITEM_REMOVE_ADS = "com.lorravel.citybusdriver.removeads";
	/// <summary>
	/// Each bus SKU is a shared prefix followed by the bus number. purchaseItem_UnlockBus rebuilds
	/// the SKU by appending the id, so new entries must keep that form.
	/// </summary>
	public const string ITEM_UNLOCK_BUS_2 = "com.lorravel.citybusdriver.unlockbus2";
	public const string ITEM_UNLOCK_BUS_3 = "com.lorravel.citybusdriver.unlockbus3";
	public const string ITEM_UNLOCK_BUS_4 = "com.lorravel.citybusdriver.unlockbus4";
	public const string ITEM_UNLOCK_BUS_5 = "com.lorravel.citybusdriver.unlockbus5";
	public const string ITEM_UNLOCK_BUS_6 = "com.lorravel.citybusdriver.unlockbus6";
	public const string ITEM_UNLOCK_BUS_7 = "com.lorravel.citybusdriver.unlockbus7";
	public const string ITEM_UNLOCK_BUS_8 = "com.lorravel.citybusdriver.unlockbus8";

	/// <summary>
	/// Google Play's reserved test SKUs, which return fixed billing outcomes instead of real
	/// products.
	/// </summary>
	public const string ANDROID_TEST_PURCHASED  = "android.test.purchased";
	public const string ANDROID_TEST_CANCELED = "android.test.canceled";
	public const string ANDROID_TEST_REFUNDED = "android.test.refunded";
	public const string ANDROID_TEST_ITEM_UNAVAILABLE = "android.test.item_unavailable";

	/// <summary>
	/// Target for listInAppProducts, which only appends to it.
	/// </summary>
	public Text productsText;

	/// <summary>
	/// Becomes true only after product details load successfully; read through isInited.
	/// </summary>
	private bool _isInited = false;
	/// <summary>
	/// Guards init so the static plugin events are not subscribed twice, which would run each
	/// handler twice per event.
	/// </summary>
	private bool listenersAdded = false;
	/// <summary>
	/// Time.time of the last accepted purchase request, used by purchase for its one-second
	/// throttle.
	/// </summary>
	private float lastPurchaseTime = 0;

	public static InAppManager ins;

	// Awake function from Unity's MonoBehavior
	void Awake ()
	{
		// Static reference that InAppWindow uses to call init; the most recently awakened instance
		// replaces any earlier one.
		ins = this;
	}
	// Use this for initialization
	void Start () {
		
		// Starts 1000 seconds in the past so the first purchase request is never rejected by the
		// throttle.
		lastPurchaseTime = Time.time - 1000;
		listenersAdded = false;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnDestroy() {
		
		// The plugin events are static, so handlers must be removed or they would keep pointing at
		// this destroyed component.
		removeListeners();
	}

	void removeListeners() {
		
		AndroidInAppPurchaseManager.ActionProductPurchased -= OnProductPurchased;
		AndroidInAppPurchaseManager.ActionProductConsumed -= OnProductConsumed;
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
	}

	void deInit() {
		
		// Dropping the handlers and clearing the flag lets a later init subscribe and call
		// LoadStore again.
		removeListeners();
		listenersAdded = false;
	}

	public void init() {
		
		// Repeat calls, such as reopening the shop window, do nothing once listeners are in place.
		if (listenersAdded) {
			return;
		}

		//listening for purchase and consume events
		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
		
		//listening for store connection setup events
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;  

		//Initializing store
		AndroidInAppPurchaseManager.instance.LoadStore();

		// Set after LoadStore is requested and stays true until deInit clears it.
		listenersAdded = true;
	}

	public void purchase(string SKU) {
		
		// Rejects requests less than one second apart without updating lastPurchaseTime. Example:
		// a purchase accepted at 10.0 followed by a tap at 10.6 gives 0.6 < 1 and shows a warning.
		// A tap at 11.0 gives 1.0 and goes through.
		if (Time.time - lastPurchaseTime < 1) {
			AndroidMessage.Create("Warning", "You can't purchase items so fast!");
			return;
		}

		lastPurchaseTime = Time.time;
		AndroidInAppPurchaseManager.instance.Purchase (SKU);
	}

	public void consume(string SKU) {
		
		AndroidInAppPurchaseManager.instance.Consume (SKU);
	}

	public bool isInited {
		
		get {
			return _isInited;
		}
	}

	/// <summary>
	/// Applies a freshly bought item. Bus n unlocks vehicle index n minus one, so Bus #2 is index
	/// 1. SKUs with no case, including the test ones, change nothing.
	/// </summary>
	private void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) { 
		
		switch (purchase.SKU) {
			case ITEM_REMOVE_ADS:
				// You can compare SKU with constants ANDROID_TEST_PURCHASED or ANDROID_TEST_CANCELED
				GameManager.ins.removeAds();
				AndroidMessage.Create("Remove Ads", "Ads have been removed successfully.");
			break;

			case ITEM_UNLOCK_BUS_2:
			VehicleSelectManager.ins.unLockVehicle(1);
			AndroidMessage.Create("Unlock Bus", "Bus #2 has been unlocked successfully.");
			break;

			case ITEM_UNLOCK_BUS_3:
			VehicleSelectManager.ins.unLockVehicle(2);
			AndroidMessage.Create("Unlock Bus", "Bus #3 has been unlocked successfully.");
			break;

			case ITEM_UNLOCK_BUS_4:
			VehicleSelectManager.ins.unLockVehicle(3);
			AndroidMessage.Create("Unlock Bus", "Bus #4 has been unlocked successfully.");
			break;
			
			case ITEM_UNLOCK_BUS_5:
			VehicleSelectManager.ins.unLockVehicle(4);
			AndroidMessage.Create("Unlock Bus", "Bus #5 has been unlocked successfully.");
			break;
			
			case ITEM_UNLOCK_BUS_6:
			VehicleSelectManager.ins.unLockVehicle(5);
			AndroidMessage.Create("Unlock Bus", "Bus #6 has been unlocked successfully.");
			break;
			
			case ITEM_UNLOCK_BUS_7:
			VehicleSelectManager.ins.unLockVehicle(6);
			AndroidMessage.Create("Unlock Bus", "Bus #7 has been unlocked successfully.");
			break;
			
			case ITEM_UNLOCK_BUS_8:
			VehicleSelectManager.ins.unLockVehicle(7);
			AndroidMessage.Create("Unlock Bus", "Bus #8 has been unlocked successfully.");
			break;
		}
	} 

	private void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase) { 

	} 

	/// <summary>
	/// Success hands the purchase to OnProcessingPurchasedProduct; failure shows the plugin's
	/// response code and message. Both paths log the response.
	/// </summary>
	private void OnProductPurchased(BillingResult result) {
		
		if(result.isSuccess) {

			OnProcessingPurchasedProduct(result.purchase);
		} else {
			AndroidMessage.Create("Product Purchase Failed", result.response.ToString() + " " + result.message);
		}
		
		Debug.Log ("Purchased Response: " + result.response.ToString() + " " + result.message);
	}

	/// <summary>
	/// Same shape as OnProductPurchased: a successful consume goes to OnProcessingConsumeProduct,
	/// and a failure is shown to the player.
	/// </summary>
	private void OnProductConsumed(BillingResult result) {
		
		if(result.isSuccess) {

			OnProcessingConsumeProduct(result.purchase);
			
		} else {
			AndroidMessage.Create("Product Consume Failed", result.response.ToString() + " " + result.message);
		}
		Debug.Log ("Consume Response: " + result.response.ToString() + " " + result.message);
	}

	private void OnBillingConnected(BillingResult result) {
		// Removed on entry so this handler runs once per store load. init only adds it again after
		// deInit clears listenersAdded.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
		
		if (result.isSuccess) {

			//Store connection is Successful. Next we loading product and customer(player) details
			AndroidInAppPurchaseManager.instance.RetrieveProducDetails();

			// Product details arrive through this event, and OnRetrieveProductsFinished
			// unsubscribes from it when it fires.
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinished;
		}


		Debug.Log ("Connection Response: " + result.response.ToString() + " " + result.message);
	}

	private void OnRetrieveProductsFinished(BillingResult result) {
		// One-shot like OnBillingConnected, so a later retrieval does not run this twice.
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinished;
		
		if(result.isSuccess) {
			
			//Store connection is Successful.
			
			_isInited = true;
			
			// Owned items are reapplied before the window shows prices, so restored buses and ad
			// removal take effect when the shop first opens.
			UpdateStoreData();

			InAppWindow.ins.OnRetrieveProductsFinished();

			// Or just iterate the Inventory.Products list;
			Debug.Log("Loaded products names");
			foreach(GoogleProductTemplate tpl in AndroidInAppPurchaseManager.instance.Inventory.Products) {
				Debug.Log(tpl.Title);
				Debug.Log(tpl.OriginalJson);
			}
			
		} else {
			AndroidMessage.Create("ERROR", "Unable to open shop. Make sure you are connected to the internet.("+ result.response.ToString() + ")");

			// Clears the listeners and flag so opening the shop again retries the whole
			// connection.
			deInit();
		}

		Debug.Log ("Connection Response: " + result.response.ToString() + " " + result.message);
	}

	/// <summary>
	/// Appends one line per product configured in the plugin settings, not per item in the loaded
	/// inventory. Text from earlier calls is kept.
	/// </summary>
	public void listInAppProducts() {
		
		foreach (GoogleProductTemplate tpl in AndroidNativeSettings.Instance.InAppProducts) {
			string info =  tpl.Title + ", " + tpl.Description + ", " + tpl.Price + ", " + tpl.SKU + "\n";
			productsText.text += info;
			info = string.Empty;
		}
	}

	/// <summary>
	/// Reads the plugin's loaded inventory, so it reflects purchases only after the store has
	/// loaded.
	/// </summary>
	public bool isProductPurchased(string sku) {

		return AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased(sku);
	}

	/// <summary>
	/// Reapplies every owned item found in the inventory, restoring purchases the local save does
	/// not yet reflect. Messages appear only when the state actually changes, so repeated loads
	/// stay quiet. unLockVehicle is still called for every owned bus.
	/// </summary>
	private void UpdateStoreData() {
		
		foreach(GoogleProductTemplate product in AndroidInAppPurchaseManager.instance.Inventory.Products) {
			Debug.Log("Loaded product: " + product.Title);
		}

		// Check if remove ads has already been purchased. If yes, then remove ads.
		if (AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased(ITEM_REMOVE_ADS) && !GameManager.ins.adsRemoved()) {
			// Reached only when the item is owned and ads are still on, so the notice shows once.
			GameManager.ins.removeAds();
			AndroidMessage.Create("Remove Ads", "Ads have been removed successfully.");
		}

		if (AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased(ITEM_UNLOCK_BUS_2)) {
			if (VehicleSelectManager.ins.vehicleLocked(1)) {
				AndroidMessage.Create("Unlock Bus", "Bus #2 has been unlocked successfully.");
			}
			VehicleSelectManager.ins.unLockVehicle(1);
		}

		if (AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased(ITEM_UNLOCK_BUS_3)) {
			if (VehicleSelectManager.ins.vehicleLocked(2)) {
				AndroidMessage.Create("Unlock Bus", "Bus #3 has been unlocked successfully.");
			}
			VehicleSelectManager.ins.unLockVehicle(2);
		}

		if (AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased(ITEM_UNLOCK_BUS_4)) {
			if (VehicleSelectManager.ins.vehicleLocked(3)) {
				AndroidMessage.Create("Unlock Bus", "Bus #4 has been unlocked successfully.");
			}
			VehicleSelectManager.ins.unLockVehicle(3);
		}

		if (AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased(ITEM_UNLOCK_BUS_5)) {
			if (VehicleSelectManager.ins.vehicleLocked(4)) {
				AndroidMessage.Create("Unlock Bus", "Bus #5 has been unlocked successfully.");
			}
			VehicleSelectManager.ins.unLockVehicle(4);
		}

		if (AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased(ITEM_UNLOCK_BUS_6)) {
			if (VehicleSelectManager.ins.vehicleLocked(5)) {
				AndroidMessage.Create("Unlock Bus", "Bus #6 has been unlocked successfully.");
			}
			VehicleSelectManager.ins.unLockVehicle(5);
		}

		if (AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased(ITEM_UNLOCK_BUS_7)) {
			if (VehicleSelectManager.ins.vehicleLocked(6)) {
				AndroidMessage.Create("Unlock Bus", "Bus #7 has been unlocked successfully.");
			}
			VehicleSelectManager.ins.unLockVehicle(6);
		}
		if (AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased(ITEM_UNLOCK_BUS_8)) {
			if (VehicleSelectManager.ins.vehicleLocked(7)) {
				AndroidMessage.Create("Unlock Bus", "Bus #8 has been unlocked successfully.");
			}
			VehicleSelectManager.ins.unLockVehicle(7);
		}
	}

	/// <summary>
	/// If ads are already owned, it reapplies removal and warns instead of starting a second
	/// purchase. Otherwise the request goes through the throttled purchase.
	/// </summary>
	public void purchaseItem_RemoveAds() {
		if (AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased(ITEM_REMOVE_ADS)) {
			GameManager.ins.removeAds();
			AndroidMessage.Create("Warning", "You have already removed ads.");
		} else {
			purchase (ITEM_REMOVE_ADS);
		}
	}

	public void purchaseItem_UnlockBus(int id) {
		// Builds the SKU from the id, so id 3 checks the bus-3 item and, if it is owned, unlocks
		// index 2. An id outside 2 to 8 that is not owned matches no case and starts no purchase.
		if (AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased("com.lorravel.citybusdriver.unlockbus"+id)) {
			VehicleSelectManager.ins.unLockVehicle(id-1);
			AndroidMessage.Create("Warning", "You have already unlocked this bus.");
		} else {
			switch (id) {

			case 2:
				purchase (ITEM_UNLOCK_BUS_2);
				break;

			case 3:
				purchase (ITEM_UNLOCK_BUS_3);
				break;

			case 4:
				purchase (ITEM_UNLOCK_BUS_4);
				break;

			case 5:
				purchase (ITEM_UNLOCK_BUS_5);
				break;

			case 6:
				purchase (ITEM_UNLOCK_BUS_6);
				break;

			case 7:
				purchase (ITEM_UNLOCK_BUS_7);
				break;

			case 8:
				purchase (ITEM_UNLOCK_BUS_8);
				break;
			}
		}
	}

}
