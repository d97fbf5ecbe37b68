// Stand-in for the mobile ads plug-in (GoogleMobileAds.Api): no ad network here. Ads load at once;
// Show and Hide print a line so a player sees the banner or the interstitial.
using UnityEngine;

namespace GoogleMobileAds.Api {

	public class AdSize {

		readonly string label;

		AdSize(string label) {
			this.label = label;
		}

		public static readonly AdSize Banner = new AdSize("banner");
		public static readonly AdSize SmartBanner = new AdSize("smart banner");

		public override string ToString() {
			return label;
		}
	}

	public enum AdPosition { Bottom }

	public class AdRequest {

		public class Builder {
			public AdRequest Build() {
				return new AdRequest();
			}
		}
	}

	public class BannerView {

		readonly AdSize size;
		readonly AdPosition position;

		public BannerView(string adUnitId, AdSize size, AdPosition position) {
			this.size = size;
			this.position = position;
		}

		public void LoadAd(AdRequest request) {
		}

		public void Show() {
			Engine.print("[ad] " + size + " shown at the " + position.ToString().ToLower());
		}

		public void Hide() {
			Engine.print("[ad] " + size + " hidden");
		}

		public void Destroy() {
		}
	}

	public class InterstitialAd {

		bool loaded;
		bool destroyed;

		public InterstitialAd(string adUnitId) {
		}

		public void LoadAd(AdRequest request) {
			loaded = !destroyed;
		}

		public bool IsLoaded() {
			return loaded;
		}

		public void Show() {
			if (!loaded) return;
			Engine.print("[ad] interstitial shown");
			loaded = false;
		}

		// A destroyed ad no longer loads or shows.
		public void Destroy() {
			destroyed = true;
			loaded = false;
		}
	}
}
