/*
 * Runs one bus stop: it spawns a row of waiting passengers and, through coroutines started
 * elsewhere, walks them into the bus or drops passengers off beside it, reporting each step to
 * GameManager. The load and unload coroutines share passengerToLoad and the loaded flag, so a stop
 * serves only one of them, once; both then destroy the "BusStopIndicator" child, which is why
 * showIndicator afterwards logs that it is missing.
 */
using UnityEngine;
using System.Collections;

public class BusStopManager : MonoBehaviour {
	
	public Transform[] passengerModels;
	public Transform[] passengers;
	public int minPassengers;
	public int maxPassengers;
	public string busStopName;
	public string description;
	
	public static BusStopManager ins;

	int passengerToLoad;
	int passengerToUnLoadRandom;
	bool loaded;
	bool bLastBusStop;

	Transform loadingPos;
	Transform unLoadingPos;
	/// <summary>
	/// Each instance overwrites ins, so it refers to the stop whose Awake ran last.
	/// </summary>
	void Awake () {
		ins = this;
	}
	
	// Use this for initialization
	void Start () {
		loaded = false;
		passengerToLoad = 0;
		bLastBusStop = false;
		showIndicator(false);
	}
	
	public void setLastBusStop(bool isLast){
		bLastBusStop = isLast;
		
		if(bLastBusStop){
			showIndicator(true);
		}
	}
	
	public bool isLastBusStop(){
		return bLastBusStop;
	}

	public void showIndicator(bool bShow){
		if(transform.FindChild("BusStopIndicator") == null){
			Debug.Log ("BusStopIndicator is null. Did you use same bus stop twice in the level?");
			return;
		}
		transform.FindChild("BusStopIndicator").gameObject.SetActive(bShow);	
	}
	
	public void initPassengers(){
		showIndicator(true);
		// Integer Random.Range excludes its upper bound, hence the + 1: min 2 and max 4 give 2, 3
		// or 4 passengers.
		int numP = Random.Range(minPassengers, maxPassengers + 1);
		passengers = new Transform[numP];
		
		// Passengers stand 0.8 apart along the stop's right axis starting at -4 (five of them sit
		// at -4 to -0.8), jittered -0.6 to 0.85 forward and lifted 0.1; models cycle from a random
		// start and wrap, so passengerModels must not be empty.
		float xPos = -4.0f;
		int passengerIndex = Random.Range(0, passengerModels.Length);
		for(int i=0; i<numP; i++){
			Vector3 right = transform.right * xPos;
			Vector3 forward = transform.forward * Random.Range(-0.6f, 0.85f);	
			Vector3 pos = transform.position;
			pos += right + forward;
			Transform t = Instantiate(passengerModels[passengerIndex], new Vector3(pos.x, pos.y + 0.1f, pos.z), transform.rotation) as Transform;
			if(t != null){
				passengers[i] = t;
				xPos += 0.8f;
			}
			
			passengerIndex++;
			if(passengerIndex > passengerModels.Length - 1)
				passengerIndex = 0;
		}
	}
	
	// Coroutnine that loads passenger by passenger every fixed time
	public IEnumerator loadSinglePassenger(){
		if(loaded) yield break;
		// The last stop takes nobody on.
		if(bLastBusStop) yield break;
		
		passengerToLoad = 0;
		yield return new WaitForSeconds(0.5f); // delay before passenger loading
		
		loadingPos = GameManager.ins.getBus().FindChild("LoadingPos");
		while(passengerToLoad < passengers.Length){
			
			// Moves the passenger onto the loading point's X and Z, keeping its height, every 0.5
			// seconds until it is within 2.3 units; a null slot skips this and is still reported.
			while(passengers[passengerToLoad] != null && (loadingPos.position - passengers[passengerToLoad].transform.position).magnitude > 2.3f){
				passengers[passengerToLoad].transform.position = new Vector3(loadingPos.position.x, passengers[passengerToLoad].transform.position.y, loadingPos.position.z);
				yield return new WaitForSeconds(0.5f);
			}
		
			GameManager.ins.OnSinglePassengerLoaded(passengers[passengerToLoad]);		
			passengers[passengerToLoad] = null;
			passengerToLoad ++;
			
			yield return new WaitForSeconds(0.1f); // delay before passenger loading
		}
		
		GameManager.ins.OnPassengersLoaded();
		
		Transform indicator = transform.FindChild("BusStopIndicator");
		if(indicator){
			Destroy(indicator.gameObject);
		}
		// set this bus stop to loaded state
		loaded = true;
		yield break;
	}
	
	// Coroutnine that unloads passenger by passenger every fixed time
	public IEnumerator unLoadSinglePassenger(int numPassengers){
		// After a 1 second wait, each passenger is reported to GameManager and then spawned at the
		// bus's unloading point, 0.5 seconds apart; these models stay in the scene.
		if(loaded) yield break;
		
		passengerToLoad = 0;
		yield return new WaitForSeconds(1.0f); // delay before passenger unloading
		float xPos = -4.0f;
		int passengerIndex = Random.Range(0, passengerModels.Length);
		while(passengerToLoad < numPassengers){
						
			GameManager.ins.OnSinglePassengerUnLoaded();
			xPos += 0.8f;
			putSinglePassenger(xPos, passengerIndex, 0.0f);

			passengerToLoad ++;
			
			passengerIndex++;
			if(passengerIndex > passengerModels.Length - 1)
				passengerIndex = 0;

			yield return new WaitForSeconds(0.5f); // delay between passengers unloading
		}
		
		GameManager.ins.OnPassengersUnLoaded();
		
		Transform indicator = transform.FindChild("BusStopIndicator");
		if(indicator){
			Destroy(indicator.gameObject);
		}
		// set this bus stop to loaded state
		loaded = true;
		yield break;
	}	
	
	// Coroutnine that unloads passenger by passenger every fixed time
	public IEnumerator unloadRandomPassenger(int numPassengers){
		
		// Uses its own counter, so it can run beside the load or unload coroutine; it ignores
		// loaded, reports nothing to GameManager, and each spawned model is destroyed 5 seconds
		// later.
		passengerToUnLoadRandom = 0;
		float xPos = -4.0f;
		int passengerIndex = Random.Range(0, passengerModels.Length);
		while(passengerToUnLoadRandom < numPassengers){
			xPos += 0.8f;
			putSinglePassenger(xPos, passengerIndex, 5.0f);

			passengerToUnLoadRandom ++;
			
			passengerIndex++;
			if(passengerIndex > passengerModels.Length - 1)
				passengerIndex = 0;

			yield return new WaitForSeconds(1.0f); // delay between passengers unloading
		}
	}	
	
	void putSinglePassenger(float xPos, int passengerIndex, float destroyTime){
		
		// Spawns at the bus's "UnloadingPos" child with a random 0.15 to 2.5 offset along its
		// forward.
		unLoadingPos = GameManager.ins.getBus().FindChild("UnloadingPos");
		Vector3 pos = unLoadingPos.position;
			pos += unLoadingPos.forward * Random.Range(0.15f, 2.5f);
		Transform t = Instantiate(passengerModels[passengerIndex], pos, unLoadingPos.rotation) as Transform;
		
		if(destroyTime > 0.0f)
			Destroy(t.gameObject, destroyTime);
	}
		
	// Update is called once per frame
	void Update () {
	
	}
}
