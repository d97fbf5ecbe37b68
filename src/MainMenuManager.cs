/*
 * Runs the main menu: keeps the screen awake, quits on the back key and opens vehicle selection
 * behind a loading image. It also resets saved progress and opens external rating and social
 * pages.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour {

	public Image loadingImage;
	private bool loading;

	public static MainMenuManager ins;
	
	// Awake function from Unity's MonoBehavior
	void Awake ()
	{
		ins = this;
	}


	// Use this for initialization
	void Start () {
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		loadingImage.gameObject.SetActive(false);
		
		loading = false;
	}
	
	// Update is called once per frame
	void Update () {
	
		if (Input.GetKey(KeyCode.Escape)) {
			Application.Quit();
		}
	}

	public void levelSelect() {
		
		// loading blocks repeat taps while the scene loads.
		if (loading) {
			return;
		}
		
		loadingImage.gameObject.SetActive(true);
		loading = true;
		
		Application.LoadLevel ("VehicleSelect");
	}

	/// <summary>
	/// Zeroes money, XP, counters and flags, and relocks levels 1 to 99 and vehicles 1 to 19. The
	/// level 0 and vehicle 0 keys are untouched, and LevelSelectManager reopens levels 0 and 1 on
	/// its next Start.
	/// </summary>
	public void resetGame() {
		
		PlayerPrefs.SetInt ("money", 0);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt ("xp", 0);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt ("randomMissionActivated", 0);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt ("totalPassengersLoaded", 0);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt ("totalBusStopsCompleted", 0);
		PlayerPrefs.Save ();

		PlayerPrefs.SetInt("randomMission", 0);
		PlayerPrefs.Save();

		PlayerPrefs.SetInt("currentLevel", 1);
		PlayerPrefs.Save();

		for (int i=1; i<100; i++) {
			PlayerPrefs.SetInt("levelUnlocked"+i, 0);
			PlayerPrefs.Save();
		}

		for (int i=1; i<20; i++) {
			PlayerPrefs.SetInt("vehicleUnlocked"+i, 0);
			PlayerPrefs.Save();
		}
	}

	public void rateGame() {
		
		Application.OpenURL("market://details?id=com.lorravel.citybusdriver");
	}

	public void facebookLike() {

		Application.OpenURL("fb://profile/100000000000001");
	}
}
