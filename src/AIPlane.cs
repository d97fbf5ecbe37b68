using UnityEngine;

public class AIPlane : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Moves a fixed 30 units per second along its own forward axis, frame-rate independent.
        transform.position = Vector3.MoveTowards(transform.position, transform.position + transform.forward, 30.0f * Time.deltaTime);
	}
}
