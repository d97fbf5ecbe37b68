/*
 * Supplies bus-stop routes and time limits per level and walks through the current route one stop
 * at a time. Levels are numbered from 1 and stored at index level minus one. In random mission
 * mode, slot 0 is overwritten with a generated route and used for every level. getNextBusStop
 * advances a shared index and remembers the following stop, which isLastBusStop reads.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour {

	public LevelBusStops[] levelBusStops;
	public Sprite[] levelImages;
	public string[] levelStrings;
	public float[] levelTime;
	public int levelCount;
	public bool randomMission;
	
	private int currentBusStopIndex;
	private Transform currentBusStop;
	private Transform nextBusStop;
	private int currentLevel;
	
	public static LevelManager ins;
	
	// Awake function from Unity's MonoBehavior
	void Awake ()
	{
		ins = this;
	}

	// Use this for initialization
	void Start () {
		currentBusStopIndex = 0;
	}

	public void initRandomMission() {
		
		randomMission = true;
		levelBusStops [0].initRandomMission ();
		// Random missions use slot 0 with a limit of 900 and no image.
		levelTime [0] = 900;
		levelImages[0] = null;
		levelStrings[0] = "Being a Spare Driver is a tough job. You never know which bus stop comes next, everytime you will have a different line. Your duty will be helping other drivers in your team, visiting the bus stops where they can't be there in time. Our center will update your GPS and direct you to the busiest bus stops in order to keep up the good service for customers. The greatest challenge is to find your direction against time.";
	}

	public int getBusStopCount(int icurrentLevel) {
		if (randomMission) {
			return levelBusStops[0].getLength();
		}
		return levelBusStops [icurrentLevel-1].getLength();
	}
	
	public int getCurrentBusStopIndex() {
		return currentBusStopIndex;
	}
	
	public int getCurrentLevel() {
		return currentLevel;
	}

	/// <summary>
	/// Returns the stop at the current index and advances the index, then looks ahead at the
	/// following stop. Example: with 3 stops and index 2, it returns stop 2 and the index becomes
	/// 3. nextBusStop stays null, so isLastBusStop reports true. Once the index is past the end, it
	/// returns null.
	/// </summary>
	public Transform getNextBusStop(int icurrentLevel) {

		currentLevel = icurrentLevel;

		currentBusStop = null;
		nextBusStop = null;

		if (randomMission) {
			if (currentBusStopIndex < levelBusStops [0].getLength ()) {
				currentBusStop = levelBusStops [0] [currentBusStopIndex++];
			}
			
			if (currentBusStopIndex < levelBusStops [0].getLength ()) {
				nextBusStop = levelBusStops [0] [currentBusStopIndex];
			}

			return currentBusStop;
		}

		if (currentBusStopIndex < levelBusStops [currentLevel-1].getLength ()) {
			currentBusStop = levelBusStops [currentLevel-1] [currentBusStopIndex++];
		}

		if (currentBusStopIndex < levelBusStops [currentLevel-1].getLength ()) {
			nextBusStop = levelBusStops [currentLevel-1] [currentBusStopIndex];
		}

		return currentBusStop;
	}

	public bool isLastBusStop(int icurrentLevel) {
		
		// Answers from the latest getNextBusStop call; the argument is not consulted.
		return (nextBusStop == null);
	}

	public float getLevelTime(int icurrentLevel) {

		if (randomMission) {
			return levelTime [0];
		}
		return levelTime [icurrentLevel-1];
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
