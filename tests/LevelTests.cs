using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// These tests play levels through the menu and check level flow: stop counts, boarding and
/// unloading texts, which stop may serve the bus, the time limit, the random and free-driving
/// modes, and the briefing's one-time bonus. Progress persists in the shared prefs file across
/// restart, which is how unlocks and a used bonus show on a second run.
/// </summary>
public class LevelTests : Play {

	/// <summary>
	/// The caption is the child named Text under LoadingText. Its enabled flag tells whether the
	/// message shows.
	/// </summary>
	static Text loadingText {
		get { return find("LoadingText").transform.FindChild("Text").GetComponent<Text>(); }
	}

	[Fact]
	public void routeBoardsEachStopAndTheLastStopCompletesTheLevel() {
		playLevel(1);
		Assert.Equal("1/3", text("BusStopsText"));
		int waiting = count("Passenger(Clone)");
		// The first stop's crowd is random under the fixed seed, expected at 2 to 4 clones.
		Assert.InRange(waiting, 2, 4);

		type("goto BusStop1", "click OpenDoorsButton", "wait 3");
		Assert.True(loadingText.enabled);
		Assert.Equal("Loading Passengers...", loadingText.text);
		// Three seconds after the doors open some passengers have boarded, so fewer clones remain.
		Assert.True(count("Passenger(Clone)") < waiting);
		type("wait 5", "click CloseDoorsButton", "wait 2");
		Assert.Equal("2/3", text("BusStopsText"));
		// Closing the doors advances the counter to 2/3 and hides the message.
		Assert.False(loadingText.enabled);

		serve("BusStop2");
		Assert.Equal("3/3", text("BusStopsText"));
		// The last stop has nobody waiting: it only unloads.
		Assert.True(find("BusStop3").transform.FindChild("BusStopIndicator").gameObject.activeSelf);
		Assert.DoesNotContain(Engine.liveObjects, g => g.name == "Passenger(Clone)" && (g.transform.position - find("BusStop3").transform.position).magnitude < 10);

		type("goto BusStop3", "click OpenDoorsButton", "wait 2.5");
		Assert.Equal("Last stop.\nUnloading Passengers...", loadingText.text);
		// Unloading ends the level within 10 s, and unloaded passengers appear as clones again.
		Assert.True(waitFor(() => GameManager.ins.state == GameManager.State.Idle, 10));
		Assert.Equal("Level completed!", text("WarningText"));
		Assert.True(count("Passenger(Clone)") > 0);

		restart("VehicleSelect");
		// Completing level one unlocks level two but not level three.
		Assert.False(find("Level_2").GetComponent<LevelButton>().lockedImage.gameObject.activeSelf);
		Assert.True(find("Level_3").GetComponent<LevelButton>().lockedImage.gameObject.activeSelf);
	}

	[Fact]
	public void onlyTheCurrentStopServesAStandingBusAndOnlyOnce() {
		playLevel(1);
		// Driving past with the doors open serves nothing.
		type("click OpenDoorsButton", "wait 3", "drive 10", "wait 11");
		Assert.True(bus.position.z > 105);
		Assert.False(loadingText.enabled);
		// Even standing at BusStop2 with the doors open does nothing, since BusStop1 is still
		// current at 1/3.
		type("goto BusStop2", "wait 3");
		Assert.False(loadingText.enabled);
		type("click CloseDoorsButton", "wait 2");

		serve("BusStop1");
		Assert.Equal("2/3", text("BusStopsText"));
		// Returning to an already served stop neither loads passengers nor advances the counter.
		type("goto BusStop1", "click OpenDoorsButton", "wait 3");
		Assert.False(loadingText.enabled);
		Assert.Equal("2/3", text("BusStopsText"));
	}

	[Fact]
	public void timeRunningOutEndsTheLevelButNotDuringTheBriefing() {
		restart("VehicleSelect");
		// 300 s in the briefing leaves the state Ready, so the timer does not run before
		// BonusAcceptButton.
		type("click Level_1", "wait 300");
		Assert.Equal(GameManager.State.Ready, GameManager.ins.state);

		// Unloading at the last stop begins just before the limit.
		type("click BonusAcceptButton");
		serve("BusStop1");
		serve("BusStop2");
		// Each serve waits 10 s, so with the 215 s wait and 2.5 s at the door about 237.5 s have
		// passed. The level is still Running and must time out within 3 s while unloading.
		type("wait 215", "goto BusStop3", "click OpenDoorsButton", "wait 2.5");
		Assert.Equal(GameManager.State.Running, GameManager.ins.state);
		Assert.True(waitFor(() => GameManager.ins.state == GameManager.State.Idle, 3));
		Assert.Equal("Time is up!", text("WarningText"));
		Assert.True(loadingText.enabled);
		Assert.True(said("[ad] smart banner shown at the bottom"));
		Assert.True(said("[ad] interstitial shown"));

		type("wait 10");
		// The loading text goes within 10 s. The time-out leaves the level uncompleted and
		// levelUnlocked2 unset.
		Assert.False(loadingText.enabled);
		Assert.NotEqual("Level completed!", text("WarningText"));
		Assert.Equal(0, PlayerPrefs.GetInt("levelUnlocked2", 0));
	}

	[Fact]
	public void randomMissionRunsFiveRandomStopsWithItsOwnBriefing() {
		PlayerPrefs.SetInt("levelUnlocked10", 1);
		PlayerPrefs.Save();
		restart("VehicleSelect");
		type("click RandomMissionButton");
		// The random mission runs in the Level1 scene, with five stops and its own briefing.
		Assert.Equal("Level1", Engine.sceneName);
		Assert.StartsWith("Being a Spare Driver", text("BonusText"));
		Assert.Equal("1/5", text("BusStopsText"));

		type("click BonusAcceptButton");
		Transform[] route = LevelManager.ins.levelBusStops[0].busStops;
		// All five stops on the route differ. The first four are served and the fifth completes
		// the level.
		Assert.Equal(5, route.Select(t => t.name).Distinct().Count());
		foreach (Transform stop in route.Take(4)) serve(stop.name);
		type("goto " + route[4].name, "click OpenDoorsButton");
		Assert.True(waitFor(() => GameManager.ins.state == GameManager.State.Idle, 15));
		Assert.Equal("Level completed!", text("WarningText"));
	}

	[Fact]
	public void freeDrivingHasNoRouteAndNoBriefing() {
		restart("VehicleSelect");
		type("click FreeDrivingButton");
		Assert.Equal("Level1", Engine.sceneName);
		// Free driving skips the briefing and starts Running, with no stop indicators.
		Assert.Equal(GameManager.State.Running, GameManager.ins.state);
		Assert.False(shown("BonusBackground"));
		Assert.Equal(0, count("BusStopIndicator"));
	}

	[Fact]
	public void bonusWindowOneTimeButtonGoesForGood() {
		restart("VehicleSelect");
		type("click Level_1");
		Assert.True(shown("OneTimeBonusButton"));
		// Taking the bonus closes the briefing and starts the level. After a restart the briefing
		// returns without that button.
		type("click OneTimeBonusButton");
		Assert.False(shown("BonusBackground"));
		Assert.Equal(GameManager.State.Running, GameManager.ins.state);

		restart("VehicleSelect");
		type("click Level_1");
		Assert.True(shown("BonusBackground"));
		Assert.False(shown("OneTimeBonusButton"));
	}
}
