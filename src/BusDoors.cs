/*
 * Drives a pair of bus doors toward open or closed every frame from one flag that openCloseDoors
 * or toggleDoors sets. Hinged doors turn their pivots about local Y; with openDirectionOut set,
 * the doors instead slide out along local X and then apart along Z, and close in the reverse
 * order. Once the doors count as open, GameManager.startLoadingPassengers is called on every frame
 * that this stays true.
 */
using UnityEngine;

public class BusDoors : MonoBehaviour {
		
	public Transform doorPivot1;
	public Transform doorPivot2;
	public bool openDirectionOut;
	
	private bool doorOpen;
	
	// Door Pivot 1
	public float door1Start_X = 1.07f;
	public float door1Start_Z = 5.72f;	
	public float door1Max_X = 1.2f;	
	public float door1Max_Z = 6.1f;
	// Door Pivot 2
	public float door2Start_X = 1.07f;
	public float door2Start_Z = 4.77f;
	public float door2Max_X = 1.2f;	
	public float door2Max_Z = 4.3f;
	
	public float door1Start_Y = 2.77f;
	public float door2Start_Y = 2.77f;
	
	// Use this for initialization
	void Start () {
		doorOpen = false;
		// Local Euler Y reads back in 0 to 360, so a closed second door at 0 would fail the > 270
		// open check; starting it at 359 lets it swing toward 270 when opened.
		doorPivot2.localEulerAngles = new Vector3(doorPivot2.localEulerAngles.x, 359.0f, doorPivot2.localEulerAngles.z);
	}
	
	// Update is called once per frame
	void Update () {
		if(doorOpen) openDoors(); else closeDoors();
	}
	
	// open or close the doors
	public void openCloseDoors(bool open){
		doorOpen = open;
	}
	
	// toggle door opening
	public void toggleDoors(){
		doorOpen = !doorOpen;
	}
	
	void openDoors(){
		if(openDirectionOut) {openOutwards(); return;}
		
		// With t = 1.25 * 0.02 = 0.025 per 50 fps frame, each step closes 2.5% of the remaining
		// gap, so the doors only approach 90 and 270; loading therefore tests 80 and 280.
		if(doorPivot1.localEulerAngles.y < 90.0f) 
			doorPivot1.localEulerAngles = Vector3.Slerp(doorPivot1.localEulerAngles, new Vector3(doorPivot1.localEulerAngles.x, 90.0f, doorPivot1.localEulerAngles.z), 1.25f * Time.deltaTime);
		
		if(doorPivot2.localEulerAngles.y > 270.0f)
			doorPivot2.localEulerAngles = Vector3.Slerp(doorPivot2.localEulerAngles, new Vector3(doorPivot2.localEulerAngles.x, 270.0f, doorPivot2.localEulerAngles.z), 1.25f * Time.deltaTime);
	
		if(doorPivot1.localEulerAngles.y > 80.0f){
			if(doorPivot2.localEulerAngles.y < 280.0f){
				GameManager.ins.startLoadingPassengers();
			}
		}
	}
	
	void closeDoors(){		
		if(openDirectionOut) {closeOutwards(); return;}
		
		if(doorPivot1.localEulerAngles.y > 1.0f) 
			doorPivot1.localEulerAngles = Vector3.Slerp(doorPivot1.localEulerAngles, new Vector3(doorPivot1.localEulerAngles.x, 0.0f, doorPivot1.localEulerAngles.z), 1.25f * Time.deltaTime);
		
		if(doorPivot2.localEulerAngles.y < 359.0f) 
			doorPivot2.localEulerAngles = Vector3.Slerp(doorPivot2.localEulerAngles, new Vector3(doorPivot2.localEulerAngles.x, 360.0f, doorPivot2.localEulerAngles.z), 1.25f * Time.deltaTime);
	}

