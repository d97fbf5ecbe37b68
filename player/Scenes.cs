using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's scenes, built in code as Unity's scene files would hold them: objects, components and
/// the fields and button OnClicks an inspector would set. Art is left out; lamps and indicators are
/// blank renderers.
/// </summary>
public static class Scenes {

	/// <summary>
	/// These names are the ones LoadLevel is called with; any other name only prints that it is not
	/// registered.
	/// </summary>
	public static void register() {
		Engine.registerScene("MainMenu", mainMenu);
		Engine.registerScene("VehicleSelect", vehicleSelect);
		Engine.registerScene("Level1", () => level(1));
		Engine.registerScene("Level2", () => level(2));
	}

	static GameObject obj(string name, Transform parent, Vector3 localPos, float yaw) {
		GameObject g = new GameObject(name);
		// A null parent leaves the object at the root, and positions are local to the parent.
		g.transform.SetParent(parent);
		g.transform.localPosition = localPos;
		g.transform.localRotation = Quaternion.Euler(0, yaw, 0);
		return g;
	}

	static GameObject obj(string name, Transform parent) {
		return obj(name, parent, Vector3.zero, 0);
	}

	static Text text(string name, Transform parent, string s) {
		Text t = obj(name, parent).AddComponent<Text>();
		t.text = s;
		return t;
	}

	static Image image(string name, Transform parent) {
		return obj(name, parent).AddComponent<Image>();
	}

	static Button button(string name, Transform parent) {
		Button b = obj(name, parent).AddComponent<Button>();
		// Every button carries an Image, as a UI button does. LevelButton.image takes it, and look
		// leaves these out of its image list.
		b.gameObject.AddComponent<Image>();
		return b;
	}

	// A button whose OnClick runs the call.
	static Button button(string name, Transform parent, UnityAction onClick) {
		Button b = button(name, parent);
		b.onClick.AddListener(onClick);
		return b;
	}

	// A held button: its EventTrigger runs down on pointer down and up on pointer up.
	static void heldButton(string name, Transform parent, UnityAction down, UnityAction up) {
		EventTrigger t = button(name, parent).gameObject.AddComponent<EventTrigger>();
		foreach ((EventTriggerType id, UnityAction call) in new[] { (EventTriggerType.PointerDown, down), (EventTriggerType.PointerUp, up) }) {
			EventTrigger.Entry entry = new EventTrigger.Entry { eventID = id };
			// The pointer data is dropped, since down and up take no arguments.
			entry.callback.AddListener(data => call());
			t.triggers.Add(entry);
		}
	}

	static Transform lamp(string name, Transform parent) {
		GameObject g = obj(name, parent);
		g.AddComponent<MeshRenderer>();
		return g.transform;
	}

	static SphereCollider collider(string name, Transform parent, Vector3 center, float radius, string tag, int layer) {
		GameObject g = obj(name, parent);
		g.tag = tag;
		g.layer = layer;
		SphereCollider c = g.AddComponent<SphereCollider>();
		c.center = center;
		c.radius = radius;
		return c;
	}

	static void mainMenu() {
		Transform canvas = obj("Canvas", null).transform;
		// Awake waits until the whole scene is built, so the fields set after AddComponent here
		// are already in place when it runs.
		MainMenuManager menu = obj("MainMenuManager", null).AddComponent<MainMenuManager>();
		button("PlayButton", canvas, menu.levelSelect);
		button("ResetButton", canvas, menu.resetGame);
		button("RateButton", canvas, menu.rateGame);
		button("LikeButton", canvas, menu.facebookLike);
		menu.loadingImage = image("LoadingImage", canvas);
	}

