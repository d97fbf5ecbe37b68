using UnityEngine;
using Xunit;

/// <summary>
/// These tests drive the main menu and level select: reset and play, the rate, like and Escape
/// actions, locked and unlocked level buttons, the random mission button that appears once level
/// ten is unlocked, Escape leaving the shop, and the animated showcase bus.
/// </summary>
public class MenuTests : Play {

	/// <summary>
	/// A level counts as locked when its button's locked image is active.
	/// </summary>
	static bool locked(int level) {
		return find("Level_" + level).GetComponent<LevelButton>().lockedImage.gameObject.activeSelf;
	}

	[Fact]
	public void playOpensLevelSelectAndResetClearsProgress() {
		PlayerPrefs.SetInt("levelUnlocked3", 1);
		PlayerPrefs.SetInt("vehicleUnlocked2", 1);
		PlayerPrefs.Save();
		restart("MainMenu");
		// Reset clears the prefs set above, so only level one stays open and vehicle 2 is locked
		// again.
		type("click ResetButton", "click PlayButton");
		Assert.Equal("VehicleSelect", Engine.sceneName);
		Assert.False(locked(1));
		Assert.True(locked(3));
		Assert.True(VehicleSelectManager.ins.vehicleLocked(2));
	}

	[Fact]
	public void rateLikeAndEscapeLeaveTheMenu() {
		// This runs in the MainMenu scene that the Play constructor loads. The links are checked
		// as OpenURL lines in the output, and Escape sets Engine.quit.
		type("click RateButton", "click LikeButton");
		Assert.True(said("OpenURL market://details?id=com.lorravel.citybusdriver"));
		Assert.True(said("OpenURL fb://profile/"));
		type("key Escape");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void levelSelectRefusesLockedLevelsAndLoadsUnlockedOnes() {
		type("click PlayButton");
		Assert.False(locked(1));
		Assert.True(locked(2));
		// A locked level's button keeps the scene at VehicleSelect.
		type("click Level_2");
		Assert.Equal("VehicleSelect", Engine.sceneName);

		PlayerPrefs.SetInt("levelUnlocked7", 1);
		PlayerPrefs.Save();
		restart("VehicleSelect");
		Assert.False(locked(7));
		type("click Level_7");
		// Level 7 loads the Level2 scene with BusStop37's indicator active.
		Assert.Equal("Level2", Engine.sceneName);
		Assert.StartsWith("Level 7:", text("BonusText"));
		Assert.True(find("BusStop37").transform.FindChild("BusStopIndicator").gameObject.activeSelf);
	}

	[Fact]
	public void randomMissionUnlocksWithLevelTenAndItsNoticeShowsOnce() {
		restart("VehicleSelect");
		// A tap on the hidden button reaches nothing.
		type("click RandomMissionButton");
		// The engine reports a click on an object not on screen instead of failing.
		Assert.True(said("no button RandomMissionButton on screen"));
		Assert.Equal("VehicleSelect", Engine.sceneName);
		PlayerPrefs.SetInt("levelUnlocked10", 1);
		PlayerPrefs.Save();

		restart("VehicleSelect");
		Assert.True(shown("RandomMissionButton"));
		// The notice shows on the first run after the unlock. Once accepted, it stays hidden on
		// later runs.
		Assert.Equal("Spare Driver mod is activated.", text("FeedbackText"));
		type("click FeedbackAcceptButton");
		Assert.False(shown("FeedbackBackground"));

		restart("VehicleSelect");
		Assert.True(shown("RandomMissionButton"));
		Assert.False(shown("FeedbackBackground"));
	}

	[Fact]
	public void escapeInLevelSelectReloadsIt() {
		restart("VehicleSelect");
		type("click ShopButton");
		Assert.True(shown("ShopBackground"));
		type("key Escape");
		Assert.False(shown("ShopBackground"));
	}

	[Fact]
	public void showcaseBusBlinksAndTogglesItsDoors() {
		restart("VehicleSelect");
		Transform lamp = find("SignalLampL").transform;
		bool before = lamp.GetComponent<MeshRenderer>().enabled;
		type("wait 0.36");
		// The signal lamp toggles within 0.36 s. The doors are open after 3 s more and shut again
		// within 10.
		Assert.NotEqual(before, lamp.GetComponent<MeshRenderer>().enabled);
		type("wait 3");
		Assert.True(find("DoorPivot1").transform.localEulerAngles.y > 80);
		type("wait 10");
		Assert.True(find("DoorPivot1").transform.localEulerAngles.y < 10);
	}
}
