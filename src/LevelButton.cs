/*
 * Tracks a level button's lock state by showing or hiding its lock image. Start takes the initial
 * state from whether that image is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour {

	public Image lockedImage;
	public Image image;
	
	private bool locked;

	// Use this for initialization
	void Start () {
		
		locked = lockedImage.gameObject.activeSelf;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void setLocked() {
		
		lockedImage.gameObject.SetActive(true);
		locked = true;
	}

	public void setUnLocked() {
		
		lockedImage.gameObject.SetActive(false);
		locked = false;
	}

	public bool isLocked() {
		
		return locked;
	}
}