	static void vehicleSelect() {
		showcaseBus();
		Transform canvas = obj("Canvas", null).transform;

		LevelSelectManager levels = obj("LevelSelectManager", null).AddComponent<LevelSelectManager>();
		levels.loadingImage = image("LoadingImage", canvas);
		levels.randomMissionButton = button("RandomMissionButton", canvas, levels.loadRandomMission);
		button("FreeDrivingButton", canvas, levels.loadFreeDriving);
		button("BackButton", canvas, levels.loadVehicleSelect);
		for (int i = 1; i <= 12; i++) {
			// n copies i for the closure; capturing i would load level 13 from every button.
			// Buttons 1 to 6 load map 1, and 7 to 12 load map 2.
			int n = i;
			UnityAction load = n <= 6 ? () => levels.loadMap1Level(n) : () => levels.loadMap2Level(n);
			LevelButton level = button("Level_" + i, canvas, load).gameObject.AddComponent<LevelButton>();
			level.image = level.GetComponent<Image>();
			level.lockedImage = image("Lock", level.transform);
		}

		FeedbackWindow feedback = obj("FeedbackWindow", null).AddComponent<FeedbackWindow>();
		feedback.windowBackground = image("FeedbackBackground", canvas);
		feedback.acceptButton = button("FeedbackAcceptButton", feedback.windowBackground.transform, () => feedback.show(false));
		feedback.text = text("FeedbackText", feedback.windowBackground.transform, "");

		InAppWindow shop = obj("InAppWindow", null).AddComponent<InAppWindow>();
		InAppManager inApp = obj("InAppManager", null).AddComponent<InAppManager>();
		button("ShopButton", canvas, () => shop.show(true));
		Transform window = (shop.windowBackground = image("ShopBackground", canvas)).transform;
		shop.windowText = text("ShopText", window, "Shop");
		shop.backButton = button("ShopBackButton", window, () => shop.show(false));
		shop.titleText = text("ShopTitleText", window, "");
		shop.detailText = text("ShopDetailText", window, "");
		shop.loadingText = text("ShopLoadingText", window, "Loading products...");
		shop.responseText = text("ShopResponseText", window, "");
		shop.loadingImage = image("ShopLoadingImage", shop.loadingText.transform);
		string[] items = { "Remove Ads", "Bus #2", "Bus #3", "Bus #4", "Bus #5", "Bus #6", "Bus #7", "Bus #8" };
		shop.InAppItemPrefabs = new Transform[items.Length];
		for (int i = 0; i < items.Length; i++) {
			Transform row = image("Item" + (i + 1), window).transform;
			text("ItemTitle" + (i + 1), row, items[i]);
			// Row i+1 unlocks bus i+1, so the Bus #2 row passes 2; row 1 removes ads instead.
			int bus = i + 1;
			UnityAction purchase = bus == 1 ? inApp.purchaseItem_RemoveAds : () => inApp.purchaseItem_UnlockBus(bus);
			text("Text", button("PurchaseButton", row, purchase).transform, "");
			shop.InAppItemPrefabs[i] = row;
		}
		inApp.productsText = text("ProductsText", window, "");

		obj("VehicleSelectManager", null).AddComponent<VehicleSelectManager>();
		obj("GameManager", null).AddComponent<GameManager>();
	}

	static void showcaseBus() {
		GameObject bus = obj("ShowcaseBus", null);
		BusDoors doors = obj("Doors", bus.transform).AddComponent<BusDoors>();
		doors.doorPivot1 = obj("DoorPivot1", bus.transform, new Vector3(1.07f, 2.77f, 5.72f), 0).transform;
		doors.doorPivot2 = obj("DoorPivot2", bus.transform, new Vector3(1.07f, 2.77f, 4.77f), 0).transform;
		Transform blinkers = obj("Blinkers", bus.transform).transform;
		BusShowoff show = bus.AddComponent<BusShowoff>();
		show.doors = doors.transform;
		show.signalLampR = lamp("SignalLampR", blinkers);
		show.signalLampR2 = lamp("SignalLampR2", blinkers);
		show.signalLampL = lamp("SignalLampL", blinkers);
		show.signalLampL2 = lamp("SignalLampL2", blinkers);
		show.signalLampFrontL = lamp("SignalLampFrontL", blinkers);
		show.signalLampFrontR = lamp("SignalLampFrontR", blinkers);
		show.signalLampFrontL2 = lamp("SignalLampFrontL2", blinkers);
		show.signalLampFrontR2 = lamp("SignalLampFrontR2", blinkers);
	}

