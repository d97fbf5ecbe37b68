/*
 * Runs only in the "VehicleSelect" scene and disables itself elsewhere so Update stops. There it
 * flashes the left and right turn lamps by flipping their MeshRenderers every 0.35 seconds without
 * end, and toggles the doors every 10 seconds, the first time on the first frame because
 * doorShowTime starts at 0.
 */
using UnityEngine;
using System.Collections;

public class BusShowoff : MonoBehaviour {
	
	public Transform doors; 
	
	public Transform signalLampR;
	public Transform signalLampR2;
	
	public Transform signalLampL;
	public Transform signalLampL2;
	
	public Transform signalLampFrontL;
	public Transform signalLampFrontR;
	public Transform signalLampFrontL2;
	public Transform signalLampFrontR2;	
	
	
	float doorShowTime;
	
	bool showOff;
	
	// Use this for initialization
	void Start () {		
		if(Application.loadedLevelName.Equals("VehicleSelect")){			
			showOff = true;			
			StartCoroutine(signalRight());
			StartCoroutine(signalLeft());
		} else
			enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(!showOff) return;
		
		if(doorShowTime < Time.time){
			doors.GetComponent<BusDoors>().toggleDoors();
			doorShowTime = Time.time + 10.0f;	
		}
	}
	
	IEnumerator signalLeft(){
		while(true){		
			toggleRenderer(signalLampL);
			toggleRenderer(signalLampL2);
			
			toggleRenderer(signalLampFrontL);
			toggleRenderer(signalLampFrontL2);		
			yield return new WaitForSeconds(0.35f);
		}
	}
	
	IEnumerator signalRight(){
		while(true){
			toggleRenderer(signalLampR);
			toggleRenderer(signalLampR2);
			
			toggleRenderer(signalLampFrontR);
			toggleRenderer(signalLampFrontR2);
			
			yield return new WaitForSeconds(0.35f);
		}
	}
	
	/// <summary>
	/// Unassigned lamps are skipped; each assigned lamp needs a MeshRenderer.
	/// </summary>
	void toggleRenderer(Transform t){
		if(t == null) return;
		t.GetComponent<MeshRenderer>().enabled = ! t.GetComponent<MeshRenderer>().enabled;
	}
}
