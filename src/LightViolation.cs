/*
 * Watches for a bus front entering a traffic-light area from one side. While the collider tagged
 * PlayerBus and named bodyFront stays in the trigger, it checks heading and position against the
 * child Front. When both match, it asks the parent TrafficLightsEU to check the light.
 */
using UnityEngine;

public class LightViolation : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other) {

	}

	void OnTriggerStay(Collider other) {
		
		if (other.gameObject.CompareTag("PlayerBus") && other.gameObject.name.Equals("bodyFront")) {
			Transform target = transform.FindChild("Front");
			float angleDiff = getAngleDiff(target, other.gameObject.transform);
			// A bus whose rotation is within 90 degrees of Front's is ignored.
			if (angleDiff <= 90) {
				return;
			}
			Vector3 busDir = (other.gameObject.transform.position - target.position).normalized;
			float dot = Vector3.Dot(busDir, target.forward);
			// The dot product is the cosine of the angle between Front's forward and the direction
			// to the bus. So -0.1 to -0.4 means about 96 to 114 degrees, a band just behind Front.
			if (dot < -0.1f && dot > -0.4f) {
				transform.parent.GetComponent<TrafficLightsEU>().checkRedLight();
			}
		}
	}

	float getAngleDiff(Transform t1, Transform t2) {
		
		return Quaternion.Angle(t1.rotation, t2.rotation);
	}
}
