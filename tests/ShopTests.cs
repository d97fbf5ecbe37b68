using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// These tests open the shop from level select and check prices and purchases against the test
/// store. The store fails purchases unless a test lets them succeed or marks items owned. Results
/// show as [message] lines in the engine output and as locked or unlocked vehicles.
/// </summary>
public class ShopTests : Play {

	void openShop() {
		restart("VehicleSelect");
		type("click ShopButton");
		// The loading text shows until the product list arrives 0.1 s later.
		Assert.True(shown("ShopLoadingText"));
		type("wait 0.1");
	}

	[Fact]
	public void shopListsThePricesAndAPurchaseFailsUnpaid() {
		openShop();
		Assert.False(shown("ShopLoadingText"));
		for (int i = 0; i < 8; i++) {
			Text price = find("Item" + (i + 1)).transform.FindChild("PurchaseButton").FindChild("Text").GetComponent<Text>();
			// Each of the eight price labels shows the localized price of the product at the same
			// index.
			Assert.Equal(AndroidNativeSettings.Instance.InAppProducts[i].LocalizedPrice, price.text);
		}

		type("click Item2/PurchaseButton", "wait 0.1");
		Assert.True(said("[message] Product Purchase Failed: 3"));
		// Vehicle indices run one below item numbers, so Item2 is vehicle 1, still locked after
		// the failure.
		Assert.True(VehicleSelectManager.ins.vehicleLocked(1));
	}

	[Fact]
	public void purchasesWithinASecondAreRefused() {
		openShop();
		// The second click in the same frame gets the speed warning and never reaches the store,
		// so only one failure is printed.
		type("click Item3/PurchaseButton", "click Item3/PurchaseButton", "wait 0.1");
		Assert.True(said("[message] Warning: You can't purchase items so fast!"));
		Assert.Single(Engine.output.FindAll(l => l.StartsWith("[message] Product Purchase Failed")));
	}

	[Fact]
	public void ownedPurchasesAreRestoredWhenTheShopOpens() {
		// Owned items are restored as the shop opens, with no purchase click.
		AndroidInAppPurchaseManager.ownForTest(InAppManager.ITEM_UNLOCK_BUS_4);
		AndroidInAppPurchaseManager.ownForTest(InAppManager.ITEM_REMOVE_ADS);
		openShop();
		Assert.True(said("[message] Unlock Bus: Bus #4 has been unlocked successfully."));
		Assert.False(VehicleSelectManager.ins.vehicleLocked(3));
		Assert.True(GameManager.ins.adsRemoved());

		type("click Item4/PurchaseButton", "wait 0.1");
		Assert.True(said("[message] Warning: You have already unlocked this bus."));
		// The already-unlocked check stops the click before any purchase response.
		Assert.DoesNotContain(Engine.output, l => l.StartsWith("Purchased Response"));
	}

	[Fact]
	public void aPurchaseTheStoreGrantsUnlocksItsBus() {
		AndroidInAppPurchaseManager.letPurchasesSucceedForTest(true);
		openShop();
		type("click Item5/PurchaseButton", "wait 0.1");
		Assert.True(said("[message] Unlock Bus: Bus #5 has been unlocked successfully."));
		Assert.False(VehicleSelectManager.ins.vehicleLocked(4));
	}
}
