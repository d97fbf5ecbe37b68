/*
 * Holds one level's ordered bus stops and can fill itself with a random five-stop route.
 */
using UnityEngine;

[System.Serializable]
public class LevelBusStops {
	public Transform[] busStops;

	public Transform this[int index] {
		get { return busStops[index];}
		set { busStops[index] = value;}
	}

	public int getLength() {
		return busStops.Length;
	}

	public void initRandomMission() {

		busStops = new Transform[5];

		// The first stop is 1 to 76. Each later stop jumps 3 to 7 ahead and wraps to 1 past 76, so
		// 74 + 5 = 79 becomes 1.
		int r = Random.Range(1, 77);
		busStops[0] = GameObject.Find("BusStop"+r).transform;
		
		for (int i=1; i<5; i++) {
			r += Random.Range(3, 8);
			if (r > 76) {
				r = 1;
			}
			busStops[i] = GameObject.Find("BusStop"+r).transform;
		}
	}
}
