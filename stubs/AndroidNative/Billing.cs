// Stand-in for the Android billing plug-in: there is no store here, so billing answers unpaid.
// The store connects and lists the game's products (AndroidNativeSettings.json); a purchase fails
// and nothing is owned. Only a test's own call (ownForTest, letPurchasesSucceedForTest) changes that.
// Events fire on a later frame, never inside the call that asks for them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class GoogleProductTemplate {
	public string SKU;
	public string Title;
	public string Description;
	public float Price;
	public string LocalizedPrice;
	public string OriginalJson;
}

public class GooglePurchaseTemplate {
	public string SKU;
}

public class BillingResult {

	public readonly int response;
	public readonly string message;
	public readonly GooglePurchaseTemplate purchase;

	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null) {
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}

	public bool isSuccess {
		get { return response == 0; }
	}
}

public class AndroidInventory {

	internal readonly HashSet<string> owned = new HashSet<string>();

	public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();

	public bool IsProductPurchased(string sku) {
		return owned.Contains(sku);
	}
}

// The product list is the game's own settings data, read from the file beside the game.
public class AndroidNativeSettings {

	static AndroidNativeSettings settings;

	public List<GoogleProductTemplate> InAppProducts = new List<GoogleProductTemplate>();

	public static AndroidNativeSettings Instance {
		get {
			if (settings != null) return settings;
			settings = new AndroidNativeSettings();
			string path = Path.Combine(AppContext.BaseDirectory, "AndroidNativeSettings.json");
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path))) {
				foreach (JsonElement e in doc.RootElement.GetProperty("InAppProducts").EnumerateArray()) {
					GoogleProductTemplate p = e.Deserialize<GoogleProductTemplate>(new JsonSerializerOptions { IncludeFields = true });
					p.OriginalJson = e.GetRawText();
					settings.InAppProducts.Add(p);
				}
			}
			return settings;
		}
	}
}

public class AndroidMessage {

	public static AndroidMessage Create(string title, string message) {
		Engine.print("[message] " + title + ": " + message);
		return new AndroidMessage();
	}
}

public class AndroidInAppPurchaseManager : MonoBehaviour {

	public const int BILLING_RESPONSE_RESULT_OK = 0;
	public const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;
	public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;

	public static event Action<BillingResult> ActionProductPurchased = delegate { };
	public static event Action<BillingResult> ActionProductConsumed = delegate { };
	public static event Action<BillingResult> ActionBillingSetupFinished = delegate { };
	public static event Action<BillingResult> ActionRetrieveProducsFinished = delegate { };

	static AndroidInAppPurchaseManager manager;
	static readonly AndroidInventory inventory = new AndroidInventory();
	static bool purchasesSucceed;

	public static AndroidInAppPurchaseManager instance {
		get {
			if (manager == null) manager = new GameObject("AndroidInAppPurchaseManager").AddComponent<AndroidInAppPurchaseManager>();
			return manager;
		}
	}

	public AndroidInventory Inventory {
		get { return inventory; }
	}

	// For tests only: no start, setting or scene calls these.
	public static void ownForTest(string sku) {
		inventory.owned.Add(sku);
	}

	public static void letPurchasesSucceedForTest(bool succeed) {
		purchasesSucceed = succeed;
	}

	public static void resetForTest() {
		inventory.owned.Clear();
		inventory.Products.Clear();
		purchasesSucceed = false;
	}

	public void LoadStore() {
		later(() => ActionBillingSetupFinished(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Setup successful.")));
	}

	public void RetrieveProducDetails() {
		later(() => {
			inventory.Products = new List<GoogleProductTemplate>(AndroidNativeSettings.Instance.InAppProducts);
			ActionRetrieveProducsFinished(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Inventory refresh done."));
		});
	}

	public void Purchase(string sku) {
		if (!purchasesSucceed) {
			later(() => ActionProductPurchased(new BillingResult(BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE, "No payment can be made here.")));
			return;
		}
		later(() => {
			inventory.owned.Add(sku);
			ActionProductPurchased(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Purchase successful.", new GooglePurchaseTemplate { SKU = sku }));
		});
	}

	public void Consume(string sku) {
		later(() => {
			if (inventory.owned.Remove(sku)) {
				ActionProductConsumed(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Consumed.", new GooglePurchaseTemplate { SKU = sku }));
			} else {
				ActionProductConsumed(new BillingResult(BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED, "Item not owned."));
			}
		});
	}

	void later(Action fire) {
		StartCoroutine(nextFrame(fire));
	}

	IEnumerator nextFrame(Action fire) {
		yield return null;
		fire();
	}
}
