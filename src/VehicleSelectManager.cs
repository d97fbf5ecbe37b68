using UnityEngine;

/// <summary>
/// Keeps which buses are unlocked; slot i is bus #(i+1).
/// </summary>
public class VehicleSelectManager : MonoBehaviour {

	public static VehicleSelectManager ins;

	void Awake () {
		ins = this;
	}

	public void unLockVehicle(int i){
		PlayerPrefs.SetInt("vehicleUnlocked" + i, 1);
		PlayerPrefs.Save();
	}

	public bool vehicleLocked(int i){
		return PlayerPrefs.GetInt("vehicleUnlocked" + i, 0) == 0;
	}
}
