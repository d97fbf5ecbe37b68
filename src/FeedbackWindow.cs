/*
 * Shows or hides a message window through the static instance set in Awake, toggling the
 * background object and tracking its state so repeated requests are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedbackWindow:MonoBehaviour{
	public Image windowBackground;
	public Button acceptButton;
	public Text text;

	private bool status;	//true为显示

	public static FeedbackWindow ins;

	void Awake(){
		ins = this;
		status = false;
		windowBackground.gameObject.SetActive (false);
	}

	// Use this for initialization
	void Start () {
	
	}

	public void show(bool bshow, string msg){
		// A repeat request for the current state returns early, so calling this while shown leaves
		// the old message text in place.
		if (status == bshow)
			return;
		text.text = msg;
		windowBackground.gameObject.SetActive (bshow);
		status = bshow;
	}
	public void show(bool bshow){
		if (status == bshow)
			return;
		windowBackground.gameObject.SetActive (bshow);
		status = bshow;
	}
	// Update is called once per frame
	void Update () {
	
	}
}
