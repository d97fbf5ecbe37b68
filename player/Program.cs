using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: does the part of Unity's player. Loads a scene, then reads one command a line from
/// standard input (a tap on a button on screen, a key, the driver's hands on the bus, waiting,
/// looking) and prints what happens.
/// </summary>
public static class Program {

	public static void Main(string[] args) {
		// Scenes must be registered before the first load, or load only prints that the scene is
		// not registered.
		Scenes.register();
		// Seeded from the tick count, so Random gives other values on each run.
		Engine.reset("playerprefs.txt", Environment.TickCount);
		command("load " + (args.Length > 0 ? args[0] : "MainMenu"));
		Engine.print("Scene " + Engine.sceneName + ". Commands: click BUTTON, press BUTTON, release BUTTON, key KEY, drive SPEED, turn DEGREES, goto OBJECT, wait SECONDS, load SCENE, look.");
		string line;
		// Ends at the end of input or once the game calls Application.Quit.
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			if (line.Trim().Length > 0) command(line.Trim());
		}
	}

	public static void command(string line) {
		// The line is trimmed and not empty, so w[0] exists; a missing argument throws
		// IndexOutOfRangeException, which is reported below.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try {
			switch (w[0]) {
				case "click": tap(w[1], b => b.onClick.Invoke()); break;
				case "press": tap(w[1], b => b.GetComponent<EventTrigger>()?.OnPointerDown(null)); break;
				case "release": tap(w[1], b => b.GetComponent<EventTrigger>()?.OnPointerUp(null)); break;
				// Input.GetKey sees the key only during the frame run here, as each frame clears
				// the held keys at its end.
				case "key": Engine.pressKey(Enum.Parse<KeyCode>(w[1], true)); frame(); break;
				// Sets the speed along the current heading in units per second; a negative number
				// drives backwards.
				case "drive": busBody().velocity = bus().forward * number(w[1]); break;
				case "turn": turn(number(w[1])); break;
				case "goto": place(w[1]); break;
				// Rounded to whole 0.02 s frames: wait 1 runs 50 frames, and wait 0.01 runs none.
				case "wait": Engine.run(number(w[1])); break;
				// LoadLevel only asks for the scene; it changes at the end of the next frame, and
				// frame then runs the new scene's first frame.
				case "load": Application.LoadLevel(w[1]); frame(); break;
				case "look": Engine.print(look()); break;
				default: Engine.print("Unknown command: " + w[0]); break;
			}
		} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidOperationException) {
			Engine.print("Cannot do that: " + line + " (" + e.Message + ")");
		}
	}

	static float number(string s) {
		// Invariant culture, so 1.5 parses the same under every system locale.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static GameObject find(string name) {
		GameObject g = GameObject.Find(name);
		if (g == null) throw new InvalidOperationException("no object " + name + " on screen");
		return g;
	}

	// The buttons on screen by the names look lists: ROW/BUTTON where a name repeats.
	static Dictionary<string, Button> buttons() {
		Button[] shown = Engine.liveObjects.Select(g => g.GetComponent<Button>()).Where(b => b != null).ToArray();
		// For example, the eight PurchaseButtons under rows Item1 to Item8 become
		// Item1/PurchaseButton and so on. Two equal names under parents of the same name make
		// ToDictionary throw ArgumentException.
		return shown.ToDictionary(b => shown.Count(o => o.name == b.name) > 1 ? b.transform.parent.name + "/" + b.name : b.name);
	}

	// A tap on a button on screen: runs what the scene wired to it, then lets one frame run.
	static void tap(string name, Action<Button> action) {
		if (!buttons().TryGetValue(name, out Button b)) throw new InvalidOperationException("no button " + name + " on screen");
		try {
			action(b);
		} catch (Exception e) {
			Engine.errors++;
			Engine.print("Exception: " + e.GetType().Name + ": " + e.Message);
		}
		frame();
	}

	// One frame; when it loaded a scene, that scene's first frame too, as Unity shows no scene before its Start.
	static void frame() {
		int loads = Engine.loads;
		Engine.update();
		if (Engine.loads != loads) Engine.update();
	}

	static Transform bus() {
		// The tag alone is not enough, because the body's colliders carry PlayerBus too. The bus
		// is the tagged object that also has a Rigidbody.
		GameObject g = Engine.liveObjects.FirstOrDefault(o => o.CompareTag("PlayerBus") && o.GetComponent<Rigidbody>() != null);
		if (g == null) throw new InvalidOperationException("no bus in this scene");
		return g.transform;
	}

	static Rigidbody busBody() {
		return bus().GetComponent<Rigidbody>();
	}

	static void turn(float degrees) {
		Quaternion q = Quaternion.Euler(0, degrees, 0);
		// The velocity turns with the bus, so the speed carries on along the new heading.
		bus().rotation = q * bus().rotation;
		busBody().velocity = q * busBody().velocity;
	}

	static void place(string name) {
		Transform target = find(name).transform;
		bus().position = target.position;
		// Stopped on arrival, so no old speed carries the bus past the target.
		busBody().velocity = Vector3.zero;
	}

	// The screen as a player sees it, plus the state a driver feels.
	public static string look() {
		StringBuilder s = new StringBuilder();
		// GameManager.ins tests false when it is absent or destroyed, so the menus print no state.
		string state = GameManager.ins ? ", state " + GameManager.ins.state : "";
		s.AppendLine("scene " + Engine.sceneName + state + ", time " + Time.time.ToString("F2", CultureInfo.InvariantCulture) + " s");
		GameObject[] live = Engine.liveObjects.ToArray();
		if (GameManager.ins && GameManager.ins.getBus() != null) {
			Transform b = GameManager.ins.getBus();
			s.AppendLine("bus at " + b.position + " heading " + b.eulerAngles.y.ToString("F0") + ", speed " + GameManager.ins.getSpeed().ToString("F1") + ", gear " + GameManager.ins.getGear());
		}
		s.AppendLine("texts: " + string.Join(" | ", live.Select(g => g.GetComponent<Text>()).Where(t => t != null && t.enabled && t.text.Length > 0).Select(t => t.name + " \"" + t.text.Replace("\n", " ") + "\"")));
		s.AppendLine("buttons: " + string.Join(", ", buttons().Keys));
		s.AppendLine("images: " + string.Join(", ", live.Where(g => g.GetComponent<Button>() == null && g.GetComponent<Image>() != null && g.GetComponent<Image>().enabled)
			.Select(g => g.transform.parent != null && g.transform.parent.GetComponent<Button>() != null ? g.transform.parent.name + "/" + g.name : g.name)));
		s.AppendLine("sounds: " + string.Join(", ", live.Select(g => g.GetComponent<AudioSource>()).Where(a => a != null && a.isPlaying).Select(a => a.name + " at volume " + a.volume.ToString("F2"))));
		s.AppendLine("lamps on: " + string.Join(", ", live.Select(g => g.GetComponent<MeshRenderer>()).Where(r => r != null && r.enabled && r.name.Contains("Lamp")).Select(r => r.name)));
		foreach (BusDoors d in live.Select(g => g.GetComponent<BusDoors>()).Where(d => d != null)) {
			s.AppendLine(d.openDirectionOut
				? "doors (outward): pivots at " + d.doorPivot1.localPosition + " and " + d.doorPivot2.localPosition
				: "doors (inward): pivots turned " + d.doorPivot1.localEulerAngles.y.ToString("F0") + " and " + d.doorPivot2.localEulerAngles.y.ToString("F0"));
		}
		// Each indicator sits under its stop, so the parent's name is the stop's name.
		string stops = string.Join(", ", live.Where(g => g.name == "BusStopIndicator").Select(g => g.transform.parent.name));
		if (stops.Length > 0) s.AppendLine("stops marked: " + stops + "; passengers standing: " + live.Count(g => g.name == "Passenger(Clone)"));
		foreach (TrafficLightsEU t in live.Select(g => g.GetComponent<TrafficLightsEU>()).Where(t => t != null)) {
			s.AppendLine(t.name + " at " + t.transform.position + ": " + (t.lightStatusRed() ? "red" : "green") + " for " + t.getTrafficLightsCounter().ToString("F0") + " s");
		}
		foreach (GameObject g in live) {
			AIMove m = g.GetComponent<AIMove>();
			AIMove_2 m2 = g.GetComponent<AIMove_2>();
			if (m != null || m2 != null) s.AppendLine("car " + g.name + " at " + g.transform.position + ", speed " + (m != null ? m.getSpeed() : m2.getSpeed()).ToString("F1"));
			if (g.GetComponent<AIPlane>() != null) s.AppendLine("plane at " + g.transform.position);
			if (g.name == "RearBody(Clone)") s.AppendLine("rear body turned " + Quaternion.Angle(g.transform.rotation, GameManager.ins.getBus().rotation).ToString("F0") + " from the front");
		}
		return s.ToString().TrimEnd();
	}
}
