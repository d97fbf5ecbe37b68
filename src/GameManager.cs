using UnityEngine;

/// <summary>
/// The hub of a scene: game state, the player's bus, the level's route from stop to stop, ads
/// removal. Where no bus is set (vehicle select) it only answers ads and purchases.
/// </summary>
public class GameManager : MonoBehaviour {

	public enum State { Idle, Ready, Running }

	public Transform bus;
	public State state;

	public static GameManager ins;

	State previousState;
	int currentLevel;
	bool randomMission;
	bool freeDriving;
	float timeLeft;
	Transform currentBusStop;
	bool loading;
	int passengersOnBoard;
	bool braking;
	bool levelStarted;

	void Awake () {
		ins = this;
	}

	// The route starts in the first Update, once every Start of the scene has run.
	void startLevel(){
		currentLevel = PlayerPrefs.GetInt("currentLevel", 1);
		randomMission = PlayerPrefs.GetInt("randomMission", 0) == 1;
		freeDriving = PlayerPrefs.GetInt("freeDriving", 0) == 1;

		if(AdsController.ins != null){
			AdsController.ins.initBanner();
			AdsController.ins.initInterstitial();
		}

		state = State.Running;
		if(freeDriving) return;

		if(randomMission) LevelManager.ins.initRandomMission();
		nextBusStop();
		timeLeft = LevelManager.ins.getLevelTime(currentLevel);

		// The briefing holds the level until its window closes.
		previousState = state;
		state = State.Ready;
		BonusWindow.ins.show(true, LevelManager.ins.levelStrings[randomMission ? 0 : currentLevel - 1]);
	}

	// Update is called once per frame
	void Update () {
		if(!levelStarted){
			levelStarted = true;
			if(bus != null) startLevel();
		}

		if(state != State.Running || timeLeft <= 0.0f) return;

		timeLeft -= Time.deltaTime;
		if(timeLeft <= 0.0f){
			WarningTextManager.ins.printMessage("Time is up!");
			state = State.Idle;

			if(AdsController.ins != null){
				AdsController.ins.showBanner();
				AdsController.ins.showInterstitialImmediate();
			}
		}
	}

	void FixedUpdate () {
		if(!braking) return;

		Rigidbody rb = bus.GetComponent<Rigidbody>();
		rb.velocity = Vector3.MoveTowards(rb.velocity, Vector3.zero, 20.0f * Time.deltaTime);
		if(rb.velocity == Vector3.zero) braking = false;
	}

	void nextBusStop(){
		currentBusStop = LevelManager.ins.getNextBusStop(currentLevel);
		if(currentBusStop == null) return;

		BusStopManager stop = currentBusStop.GetComponent<BusStopManager>();
		if(LevelManager.ins.isLastBusStop(currentLevel))
			stop.setLastBusStop(true);
		else
			stop.initPassengers();

		BusStopsText.ins.updateBusStops(LevelManager.ins.getCurrentBusStopIndex(), LevelManager.ins.getBusStopCount(currentLevel));
		loading = false;
	}

	public Transform getBus(){
		return bus;
	}

	public float getSpeed(){
		return bus.GetComponent<Rigidbody>().velocity.magnitude;
	}

	// 0 while the bus moves backwards, else 1
	public int getGear(){
		return Vector3.Dot(bus.GetComponent<Rigidbody>().velocity, bus.forward) < 0.0f ? 0 : 1;
	}

	public void startBrake(){
		braking = true;
	}

	public bool adsRemoved(){
		return PlayerPrefs.GetInt("adsRemoved", 0) == 1;
	}

	public void removeAds(){
		PlayerPrefs.SetInt("adsRemoved", 1);
		PlayerPrefs.Save();

		if(AdsController.ins != null) AdsController.ins.hideBanner();
	}

	public void restorePreviousState(){
		state = previousState;
	}

	// Called every frame while the doors are open; a stop is served once, to a standing bus.
	public void startLoadingPassengers(){
		if(bus == null || state != State.Running || loading || currentBusStop == null) return;
		if((bus.position - currentBusStop.position).magnitude > 10.0f || getSpeed() >= 1.0f) return;

		loading = true;
		BusStopManager stop = currentBusStop.GetComponent<BusStopManager>();
		if(stop.isLastBusStop()){
			LoadingText.ins.showUnloading(true);
			stop.StartCoroutine(stop.unLoadSinglePassenger(passengersOnBoard));
		} else {
			LoadingText.ins.showLoading(true);
			stop.StartCoroutine(stop.loadSinglePassenger());

			int leaving = Random.Range(0, passengersOnBoard / 2 + 1);
			passengersOnBoard -= leaving;
			stop.StartCoroutine(stop.unloadRandomPassenger(leaving));
		}
	}

	public void OnSinglePassengerLoaded(Transform passenger){
		if(passenger != null) Destroy(passenger.gameObject);
		passengersOnBoard++;
	}

	public void OnPassengersLoaded(){
		LoadingText.ins.showLoading(false);
		nextBusStop();
	}

	public void OnSinglePassengerUnLoaded(){
		passengersOnBoard--;
	}

	// A level whose time is up is not completed.
	public void OnPassengersUnLoaded(){
		LoadingText.ins.showUnloading(false);
		if(timeLeft <= 0.0f) return;

		if(!randomMission && !freeDriving){
			PlayerPrefs.SetInt("levelUnlocked" + (currentLevel + 1), 1);
			PlayerPrefs.Save();
		}
		WarningTextManager.ins.printMessage("Level completed!");
		state = State.Idle;

		if(AdsController.ins != null){
			AdsController.ins.showBanner();
			AdsController.ins.showInterstitial();
		}
	}
}
