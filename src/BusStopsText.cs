using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows stop progress as "current/remaining", e.g. 3/7.
/// </summary>
public class BusStopsText : MonoBehaviour {

	Text text;
	
	public static BusStopsText ins;
	
	void Awake () {
		ins = this;
		text = GetComponent<Text>();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	public void updateBusStops(int current, int remaining){
		text.text = current + "/" + remaining;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
