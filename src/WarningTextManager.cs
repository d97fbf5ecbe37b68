using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a warning in its Text and clears it a few seconds later.
/// </summary>
public class WarningTextManager : MonoBehaviour {

	Text text;
	float hideTime;

	public static WarningTextManager ins;

	void Awake () {
		ins = this;
		text = GetComponent<Text>();
	}

	// Update is called once per frame
	void Update () {
		if(hideTime > 0.0f && hideTime < Time.time){
			text.text = "";
			hideTime = 0.0f;
		}
	}

	public void printMessage(string msg){
		text.text = msg;
		hideTime = Time.time + 5.0f;
	}
}
