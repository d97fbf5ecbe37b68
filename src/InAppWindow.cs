/*
 * Shop popup that shows purchasable items once billing is ready. show(true) reveals the background
 * and calls InAppManager.init. Items stay hidden behind the loading text until InAppManager calls
 * OnRetrieveProductsFinished. That call reveals every item slot and writes each configured
 * product's localized price onto its slot's purchase button, in configuration order.
 */
using UnityEngine;
using UnityEngine.UI;

public class InAppWindow : MonoBehaviour {

	public Image windowBackground;
	public Text windowText;
	public Button backButton;
	public Text titleText;
	public Text detailText;
	public Text loadingText;
	public Text responseText;
	public Image loadingImage;
	public Transform[] InAppItemPrefabs;

	private bool status;
	public static InAppWindow ins;

	
	// Awake function from Unity's MonoBehavior
	void Awake ()
	{
		ins = this;
	}

	// Use this for initialization
	void Start () {
		
		status = false;

		windowBackground.gameObject.SetActive(false);

		for (int i=0; i<InAppItemPrefabs.Length; i++) {
			InAppItemPrefabs[i].gameObject.SetActive(false);
		}

		loadingText.gameObject.SetActive(true);
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void show(bool bshow) {

		// Ignores calls that would not change visibility, so init runs only when the window
		// actually opens.
		if (status == bshow) {
			return;
		}

		windowBackground.gameObject.SetActive(bshow);

		if (bshow) {
			InAppManager.ins.init();
		}

		status = bshow;
	}

	public void OnRetrieveProductsFinished() {

		listInAppItems ();
	}

	public void listInAppItems() {

		int i = 0;

		loadingText.gameObject.SetActive(false);

		for (int j=0; j<InAppItemPrefabs.Length; j++) {
			InAppItemPrefabs[j].gameObject.SetActive(true);
		}

		foreach (GoogleProductTemplate tpl in AndroidNativeSettings.Instance.InAppProducts) {

			// Products beyond the number of slots are skipped; with 3 slots, the fourth product
			// onward gets no button.
			if (i > InAppItemPrefabs.Length - 1) {
				i++;
				continue;
			}

			Transform t = InAppItemPrefabs[i];

			t.FindChild("PurchaseButton").FindChild("Text").GetComponent<Text>().text = tpl.LocalizedPrice;

			i++;
		}
	}
}
