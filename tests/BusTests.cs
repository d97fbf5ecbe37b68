using UnityEngine;
using Xunit;

/// <summary>
/// These tests check bus behaviour in levels one and seven: doors that swing on map one and slide
/// on map two, the horn fade, the trailer lock of the articulated bus, the red-light warning, and
/// the plane and frame counter. Level seven is unlocked through PlayerPrefs before each play, since
/// playLevel clicks its level button.
/// </summary>
public class BusTests : Play {

	[Fact]
	public void doorsOpenInwardOnMapOneAndOutwardOnMapTwo() {
		playLevel(1);
		BusDoors doors = find("Doors").GetComponent<BusDoors>();
		type("click OpenDoorsButton", "wait 3");
		// Door one swings to 80..90 degrees. Door two swings the other way, read as 270..280
		// because the angle wraps into 0..360.
		Assert.InRange(doors.doorPivot1.localEulerAngles.y, 80, 90);
		Assert.InRange(doors.doorPivot2.localEulerAngles.y, 270, 280);
		type("click CloseDoorsButton", "wait 5");
		// Closed, each pivot is back within 5 degrees of zero, door two approaching from just
		// below 360.
		Assert.True(doors.doorPivot1.localEulerAngles.y < 5);
		Assert.True(doors.doorPivot2.localEulerAngles.y > 355);

		PlayerPrefs.SetInt("levelUnlocked7", 1);
		PlayerPrefs.Save();
		playLevel(7);
		doors = find("Doors").GetComponent<BusDoors>();
		type("click OpenDoorsButton", "wait 4");
		// On map two the pivots slide rather than turn. Each reaches its max X or Z to one decimal
		// while Y stays at its start.
		Assert.Equal(doors.door1Max_X, doors.doorPivot1.localPosition.x, 1);
		Assert.Equal(doors.door1Max_Z, doors.doorPivot1.localPosition.z, 1);
		Assert.Equal(doors.door2Max_Z, doors.doorPivot2.localPosition.z, 1);
		Assert.Equal(doors.door1Start_Y, doors.doorPivot1.localPosition.y, 3);
		type("click CloseDoorsButton", "wait 6");
		Assert.Equal(doors.door1Start_Z, doors.doorPivot1.localPosition.z, 1);
		Assert.Equal(doors.door1Start_X, doors.doorPivot1.localPosition.x, 1);
	}

	[Fact]
	public void hornPlaysAndFadesOut() {
		playLevel(1);
		AudioSource horn = find("Horn").GetComponent<AudioSource>();
		type("press HornButton");
		Assert.True(horn.isPlaying);
		// Volume is full while the button is held. After release it is partway down at 0.1 s and
		// reaches zero by 0.4 s.
		Assert.Equal(1, horn.volume);
		type("release HornButton", "wait 0.1");
		Assert.InRange(horn.volume, 0.1f, 0.9f);
		type("wait 0.3");
		Assert.Equal(0, horn.volume);
	}

	[Fact]
	public void jackKnifedArticulatedBusBrakesWithTrailerLock() {
		PlayerPrefs.SetInt("levelUnlocked7", 1);
		PlayerPrefs.Save();
		playLevel(7);
		// At walking speed the rear may swing any way.
		type("drive 3", "wait 0.5", "turn 80", "wait 1");
		Assert.Equal("", text("WarningText"));
		// Speed stays at the commanded 3 after an 80-degree turn, because no lock fires.
		Assert.Equal(3, GameManager.ins.getSpeed(), 2);

		playLevel(7);
		type("drive 10", "wait 0.5", "turn 60", "wait 0.5");
		Assert.Equal("", text("WarningText"));
		// The extra 30 degrees makes 90 in all at speed 10. That sets off the lock, which brings
		// the bus to a stop within a second.
		type("turn 30", "wait 0.1");
		Assert.Equal("Trailer lock!", text("WarningText"));
		type("wait 1");
		Assert.Equal(0, GameManager.ins.getSpeed(), 2);

		// Backing up, the lock comes at 50 degrees.
		playLevel(7);
		type("drive -10", "wait 0.5", "turn 55", "wait 0.1");
		// Reversing, a 55-degree turn already passes the 50-degree limit, and the gear reads 0.
		Assert.Equal(0, GameManager.ins.getGear());
		Assert.Equal("Trailer lock!", text("WarningText"));
	}

	[Fact]
	public void crossingARedLightWarnsAndAGreenOneDoesNot() {
		playLevel(1);
		TrafficLightsEU light = find("TrafficLight1").GetComponent<TrafficLightsEU>();
		Assert.False(light.lightStatusRed());
		type("drive 10", "wait 7");
		// The light is not red at start, so 7 s at speed 10 carries the bus past z 60 with no
		// warning.
		Assert.True(bus.position.z > 60);
		Assert.Equal("", text("WarningText"));

		playLevel(1);
		// Waits up to 31 s for red, then drives through it.
		Assert.True(waitFor(() => find("TrafficLight1").GetComponent<TrafficLightsEU>().lightStatusRed(), 31));
		type("drive 10", "wait 6");
		Assert.Equal("You ran a red light!", text("WarningText"));
	}

	[Fact]
	public void planeFliesAndFpsCounterShowsTheFrameRate() {
		playLevel(1);
		Vector3 start = find("AIPlane").transform.position;
		type("wait 2");
		// The plane covers 60 units in 2 s, 30 per second, and the counter shows exactly 50.00.
		Assert.Equal(60, (find("AIPlane").transform.position - start).magnitude, 1);
		Assert.Equal("50.00", text("FPSCounter"));
	}
}
