using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests check the AI traffic: cars stop behind a bus placed in their way, wait at red lights
/// without crossing the stop line, and AIMove placement finishes even when every start spot is
/// taken. The cars list is rebuilt from live objects on each use, covering both AIMove and
/// AIMove_2.
/// </summary>
public class TrafficTests : Play {

	static List<Transform> cars {
		get { return Engine.liveObjects.Where(g => g.GetComponent<AIMove>() != null || g.GetComponent<AIMove_2>() != null).Select(g => g.transform).ToList(); }
	}

	static float speed(Transform car) {
		AIMove m = car.GetComponent<AIMove>();
		// A car without AIMove must carry AIMove_2, since cars returns only such objects.
		return m != null ? m.getSpeed() : car.GetComponent<AIMove_2>().getSpeed();
	}

	// Puts the bus in the way of a car that drives on the road.
	void blockACar() {
		// Picks a car at ground height, below 1, moving faster than 10. The bus is put 14 units
		// ahead of it, facing the same way.
		Transform car = cars.First(c => c.position.y < 1 && speed(c) > 10);
		bus.position = car.position + car.forward * 14;
		bus.rotation = car.rotation;
		type("wait 3");
		Assert.True(speed(car) < 1);
		// After 3 s the car stands with more than 5 units to spare.
		Assert.True((bus.position - car.position).magnitude > 5);
	}

	// Through the red phase of the light no car passes it in its lane, and one waits before it.
	void carsWaitAtRedLight(Transform light) {
		TrafficLightsEU lights = light.GetComponent<TrafficLightsEU>();
		Assert.True(waitFor(() => lights.lightStatusRed(), 31));
		type("wait 1");
		// The stop line lies 5 units before the light along z. A lane is within 8 units of the
		// light in x.
		float stopZ = light.position.z - 5;
		Dictionary<Transform, float> last = cars.ToDictionary(c => c, c => c.position.z);
		Dictionary<Transform, int> waited = cars.ToDictionary(c => c, c => 0);
		while (lights.lightStatusRed()) {
			Engine.update();
			foreach (Transform c in cars) {
				bool inLane = Mathf.Abs(c.position.x - light.position.x) < 8 && c.position.y < 1;
				// A crossing is one frame going from below the line to on or past it, so a car
				// already beyond the line when red began does not count.
				Assert.False(inLane && last[c] < stopZ && c.position.z >= stopZ, c.name + " ran the red light");
				if (inLane && speed(c) < 0.5f && c.position.z < stopZ && c.position.z > stopZ - 30) waited[c]++;
				last[c] = c.position.z;
			}
		}
		// At least one car must wait within 30 units before the line for more than 10 seconds of
		// frames.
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

	// A car standing still, its collider two levels below its root as in the scenes.
	static GameObject parkedCar(Vector3 position) {
		GameObject car = new GameObject("ParkedCar");
		GameObject c = new GameObject("collider") { tag = "AICar", layer = 12 };
		c.transform.SetParent(new GameObject("Body").transform);
		c.transform.parent.SetParent(car.transform);
		c.AddComponent<SphereCollider>().radius = 10;
		// Moving the root after parenting carries the whole chain, since SetParent kept each
		// child's world pose.
		car.transform.position = position;
		return car;
	}

	static bool standsAt(Transform car, float x, float z) {
		return Mathf.Abs(car.position.x - x) < 8 && Mathf.Abs(car.position.z - z) < 5 && speed(car) < 1;
	}

	[Fact]
	public async Task aiMoveCarsArePlacedOnAFullLoopAndPassLightsAtItsEnds() {
		Engine.loadScene("Level1");
		AIMove reverseCar = find("Car2").GetComponent<AIMove>();
		reverseCar.reverse = true;
		Transform[] points = reverseCar.wayPoints;
		// Every spot a car could start from is taken.
		List<GameObject> parked = new List<GameObject>();
		// Three cars per waypoint, at 0, 40 and 55 units behind it along its forward.
		foreach (Transform p in points) foreach (float back in new[] { 0f, 40f, 55f }) parked.Add(parkedCar(p.position - p.forward * back));
		// The first update places the cars. Running it on a task with a 5 s timeout makes a
		// placement that never ends fail the test instead of hanging it.
		Task place = Task.Run(Engine.update);
		Assert.Same(place, await Task.WhenAny(place, Task.Delay(5000)));
		// The parked cars are removed before the briefing is accepted, so traffic can move.
		parked.ForEach(Object.Destroy);

		// Lights wait at the last waypoint going forward and at the first in reverse.
		points[15].gameObject.tag = "WaitTrafficLight";
		points[0].gameObject.tag = "WaitTrafficLightReverse";
		type("click BonusAcceptButton");
		Transform[] forwardCars = cars.Where(c => !c.GetComponent<AIMove>().reverse).ToArray();
		// Up to 150 s each for a forward car to stand near 995, -52 and for the reverse car to
		// stand near 998, -94.
		Assert.True(waitFor(() => forwardCars.Any(c => standsAt(c, 995, -52)), 150));
		Assert.True(waitFor(() => standsAt(reverseCar.transform, 998, -94), 150));
		type("wait 20");
		Assert.Equal(0, Engine.errors);
		// 20 s later the reverse car has moved on, so its light let it pass.
		Assert.False(standsAt(reverseCar.transform, 998, -94));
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