	// Level1 is map 1 with AIMove traffic; Level2 is map 2 with the articulated bus and city block traffic.
	static void level(int map) {
		Transform canvas = obj("Canvas", null).transform;
		obj("BusStopsText", canvas).AddComponent<Text>().gameObject.AddComponent<BusStopsText>();
		GameObject loading = obj("LoadingText", canvas);
		loading.AddComponent<Image>();
		text("Text", loading.transform, "");
		loading.AddComponent<LoadingText>();
		obj("FPSCounter", canvas).AddComponent<Text>().gameObject.AddComponent<FPSCounter>();
		obj("WarningText", canvas).AddComponent<Text>().gameObject.AddComponent<WarningTextManager>();
		BonusWindow bonus = obj("BonusWindow", null).AddComponent<BonusWindow>();
		bonus.windowBackground = image("BonusBackground", canvas);
		bonus.acceptButton = button("BonusAcceptButton", bonus.windowBackground.transform, () => bonus.show(false));
		bonus.oneTimeBonusButton = button("OneTimeBonusButton", bonus.windowBackground.transform, bonus.dontShowBonusAgain);
		bonus.text = text("BonusText", bonus.windowBackground.transform, "");

		Transform bus = playerBus(map == 2);
		// Found by the child names that playerBus gives.
		BusDoors doors = bus.FindChild("Doors").GetComponent<BusDoors>();
		button("OpenDoorsButton", canvas, () => doors.openCloseDoors(true));
		button("CloseDoorsButton", canvas, () => doors.openCloseDoors(false));
		Horn horn = bus.FindChild("Horn").GetComponent<Horn>();
		heldButton("HornButton", canvas, horn.startHorn, horn.stopHorn);

		// Stops stand beside the road north of the start, 100 apart.
		GameObject passenger = Engine.prefab(obj("Passenger", null));
		passenger.AddComponent<MeshRenderer>();
		// There are 77 slots, so a stop's number is its index. Slot 0 stays null, and stop i
		// stands at z = 100i, up to 7600.
		Transform[] stops = new Transform[77];
		for (int i = 1; i <= 76; i++) {
			GameObject stop = obj("BusStop" + i, null, new Vector3(8, 0, 100 * i), -90);
			BusStopManager manager = stop.AddComponent<BusStopManager>();
			manager.passengerModels = new Transform[] { passenger.transform };
			manager.minPassengers = 2;
			manager.maxPassengers = 4;
			manager.busStopName = "Stop " + i;
			lamp("BusStopIndicator", stop.transform);
			stops[i] = stop.transform;
		}

		// Level n serves 3 to 6 stops, starting at stop 6n-5.
		LevelManager levels = obj("LevelManager", null).AddComponent<LevelManager>();
		levels.levelCount = 12;
		levels.levelBusStops = new LevelBusStops[12];
		levels.levelImages = new Sprite[12];
		levels.levelStrings = new string[12];
		levels.levelTime = new float[12];
		for (int n = 1; n <= 12; n++) {
			// Level 1 takes 3 stops from stop 1 (1 to 3). Level 12 takes 3 + 11/3 = 6 stops from
			// stop 67 (67 to 72), within the 76 built. The time is 60 s plus 60 s per stop: 3
			// stops give 240 s, the 4 minutes the text names.
			int count = 3 + (n - 1) / 3, first = 6 * n - 5;
			List<Transform> route = new List<Transform>();
			for (int i = first; i < first + count; i++) route.Add(stops[i]);
			levels.levelBusStops[n - 1] = new LevelBusStops { busStops = route.ToArray() };
			levels.levelTime[n - 1] = 60 + 60 * count;
			// Every stop but the last is a pickup: level 1 reads BusStop1 to BusStop2, then
			// BusStop3.
			levels.levelStrings[n - 1] = "Level " + n + ": pick up the passengers at BusStop" + first + " to BusStop" + (first + count - 2)
				+ " and take them to the last stop, BusStop" + (first + count - 1) + ", within " + (1 + count) + " minutes.";
		}

		obj("GameManager", null).AddComponent<GameManager>().bus = bus;
		obj("AdsController", null).AddComponent<AdsController>();
		obj("AIPlane", null, new Vector3(-600, 150, 300), 90).AddComponent<AIPlane>();

		// A light on the bus's road between the start and the first stop.
		trafficLight("TrafficLight1", null, new Vector3(0, 0, 50), 0, false);
		if (map == 1) aiMoveTraffic(); else cityBlock();
	}

