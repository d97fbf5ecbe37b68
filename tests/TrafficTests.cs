using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TrafficTests : Play {

	static List<Transform> cars {
		get { return Engine.liveObjects.Where(g => g.GetComponent<AIMove>() != null || g.GetComponent<AIMove_2>() != null).Select(g => g.transform).ToList(); }
	}

	static float speed(Transform car) {
		AIMove m = car.GetComponent<AIMove>();
		return m != null ? m.getSpeed() : car.GetComponent<AIMove_2>().getSpeed();
	}

	// Puts the bus in the way of a car that drives on the road.
	void blockACar() {
		Transform car = cars.First(c => c.position.y < 1 && speed(c) > 10);
		bus.position = car.position + car.forward * 14;
		bus.rotation = car.rotation;
		type("wait 3");
		Assert.True(speed(car) < 1);
		Assert.True((bus.position - car.position).magnitude > 5);
	}

	// Through the red phase of the light no car passes it in its lane, and one waits before it.
	void carsWaitAtRedLight(Transform light) {
		TrafficLightsEU lights = light.GetComponent<TrafficLightsEU>();
		Assert.True(waitFor(() => lights.lightStatusRed(), 31));
		type("wait 1");
		float stopZ = light.position.z - 5;
		Dictionary<Transform, float> last = cars.ToDictionary(c => c, c => c.position.z);
		Dictionary<Transform, int> waited = cars.ToDictionary(c => c, c => 0);
		while (lights.lightStatusRed()) {
			Engine.update();
			foreach (Transform c in cars) {
				bool inLane = Mathf.Abs(c.position.x - light.position.x) < 8 && c.position.y < 1;
				Assert.False(inLane && last[c] < stopZ && c.position.z >= stopZ, c.name + " ran the red light");
				if (inLane && speed(c) < 0.5f && c.position.z < stopZ && c.position.z > stopZ - 30) waited[c]++;
				last[c] = c.position.z;
			}
		}
		Assert.Contains(waited.Values, frames => frames > 10 / Engine.step);
	}

	[Fact]
	public void aiMoveCarStopsForTheBus() {
		playLevel(1);
		type("wait 11");
		blockACar();
	}

	[Fact]
	public void aiMoveCarsWaitAtARedLight() {
		playLevel(1);
		type("wait 11", "goto TrafficLoop");
		carsWaitAtRedLight(find("TrafficLight2").transform);
	}

	[Fact]
	public void cityBlockCarsStopForTheBus() {
		PlayerPrefs.SetInt("levelUnlocked7", 1);
		PlayerPrefs.Save();
		playLevel(7);
		Assert.Equal(4, cars.Count);
		type("wait 3");
		blockACar();
	}

	[Fact]
	public void cityBlockCarsWaitAtARedLight() {
		PlayerPrefs.SetInt("levelUnlocked7", 1);
		PlayerPrefs.Save();
		playLevel(7);
		carsWaitAtRedLight(find("TrafficLight2").transform);
	}
}
