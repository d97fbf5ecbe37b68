using UnityEngine;
using GoogleMobileAds.Api;

public class AdsController : MonoBehaviour {

	BannerView bannerView;
	string androidBannerID;
	string androidInterstitialID;
	string iosBannerID;
	string iosInterstitialID;

	bool fullScreenAdsShown;
	bool bannerShown;
	
	bool bannerInitialized;
	bool interstitialInitialized;
	float bannerDuration;
	float nextBannerTime;

	public static AdsController ins;

	void Awake () {
		ins = this;
		
		androidBannerID = "YOUR_ANDROID_BANNER_AD_UNIT_ID";
		androidInterstitialID = "YOUR_ANDROID_INTERSTITIAL_AD_UNIT_ID";
		
		iosBannerID = "YOUR_IOS_BANNER_AD_UNIT_ID";
		iosInterstitialID = "YOUR_IOS_INTERSTITIAL_AD_UNIT_ID";
	}

	// Use this for initialization
	void Start () {
		fullScreenAdsShown = false;
		bannerShown = false;
		
		bannerInitialized = false;
		interstitialInitialized = false;
		bannerDuration = 0.0f;
		nextBannerTime = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		if(bannerDuration > 0.0f && bannerDuration < Time.time && bannerShown)
			hideBanner();
	}
	
	void OnDestroy(){
		if(interstitial != null) interstitial.Destroy();
		interstitial = null;
		if(bannerView != null) bannerView.Destroy();
	}
	
	public void initBanner(){
		if(GameManager.ins.adsRemoved()) return;
		
		if(bannerInitialized) return;
		
		string id = string.Empty;
		
		#if UNITY_ANDROID
		id = androidBannerID;
		#endif			
		
		bannerView = new BannerView(id, AdSize.SmartBanner, AdPosition.Bottom);
		
		if(bannerView == null) return;
		
		AdRequest request = new AdRequest.Builder()
			.Build();
	
		bannerView.LoadAd(request);		
		hideBanner();
		
		bannerInitialized = true;
	}
	
	public void hideBanner(){
		if(bannerView == null) return;
		
		bannerView.Hide();
		bannerShown = false;
	}	
	
	public void showBanner(){
		if(GameManager.ins.adsRemoved()) return;
		
		if(bannerView == null) return;
		if(bannerShown) return;
		bannerView.Show();		
		bannerShown = true;
		bannerDuration = 0.0f;
	}

	public void showBanner(float dur, float nextTime){
		if(GameManager.ins.adsRemoved()) return;
		
		if(bannerView == null) return;
		if(bannerShown) return;
		if(nextBannerTime > Time.time) return;
		
		bannerView.Show();
		bannerShown = true;
		bannerDuration = Time.time + dur;
		nextBannerTime = Time.time + nextTime;
	}
	
	
	///////////////////////////// Interstitial
	public static InterstitialAd interstitial = null;
	public void initInterstitial(){
		if(GameManager.ins.adsRemoved()) return;
		
		if(interstitialInitialized) return;
		
		if(interstitial != null) return;
		
		string id = string.Empty;
		
		#if UNITY_ANDROID
		id = androidInterstitialID;
		#endif			
		
		interstitial = new InterstitialAd(id);
		
		if(interstitial == null) return;
		
		createRequestAndLoad();
		
		interstitialInitialized = true;
	}
	
	void createRequestAndLoad () {
		if(GameManager.ins.adsRemoved()) return;
		if(interstitial == null) return;
		
		AdRequest request = new AdRequest.Builder().Build();
		
		interstitial.LoadAd(request);
	}
	
	public void showInterstitial(){
		if(GameManager.ins.adsRemoved()) return;
		if(fullScreenAdsShown) return;
		if(interstitial == null) return;
		
		int val = PlayerPrefs.GetInt("fullScreenAds", 0);
		
		val ++;
		if(val >= 3){
		
			createRequestAndLoad();
			if(interstitial.IsLoaded()) {
				interstitial.Show();
					
				val = 0;
				fullScreenAdsShown = true;							
			}
		}
		
		PlayerPrefs.SetInt("fullScreenAds", val);	
		PlayerPrefs.Save();				
	}
	
	public void showInterstitialImmediate(){
		if(GameManager.ins.adsRemoved()) return;
		if(fullScreenAdsShown) return;
		if(interstitial == null) return;
		
		createRequestAndLoad();
		
		if(interstitial.IsLoaded()) {
			interstitial.Show();
				
			fullScreenAdsShown = true;							
		}
	}
}
