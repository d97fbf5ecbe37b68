/*
 * Makes a two-part bus whose rear section, spawned from a prefab, trails a mount point on the
 * front body and carries the rear lamps with it. Each frame the rear section's position is pulled
 * onto the mount, while its rotation catches up at a rate that grows with speed, so it swings
 * behind the front on turns. Too large an angle between the sections forces a brake with a
 * warning, and slow reversing at a small angle pushes the rear further out of line.
 */
using UnityEngine;

public class ArticulatedBus : MonoBehaviour {
	
	public Rigidbody rb;
	public Transform rearBodyPrefab;
	public Transform rearBodyPosition;
	private Transform rearBody;

	// lamps
	Transform brakeLampL;
	Transform brakeLampR;
	Transform signalLampL;
	Transform signalLampR;
	Transform brakeLampL2;
	Transform brakeLampR2;
	Transform signalLampL2;
	Transform signalLampR2;	
	Transform reverseLampL;
	Transform reverseLampR;

	// Use this for initialization
	void Start () {
		// No parent is given, so the rear body is a scene root and does not follow the bus by
		// itself; Update drags it to rearBodyPosition every frame.
		rearBody = Instantiate(rearBodyPrefab, rearBodyPosition.position, rearBodyPosition.rotation) as Transform;		

		// lamps init
		brakeLampL = transform.FindChild("Blinkers").FindChild("BrakeLampL");
		brakeLampR = transform.FindChild("Blinkers").FindChild("BrakeLampR");
		signalLampL = transform.FindChild("Blinkers").FindChild("SignalLampL");
		signalLampR = transform.FindChild("Blinkers").FindChild("SignalLampR");
		brakeLampL2 = transform.FindChild("Blinkers").FindChild("BrakeLampL2");
		brakeLampR2 = transform.FindChild("Blinkers").FindChild("BrakeLampR2");
		signalLampL2 = transform.FindChild("Blinkers").FindChild("SignalLampL2");
		signalLampR2 = transform.FindChild("Blinkers").FindChild("SignalLampR2");
		reverseLampL = transform.FindChild("Blinkers").FindChild("ReverseLampL");
		reverseLampR = transform.FindChild("Blinkers").FindChild("ReverseLampR");
		
		brakeLampL.SetParent(rearBody);
		brakeLampR.SetParent(rearBody);
		brakeLampL2.SetParent(rearBody);
		brakeLampR2.SetParent(rearBody);
		signalLampL.SetParent(rearBody);
		signalLampR.SetParent(rearBody);
		signalLampL2.SetParent(rearBody);
		signalLampR2.SetParent(rearBody);
		reverseLampL.SetParent(rearBody);
		reverseLampR.SetParent(rearBody);
	}
	
	// Update is called once per frame
	void Update () {
		if(GameManager.ins == null){
			rearBody.rigidbody.transform.position = Vector3.Slerp(rearBody.rigidbody.transform.position, rearBodyPosition.position, 60.0f * Time.deltaTime);
			rearBody.rigidbody.transform.rotation = Quaternion.Slerp(rearBody.rigidbody.transform.rotation, rearBodyPosition.rotation, 60.0f * Time.deltaTime);			
			return;
		}
		
		float speed = GameManager.ins.getSpeed();
		
		// Vector3.Slerp clamps t to 1, so at 60 * 0.02 = 1.2 for a 50 fps frame the rear body
		// lands exactly on the mount.
		rearBody.rigidbody.transform.position = Vector3.Slerp(rearBody.rigidbody.transform.position, rearBodyPosition.position, 60.0f * Time.deltaTime);
		

		bool bForcedBrake = false; 
		// At speed 10 with 0.02 s frames, t = 10 * 0.03 * 0.02 = 0.006, so rotation closes 0.6% of
		// the gap per frame; at speed 1 or below it does not turn at all.
		if(speed > 1.0f) rearBody.rigidbody.transform.rotation = Quaternion.Slerp(rearBody.rigidbody.transform.rotation, rearBodyPosition.rotation, speed * 0.03f * Time.deltaTime);
		// Gear below 1 allows 50 degrees before the lock and any higher gear 70, both only above
		// speed 3.
		if(GameManager.ins.getGear() < 1 && getAngleDiff(rearBody.rigidbody.transform, rearBodyPosition) > 50.0f && speed > 3.0f){
			GameManager.ins.startBrake();
			WarningTextManager.ins.printMessage("Trailer lock!");
			bForcedBrake = true;
		}
		else if(GameManager.ins.getGear() > 0 && getAngleDiff(rearBody.rigidbody.transform, rearBodyPosition) > 70.0f && speed > 3.0f){
			GameManager.ins.startBrake();
			WarningTextManager.ins.printMessage("Trailer lock!");			
			bForcedBrake = true;
		}
					
		// Skipped when a lock fired this frame; otherwise yaw moves 10 degrees per second away
		// from the mount's heading and the body slides 20 units per second toward its own left.
		if(GameManager.ins.getGear() < 1 && getAngleDiff(rearBody.rigidbody.transform, rearBodyPosition) > 5.0f && speed > 2.0f && !bForcedBrake){
			if(Mathf.DeltaAngle(rearBody.rigidbody.transform.eulerAngles.y, rearBodyPosition.transform.eulerAngles.y) > 0.0f)
				rearBody.rigidbody.transform.eulerAngles += new Vector3(0.0f, -10.0f * Time.deltaTime, 0.0f);
			else
				rearBody.rigidbody.transform.eulerAngles += new Vector3(0.0f, 10.0f * Time.deltaTime, 0.0f);

			rearBody.rigidbody.transform.position += rearBody.rigidbody.transform.right * -20.0f * Time.deltaTime;
		}		
	}
	
	float getAngleDiff(Transform t1, Transform t2){
		return Quaternion.Angle(t1.rotation, t2.rotation);
	}

	void FixedUpdate () {
	}
}
