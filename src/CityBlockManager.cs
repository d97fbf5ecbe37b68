/*
 * Gathers the children of the "waypoints" child in hierarchy order and spawns numVehicles AI
 * vehicles from randomly picked prefabs, giving each the same waypoint array. Start must build the
 * waypoints first; if that child is missing, the vehicles receive null.
 */
using UnityEngine;

public class CityBlockManager : MonoBehaviour {
	
	public Transform[] aiVehiclePrefabs;
	public bool AI_randomWaypoints = true;
	public int numVehicles;
	public float leftLaneDist;
	public float rightLaneDist;
	
	Transform[] waypoints;
	
	public static CityBlockManager ins;
	
	void Awake () {
		ins = this;
	}

	// Use this for initialization
	void Start () {
		initWaypoints();
		initAIVehicles();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void initWaypoints(){
		Transform wayParent = transform.FindChild("waypoints");
		if(wayParent == null){
			Debug.Log ("Error: There is no waypoints object!");
			return;
		}
		
		waypoints = new Transform[wayParent.childCount];
		
		int counter = 0;
		foreach (Transform t in wayParent){
			waypoints[counter] = t;
			counter ++;
		}
	}
	
	void initAIVehicles(){
		
		for(int i=0; i<numVehicles; i++){
			// No position is passed, so each vehicle appears where its prefab is placed.
			Transform vehicle = (Transform)Transform.Instantiate(aiVehiclePrefabs[Random.Range(0, aiVehiclePrefabs.Length)]);
			vehicle.GetComponent<AIMove_2>().setWaypoints(waypoints);
		}
	}
}
