using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : Play {

	void openShop() {
		restart("VehicleSelect");
		type("click InAppWindow show true");
		Assert.True(shown("ShopLoadingText"));
		type("wait 0.1");
	}

	[Fact]
	public void shopListsThePricesAndAPurchaseFailsUnpaid() {
		openShop();
		Assert.False(shown("ShopLoadingText"));
		for (int i = 0; i < 8; i++) {
			Text price = find("Item" + (i + 1)).transform.FindChild("PurchaseButton").FindChild("Text").GetComponent<Text>();
			Assert.Equal(AndroidNativeSettings.Instance.InAppProducts[i].LocalizedPrice, price.text);
		}

		type("click InAppManager purchaseItem_UnlockBus 2", "wait 0.1");
		Assert.True(said("[message] Product Purchase Failed: 3"));
		Assert.True(VehicleSelectManager.ins.vehicleLocked(1));
		type("wait 1", "click InAppManager purchaseItem_RemoveAds", "wait 0.1");
		Assert.Equal(2, Engine.output.FindAll(l => l.StartsWith("[message] Product Purchase Failed")).Count);
		Assert.False(GameManager.ins.adsRemoved());
	}

	[Fact]
	public void purchasesWithinASecondAreRefused() {
		openShop();
		type("click InAppManager purchaseItem_UnlockBus 3", "click InAppManager purchaseItem_UnlockBus 3", "wait 0.1");
		Assert.True(said("[message] Warning: You can't purchase items so fast!"));
		Assert.Single(Engine.output.FindAll(l => l.StartsWith("[message] Product Purchase Failed")));
	}

	[Fact]
	public void ownedPurchasesAreRestoredWhenTheShopOpens() {
		AndroidInAppPurchaseManager.ownForTest(InAppManager.ITEM_UNLOCK_BUS_4);
		AndroidInAppPurchaseManager.ownForTest(InAppManager.ITEM_REMOVE_ADS);
		openShop();
		Assert.True(said("[message] Unlock Bus: Bus #4 has been unlocked successfully."));
		Assert.False(VehicleSelectManager.ins.vehicleLocked(3));
		Assert.True(GameManager.ins.adsRemoved());

		type("click InAppManager purchaseItem_UnlockBus 4", "wait 0.1");
		Assert.True(said("[message] Warning: You have already unlocked this bus."));
		Assert.DoesNotContain(Engine.output, l => l.StartsWith("Purchased Response"));
	}

	[Fact]
	public void aPurchaseTheStoreGrantsUnlocksItsBus() {
		AndroidInAppPurchaseManager.letPurchasesSucceedForTest(true);
		openShop();
		type("click InAppManager purchaseItem_UnlockBus 5", "wait 0.1");
		Assert.True(said("[message] Unlock Bus: Bus #5 has been unlocked successfully."));
		Assert.False(VehicleSelectManager.ins.vehicleLocked(4));
	}
}
