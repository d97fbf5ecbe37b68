using UnityEngine;

/// <summary>
/// A traffic light that switches between green and red every phaseTime seconds.
/// </summary>
public class TrafficLightsEU : MonoBehaviour {

	public float phaseTime = 30.0f;
	public bool red;

	float counter;

	// Use this for initialization
	void Start () {
		counter = phaseTime;
	}

	// Update is called once per frame
	void Update () {
		counter -= Time.deltaTime;
		if(counter <= 0.0f){
			red = !red;
			counter = phaseTime;
		}
	}

	public bool lightStatusRed(){
		return red;
	}

	// seconds left of the current phase
	public float getTrafficLightsCounter(){
		return counter;
	}

	public void checkRedLight(){
		if(red) WarningTextManager.ins.printMessage("You ran a red light!");
	}
}
