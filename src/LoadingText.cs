using UnityEngine;
using UnityEngine.UI;

public class LoadingText : MonoBehaviour {

	private Image image;
	private Text text;

	public static LoadingText ins;
	
	// Awake function from Unity's MonoBehavior
	void Awake ()
	{
		ins = this;
	}
	
	// Use this for initialization
	void Start () {
		image = GetComponent<Image>();
		// Needs a child named Text with a Text component, or Start throws.
		text = transform.FindChild("Text").GetComponent<Text>();

		image.enabled = false;
		text.enabled = false;
	}

	/// <summary>
	/// Both the image and the text are toggled; the message is set even when hiding.
	/// </summary>
	public void showLoading(bool bshow) {

		image.enabled = bshow;
		text.enabled = bshow;

		text.text = "Loading Passengers...";
	}

	public void showUnloading(bool bshow) {
		
		image.enabled = bshow;
		text.enabled = bshow;

		text.text = "Last stop.\nUnloading Passengers...";
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
