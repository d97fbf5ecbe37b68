/*
 * Shows or hides a bonus panel, revealing the one-time-bonus button only while the "oneTimeBonus"
 * preference is still 0. Both show overloads ignore a call that matches the current state, so
 * GameManager.restorePreviousState runs once per real hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusWindow : MonoBehaviour {

	public Image windowBackground;
	public Button acceptButton;
	public Button oneTimeBonusButton;
	public Text text;

	bool status;
	int oneTimeBonus;

	public static BonusWindow ins;
	
	void Awake () {
		ins = this;
		status = false;
		windowBackground.gameObject.SetActive(false);		
	}

	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// Like show(bool), but it also replaces the panel text, even when hiding.
	/// </summary>
	public void show(bool bshow, string msg){
		if(status == bshow) return;
			
		oneTimeBonusButton.gameObject.SetActive(false);
		if(bshow){
			oneTimeBonus = PlayerPrefs.GetInt("oneTimeBonus", 0);

			if(oneTimeBonus == 0){
				oneTimeBonusButton.gameObject.SetActive(true);	
			}
		}
		text.text = msg;
		windowBackground.gameObject.SetActive(bshow);	
		status = bshow;

		if(!bshow){
			GameManager.ins.restorePreviousState();
		}
	}
	
	public void show(bool bshow){
		if(status == bshow) return;
						
		oneTimeBonusButton.gameObject.SetActive(false);
		if(bshow){
			oneTimeBonus = PlayerPrefs.GetInt("oneTimeBonus", 0);

			if(oneTimeBonus == 0){
				oneTimeBonusButton.gameObject.SetActive(true);	
			}
		}
		
		windowBackground.gameObject.SetActive(bshow);	
		status = bshow;
		
		if(!bshow){
			GameManager.ins.restorePreviousState();
		}
	}
	
	/// <summary>
	/// Storing 1 keeps the one-time button hidden in every later show call, including after a
	/// restart.
	/// </summary>
	public void dontShowBonusAgain(){
		PlayerPrefs.SetInt("oneTimeBonus", 1);	
		PlayerPrefs.Save();
		
		oneTimeBonusButton.gameObject.SetActive(false);
		
		show(false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
