using UnityEngine;
using Xunit;

public class AdsTests : Play {

	void completeLevelOne() {
		playLevel(1);
		serve("BusStop1");
		serve("BusStop2");
		type("goto BusStop3", "click Doors openCloseDoors true");
		Assert.True(waitFor(() => GameManager.ins.state == GameManager.State.Idle, 15));
	}

	[Fact]
	public void everyThirdLevelEndShowsAnInterstitialAndNoneOnceAdsAreRemoved() {
		completeLevelOne();
		completeLevelOne();
		Assert.False(said("[ad] interstitial shown"));
		completeLevelOne();
		Assert.Single(Engine.output.FindAll(l => l == "[ad] interstitial shown"));

		completeLevelOne();
		completeLevelOne();
		AndroidInAppPurchaseManager.letPurchasesSucceedForTest(true);
		restart("VehicleSelect");
		type("click InAppWindow show true", "wait 0.1", "click InAppManager purchaseItem_RemoveAds", "wait 0.1");
		Assert.True(said("[message] Remove Ads: Ads have been removed successfully."));
		completeLevelOne();
		Assert.False(said("[ad] interstitial shown"));
		Assert.False(said("[ad] smart banner hidden"));
	}
}
