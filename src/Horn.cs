using UnityEngine;

public class Horn : MonoBehaviour {

	private bool fadeout;
	
	// Use this for initialization
	void Start () {
		fadeout = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (fadeout) {
			if (audio.isPlaying) {
				// Volume drops by 4 per second, so a full-volume horn fades to silent in about a
				// quarter second.
				audio.volume -= Time.deltaTime * 4.0f;
			}
		}
	}

	public void startHorn() {
		fadeout = false;
		audio.Stop ();
		audio.volume = 1;
		audio.Play ();
	}

	public void stopHorn() {
		fadeout = true;
	}
}