	// The light faces the traffic that drives in its forward direction and spans both its lanes;
	// Front stands at the kerb.
	static void trafficLight(string name, Transform parent, Vector3 pos, float yaw, bool red) {
		GameObject light = obj(name, parent, pos, yaw);
		TrafficLightsEU lights = light.AddComponent<TrafficLightsEU>();
		lights.red = red;
		SphereCollider trigger = collider("LightViolation", light.transform, new Vector3(0, 1.5f, 0), 5, "LightViolation", 13);
		trigger.isTrigger = true;
		trigger.gameObject.AddComponent<LightViolation>();
		obj("Front", trigger.transform, new Vector3(-8, 1.5f, 0), 180);
	}

	static Transform playerBus(bool articulated) {
		GameObject bus = obj("Bus", null);
		bus.tag = "PlayerBus";
		bus.layer = 8;
		Rigidbody rb = bus.AddComponent<Rigidbody>();
		Transform body = obj("Body", bus.transform).transform;
		collider("bodyFront", body, new Vector3(0, 1.5f, 3), 2.5f, "PlayerBus", 8);
		collider("bodyRear", body, new Vector3(0, 1.5f, -3), 2.5f, "PlayerBus", 8);
		obj("LoadingPos", bus.transform, new Vector3(1.5f, 0, 4), 90);
		obj("UnloadingPos", bus.transform, new Vector3(1.5f, 0, -2), 90);

		BusDoors doors = obj("Doors", bus.transform).AddComponent<BusDoors>();
		doors.openDirectionOut = articulated;
		// The articulated bus takes its pivots from the door's own start fields, read right after
		// AddComponent, so they hold BusDoors' initial values. The other bus uses fixed points.
		Vector3 pivot1 = articulated ? new Vector3(doors.door1Start_X, doors.door1Start_Y, doors.door1Start_Z) : new Vector3(1.2f, 1.4f, 5);
		Vector3 pivot2 = articulated ? new Vector3(doors.door2Start_X, doors.door2Start_Y, doors.door2Start_Z) : new Vector3(1.2f, 1.4f, 3);
		doors.doorPivot1 = obj("DoorPivot1", bus.transform, pivot1, 0).transform;
		doors.doorPivot2 = obj("DoorPivot2", bus.transform, pivot2, 0).transform;

		GameObject horn = obj("Horn", bus.transform);
		horn.AddComponent<AudioSource>();
		horn.AddComponent<Horn>();

		if (articulated) {
			Transform blinkers = obj("Blinkers", bus.transform).transform;
			foreach (string n in new[] { "BrakeLampL", "BrakeLampR", "SignalLampL", "SignalLampR", "BrakeLampL2", "BrakeLampR2", "SignalLampL2", "SignalLampR2", "ReverseLampL", "ReverseLampR" }) {
				lamp(n, blinkers);
			}
			// The rear body is a prefab, so it is live only once copied, and then look shows it as
			// RearBody(Clone).
			GameObject rear = Engine.prefab(obj("RearBody", null));
			rear.AddComponent<Rigidbody>();
			ArticulatedBus articulation = bus.AddComponent<ArticulatedBus>();
			articulation.rb = rb;
			articulation.rearBodyPrefab = rear.transform;
			articulation.rearBodyPosition = obj("RearBodyPosition", bus.transform, new Vector3(0, 0, -7), 0).transform;
		}
		return bus.transform;
	}