	/// <summary>
	/// Vector3.Slerp interpolates direction and length about the local origin, so it can shift Y as
	/// well; Y is reset to door1Start_Y and door2Start_Y after every step.
	/// </summary>
	void openOutwards(){	
		if(doorPivot1.localPosition.x < door1Max_X ) 
			doorPivot1.localPosition = Vector3.Slerp(doorPivot1.localPosition, new Vector3(door1Max_X, doorPivot1.localPosition.y, doorPivot1.localPosition.z), 1.25f * Time.deltaTime);
		
		if(doorPivot2.localPosition.x < door2Max_X ) 
			doorPivot2.localPosition = Vector3.Slerp(doorPivot2.localPosition, new Vector3(door2Max_X, doorPivot2.localPosition.y, doorPivot2.localPosition.z), 1.25f * Time.deltaTime);
		// Both doors must be within 0.05 of their outward X before either slides along Z, so they
		// move clear of the body first.
		if(doorPivot1.localPosition.x >= door1Max_X - 0.05f){
			if(doorPivot2.localPosition.x >= door2Max_X - 0.05f){
				// Door 1 slides toward larger Z and door 2 toward smaller Z, hence the opposite
				// comparisons; with the defaults door 1 goes from 5.72 to 6.1 and door 2 from 4.77
				// to 4.3.
				if(doorPivot1.localPosition.z < door1Max_Z ) 
					doorPivot1.localPosition = Vector3.Slerp(doorPivot1.localPosition, new Vector3(doorPivot1.localPosition.x, doorPivot1.localPosition.y, door1Max_Z), 1.25f * Time.deltaTime);		
				
				if(doorPivot2.localPosition.z > door2Max_Z ) 
					doorPivot2.localPosition = Vector3.Slerp(doorPivot2.localPosition, new Vector3(doorPivot2.localPosition.x, doorPivot2.localPosition.y, door2Max_Z), 1.25f * Time.deltaTime);			
			}
		}
		
		// Open counts once both doors are within 0.05 of their Z limits, e.g. door 1 at 6.05 or
		// more and door 2 at 4.35 or less.
		if(doorPivot1.localPosition.z >= door1Max_Z - 0.05f){
			if(doorPivot2.localPosition.z <= door2Max_Z + 0.05f){
				GameManager.ins.startLoadingPassengers();			
			}
		}
		
		// fix initial door height
		doorPivot1.localPosition = new Vector3(doorPivot1.localPosition.x, door1Start_Y, doorPivot1.localPosition.z);
		doorPivot2.localPosition = new Vector3(doorPivot2.localPosition.x, door2Start_Y, doorPivot2.localPosition.z);
	}
	
	void closeOutwards(){	
		if(doorPivot1.localPosition.z > door1Start_Z ) 
			doorPivot1.localPosition = Vector3.Slerp(doorPivot1.localPosition, new Vector3(doorPivot1.localPosition.x, doorPivot1.localPosition.y, door1Start_Z), 1.25f * Time.deltaTime);		
		
		if(doorPivot2.localPosition.z < door2Start_Z ) 
			doorPivot2.localPosition = Vector3.Slerp(doorPivot2.localPosition, new Vector3(doorPivot2.localPosition.x, doorPivot2.localPosition.y, door2Start_Z), 1.25f * Time.deltaTime);	
		// Both doors must be back within 0.05 of their start Z before either moves in along X.
		if(doorPivot1.localPosition.z <= door1Start_Z + 0.05f){
			if(doorPivot2.localPosition.z >= door2Start_Z - 0.05f){
		
				if(doorPivot1.localPosition.x > door1Start_X ) 
					doorPivot1.localPosition = Vector3.Slerp(doorPivot1.localPosition, new Vector3(door1Start_X, doorPivot1.localPosition.y, doorPivot1.localPosition.z), 1.25f * Time.deltaTime);
					
				if(doorPivot2.localPosition.x > door2Start_X ) 
					doorPivot2.localPosition = Vector3.Slerp(doorPivot2.localPosition, new Vector3(door2Start_X, doorPivot2.localPosition.y, doorPivot2.localPosition.z), 1.25f * Time.deltaTime);			
			}
		}	
		
		// fix initial door height
		doorPivot1.localPosition = new Vector3(doorPivot1.localPosition.x, door1Start_Y, doorPivot1.localPosition.z);
		doorPivot2.localPosition = new Vector3(doorPivot2.localPosition.x, door2Start_Y, doorPivot2.localPosition.z);
	}
}
