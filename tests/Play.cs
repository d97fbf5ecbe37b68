using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the player does, with empty prefs, a fixed seed and an unpaid store,
/// types the player's commands and fails on any exception the scripts throw.
/// </summary>
public abstract class Play : IDisposable {

	protected readonly string prefs = Path.GetTempFileName();

	protected Play() {
		Scenes.register();
		Engine.printer = line => { };
		AndroidInAppPurchaseManager.resetForTest();
		restart("MainMenu");
	}

	// A new run of the game on the same saved prefs.
	protected void restart(string scene) {
		Engine.reset(prefs, 1);
		Engine.loadScene(scene);
		Engine.update();
	}

	public void Dispose() {
		File.Delete(prefs);
		Assert.Equal(0, Engine.errors);
	}

	protected void type(params string[] commands) {
		foreach (string c in commands) Program.command(c);
	}

	// From level select into a level, its briefing closed.
	protected void playLevel(int level) {
		restart("VehicleSelect");
		type("click Level_" + level, "click BonusAcceptButton");
	}

	protected void serve(string stop) {
		type("goto " + stop, "click OpenDoorsButton", "wait 8", "click CloseDoorsButton", "wait 2");
	}

	// Runs frames until the condition holds; false if it never did within the time.
	protected static bool waitFor(Func<bool> condition, float seconds) {
		for (int i = 0; i < seconds / Engine.step; i++) {
			if (condition()) return true;
			Engine.update();
		}
		return condition();
	}

	protected static GameObject find(string name) {
		return GameObject.Find(name);
	}

	protected static string text(string name) {
		return find(name).GetComponent<Text>().text;
	}

	protected static bool shown(string name) {
		return find(name) != null;
	}

	protected static bool said(string line) {
		return Engine.output.Any(l => l.Contains(line));
	}

	protected static Transform bus {
		get { return GameManager.ins.getBus(); }
	}

	protected static int count(string name) {
		return Engine.liveObjects.Count(g => g.name == name);
	}
}
