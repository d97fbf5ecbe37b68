/*
 * These tests play level one to completion several times and check the ad output: the banner after
 * the first level end, no interstitial before the third, and, after a Remove Ads purchase
 * succeeds, neither an interstitial nor a hidden banner.
 */
using UnityEngine;
using Xunit;

public class AdsTests : Play {

	/// <summary>
	/// Serves the first two stops, unloads at the third, then waits up to 15 simulated seconds for
	/// Idle.
	/// </summary>
	void completeLevelOne() {
		playLevel(1);
		serve("BusStop1");
		serve("BusStop2");
		type("goto BusStop3", "click OpenDoorsButton");
		Assert.True(waitFor(() => GameManager.ins.state == GameManager.State.Idle, 15));
	}

	[Fact]
	public void everyThirdLevelEndShowsAnInterstitialAndNoneOnceAdsAreRemoved() {
		completeLevelOne();
		Assert.True(said("[ad] smart banner shown at the bottom"));
		completeLevelOne();
		Assert.False(said("[ad] interstitial shown"));
		// The third level end, in its own scene, shows the interstitial.
		completeLevelOne();
		Assert.Single(Engine.output.FindAll(l => l == "[ad] interstitial shown"));

		completeLevelOne();
		completeLevelOne();
		// The store grants the next purchase, so buying Item1 removes ads.
		AndroidInAppPurchaseManager.letPurchasesSucceedForTest(true);
		restart("VehicleSelect");
		type("click ShopButton", "wait 0.1", "click Item1/PurchaseButton", "wait 0.1");
		Assert.True(said("[message] Remove Ads: Ads have been removed successfully."));
		completeLevelOne();
		Assert.False(said("[ad] interstitial shown"));
		Assert.False(said("[ad] smart banner hidden"));
	}
}