	// Waypoints round a 200 by 200 block, 50 apart, driven anticlockwise; yaw faces the next one.
	static Transform[] loop(Transform parent, Vector3 corner, float side, int perSide) {
		Vector3[] dirs = { Vector3.right, Vector3.forward, -Vector3.right, -Vector3.forward };
		float[] yaws = { 90, 0, 270, 180 };
		Transform[] points = new Transform[perSide * 4];
		Vector3 p = corner;
		for (int i = 0; i < points.Length; i++) {
			// corner is in world space. Subtracting the parent's position gives local positions
			// only because no parent here is rotated or scaled.
			points[i] = obj("WP" + (i + 1), parent, p - parent.position, yaws[i / perSide]).transform;
			// i/perSide picks the side: points 0 to 3 lie on the first side, and 4 to 7 on the
			// second.
			p += dirs[i / perSide] * (side / perSide);
		}
		return points;
	}

	// Map 1: AIMove cars on a loop far enough from the start that they may appear (over 1300 away
	// while parked at height 1000) and near enough to drive (within 1500).
	static void aiMoveTraffic() {
		Transform block = obj("TrafficLoop", null, new Vector3(1100, 0, 0), 0).transform;
		Transform[] points = loop(block, new Vector3(1000, 0, -100), 200, 4);
		// WP7 lands at (1200, 0, 0), on the side driven north, 20 short of TrafficLight2 at (1206,
		// 0, 20).
		points[6].gameObject.tag = "WaitTrafficLight";
		trafficLight("TrafficLight2", block, new Vector3(106, 0, 20), 0, false);
		for (int i = 1; i <= 4; i++) {
			GameObject car = obj("Car" + i, null);
			obj("FrontPos", car.transform, new Vector3(0, 0, 2.5f), 0);
			collider("collider", obj("Body", car.transform).transform, new Vector3(0, 1, 0), 2, "AICar", 12);
			AIMove move = car.AddComponent<AIMove>();
			// All four cars share one waypoint array.
			move.wayPoints = points;
			move.speed = 10;
			car.AddComponent<AICollision>();
		}
	}

	// Map 2: a city block whose manager spawns AIMove_2 cars from a prefab on its waypoints.
	static void cityBlock() {
		GameObject block = obj("CityBlock", null, new Vector3(400, 0, 0), 0);
		Transform waypoints = obj("waypoints", block.transform).transform;
		foreach (Transform p in loop(waypoints, new Vector3(300, 0, -100), 200, 4)) {
			SphereCollider c = p.gameObject.AddComponent<SphereCollider>();
			c.radius = 1;
			p.gameObject.layer = 10;
		}
		// This is the same loop shifted: corner (300, 0, -100) puts the north side at x = 500,
		// with WP7 at (500, 0, 0), 20 short of this light at (505, 0, 20).
		trafficLight("TrafficLight2", block.transform, new Vector3(105, 0, 20), 0, false);

		// Kept out of the scene, so only copies of it are live and listed by look.
		GameObject car = Engine.prefab(obj("Car", null));
		obj("FrontPos", car.transform, new Vector3(0, 0, 2), 0);
		collider("collider", obj("Body", car.transform).transform, new Vector3(0, 1, 0), 3.5f, "AICar", 12);
		car.AddComponent<AIMove_2>().speed = 15;
		car.AddComponent<AICollision_2>();

		CityBlockManager manager = block.AddComponent<CityBlockManager>();
		manager.aiVehiclePrefabs = new Transform[] { car.transform };
		manager.numVehicles = 4;
		manager.leftLaneDist = 3;
		manager.rightLaneDist = 7;
		manager.AI_randomWaypoints = false;
	}
}
