/*
 * Looks up Map and Map/Drone once, collects the preset and panel scripts under Map into lists, and
 * later places the drone from a pose with angles in radians.
 */
using System.Collections.Generic;
using UnityEngine;

public class Map
{
	public GameObject mGOParent;
	public GameObject mGODrone;
	public List<MapPresetScript> mPresets;
	public List<MapPanelScript> mPanels;

	public void Init(App aApp)
	{
		Debug.Log("Map.Init");

		mGOParent = GameObject.Find("Map");
		mGODrone = GameObject.Find("Map/Drone");
		mPresets = new List<MapPresetScript>(mGOParent.transform.GetComponentsInChildren<MapPresetScript>());
		mPanels = new List<MapPanelScript>(mGOParent.transform.GetComponentsInChildren<MapPanelScript>());
	}

	// the angles arrive in radians
	public void SetDronePose(float aX, float aY, float aZ, float aRPY0, float aRPY1, float aRPY2)
	{
		mGODrone.transform.localPosition = new Vector3(aX, aY, aZ);
		// All three angles are scaled by Rad2Deg; for example, (0, 0, π/2) becomes (0, 0, 90)
		// degrees.
		mGODrone.transform.localEulerAngles = new Vector3(aRPY0, aRPY1, aRPY2) * Mathf.Rad2Deg;
	}
}
