/*
 * Runs the level selection screen. Start loads each level's unlock flag from PlayerPrefs, forcing
 * levels 0 and 1 open, and locks or unlocks the matching Level_i buttons. It reveals the random
 * mission button once level 10 is unlocked. Each load method blocks repeat taps with the loading
 * flag, writes currentLevel, randomMission and freeDriving to PlayerPrefs, then loads the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class LevelSelectManager : MonoBehaviour {

	public Image loadingImage;
	public Button randomMissionButton;
	
	private bool loading;
	private int[] levelUnlocked;
	private BannerView bannerView;

	// Use this for initialization
	void Start () {
	
		levelUnlocked = new int[100];
		// Slots 0 and 1 start unlocked. The loop below rereads slot 1 from PlayerPrefs, which is
		// why that key is also saved here first.
		levelUnlocked [0] = 1;
		levelUnlocked [1] = 1;

		// Unlock first 2 levels always even in Apple store
		PlayerPrefs.SetInt ("levelUnlocked0", 1);
		PlayerPrefs.Save ();
		PlayerPrefs.SetInt ("levelUnlocked1", 1);
		PlayerPrefs.Save ();

		for (int i=1; i<levelUnlocked.Length; i++) {
			
			levelUnlocked[i] = PlayerPrefs.GetInt("levelUnlocked"+i, 0);

			GameObject g = GameObject.Find("Level_"+i);

			// Buttons missing from the scene are skipped, and a stored value other than 0 or 1
			// leaves the button as authored.
			if (g != null && levelUnlocked[i] == 0) {
				g.GetComponent<LevelButton>().setLocked();
			} else if (g != null && levelUnlocked[i] == 1) {
				g.GetComponent<LevelButton>().setUnLocked();
			}
		}

		randomMissionButton.gameObject.SetActive (false);
		if (levelUnlocked [10] == 1) {
			randomMissionButton.gameObject.SetActive (true);
			
			// The notice appears only the first time level 10 is found unlocked. resetGame in the
			// main menu clears this flag.
			if (PlayerPrefs.GetInt("randomMissionActivated", 0) == 0) {
				FeedbackWindow.ins.show(true, "Spare Driver mod is activated.");
				PlayerPrefs.SetInt("randomMissionActivated", 1);
				PlayerPrefs.Save();
			}
		}

		loadingImage.gameObject.SetActive(false);
		loading = false;
	}

	void OnDestroy() {
		
		if (bannerView != null) {
			bannerView.Destroy();
		}
	}
	
	private void initBanner() {
		
		// Create a standard banner at the bottom of the screen.
		bannerView = new BannerView("YOUR_ADMOB_BANNER_AD_UNIT_ID", AdSize.Banner, AdPosition.Bottom);
		
		if (bannerView == null) {
			return;
		}
		
		// Create an empty ad request.
		AdRequest request = new AdRequest.Builder().Build();
		
		// Load the banner with the request.
		bannerView.LoadAd(request);
	}

	// Update is called once per frame
	void Update () {
	
		// The back key returns to vehicle selection.
		if (Input.GetKey(KeyCode.Escape)) {
			Application.LoadLevel("VehicleSelect");
		}
	}

	/// <summary>
	/// i indexes levelUnlocked, so it must be 0 to 99. A locked level is ignored.
	/// </summary>
	public void loadMap1Level(int i) {

		if (loading) {
			return;
		}

		if (levelUnlocked [i] != 1) {
			return;
		}

		loadingImage.gameObject.SetActive(true);
		loading = true;

		PlayerPrefs.SetInt ("currentLevel", i);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt ("randomMission", 0);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt ("freeDriving", 0);
		PlayerPrefs.Save ();

		Application.LoadLevel ("Level1");
	}

	/// <summary>
	/// Same as loadMap1Level, but loads the Level2 scene.
	/// </summary>
	public void loadMap2Level(int i) {

		if (loading) {
			return;
		}

		if (levelUnlocked [i] != 1) {
			return;
		}

		loadingImage.gameObject.SetActive(true);
		loading = true;

		PlayerPrefs.SetInt ("currentLevel", i);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt ("randomMission", 0);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt ("freeDriving", 0);
		PlayerPrefs.Save ();

		Application.LoadLevel ("Level2");
	}


	public void loadRandomMission() {
		
		if (loading) {
			return;
		}

		loadingImage.gameObject.SetActive(true);
		loading = true;
		
		// Random missions store level 0 with randomMission set to 1 and still load the Level1
		// scene.
		PlayerPrefs.SetInt ("currentLevel", 0);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt ("randomMission", 1);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt ("freeDriving", 0);
		PlayerPrefs.Save ();

		Application.LoadLevel ("Level1");
	}

	public void loadFreeDriving() {
		
		if (loading) {
			return;
		}

		loadingImage.gameObject.SetActive(true);
		loading = true;
		
		// Free driving reuses level 1 in the Level1 scene with freeDriving set to 1.
		PlayerPrefs.SetInt ("currentLevel", 1);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt ("randomMission", 0);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt ("freeDriving", 1);
		PlayerPrefs.Save ();

		Application.LoadLevel ("Level1");
	}

	public void loadVehicleSelect() {

		Application.LoadLevel ("VehicleSelect");
	}
}
