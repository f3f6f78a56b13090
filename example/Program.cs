/*
 * Builds a tree of named objects from slash-separated paths, then hands standard input to
 * Player.Run. Make keeps each object it creates in mObjects under its full path, which is how a
 * later path finds its parent, and it makes a missing parent first by calling itself. BuildScene
 * empties that table first, so each build looks up paths only among its own objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The host's part in place of a Unity scene: builds every object that the app's scripts look up,
// then runs the stand-in engine's console player on the commands typed.
public class Program
{
	static readonly Dictionary<string, GameObject> mObjects = new Dictionary<string, GameObject>();

	/// <summary>
	/// Returns the object at aPath with the listed components. Any ancestor path not yet in
	/// mObjects is made first by recursion, as a bare object with just a transform.
	/// </summary>
	static GameObject Make(string aPath, params Type[] aComponents)
	{
		int lSlash = aPath.LastIndexOf('/');
		string lParent = lSlash < 0 ? null : aPath.Substring(0, lSlash);
		if (lParent != null && !mObjects.ContainsKey(lParent))
			Make(lParent);
		// With no slash, lSlash is -1, so Substring(0) keeps the whole path as the name;
		// "Map/Frame2" gives parent "Map" and name "Frame2".
		GameObject lObject = new GameObject(aPath.Substring(lSlash + 1), aComponents);
		if (lParent != null)
			lObject.transform.SetParent(mObjects[lParent].transform);
		// A path made twice replaces its entry, so the older object stays in the scene but can no
		// longer be reached through mObjects.
		mObjects[aPath] = lObject;
		return lObject;
	}

	static void MakePreset(string aName, Vector3 aPosition, Vector3 aAngles)
	{
		// The preset's name is kept twice: as the object name and in mName.
		GameObject lPreset = Make("Map/" + aName, typeof(MapPresetScript));
		lPreset.GetComponent<MapPresetScript>().mName = aName;
		// The pose is local to Map; for example, Gate sits at (-8, 2, 12), turned 90 degrees about
		// y.
		lPreset.transform.localPosition = aPosition;
		lPreset.transform.localEulerAngles = aAngles;
	}

	public static void BuildScene()
	{
		mObjects.Clear();
		Make("App", typeof(App));
		Make("Text_Status", typeof(Text));
		Make("Main Camera", typeof(Camera));
		Make("MainCanvas", typeof(MainCanvasScript));

		// Also creates Map itself, as a bare object, before any preset or frame is placed under
		// it.
		Make("Map/Drone");
		MakePreset("Tower", new Vector3(10, 15, -5), new Vector3(0, 0, 0));
		MakePreset("Gate", new Vector3(-8, 2, 12), new Vector3(0, 90, 0));
		for (int i = 0; i < 3; i++)
			Make("Map/Frame" + i, typeof(MapPanelScript));

		Make("Page00", typeof(Page00_TakeoffLand));
		foreach (string lName in new[] { "Takeoff", "LandHere", "LandHome", "LandTakeoffPos" })
			Make("Page00/LE_Text_Button_" + lName + "/Button", typeof(Button));

		Make("Page01", typeof(Page01_DirectControl));
		foreach (string lName in new[] { "0L", "0R", "0U", "0D", "1L", "1R", "1U", "1D" })
			Make("Page01/Button" + lName, typeof(Button), typeof(ButtonPressedListener));
		Make("Page01/Button0C", typeof(Button));
		Make("Page01/Button1C", typeof(Button));

		Make("Page02", typeof(Page02_Presets));
		Make("Page02/LE_Text_Text_NumPresets/Text1", typeof(Text));
		Make("Page02/LE_Text_Dropdown_Button_GotoPreset/Dropdown", typeof(Dropdown));
		Make("Page02/LE_Text_Dropdown_Button_GotoPreset/Button", typeof(Button));

		Make("Page03", typeof(Page03_MapFrames));
		Make("Page03/LE_Text_Button_MapCreate/Button", typeof(Button));
		Make("Page03/LE_Text_Text_NumPanels/Text1", typeof(Text));
		Make("Page03/LE_Text_SpinEdit_Button_GotoPanel/InputField", typeof(InputField));
		Make("Page03/LE_Text_SpinEdit_Button_GotoPanel/InputField/Button_plus", typeof(Button));
		Make("Page03/LE_Text_SpinEdit_Button_GotoPanel/InputField/Button_minus", typeof(Button));
		Make("Page03/LE_Text_SpinEdit_Button_GotoPanel/Button", typeof(Button));
		foreach (string lName in new[] { "Prev", "Next", "All" })
			Make("Page03/LE_Text_Button_GotoPanel_" + lName + "/Button", typeof(Button));

		Make("Page04", typeof(Page04_Status));
		foreach (string lName in new[] { "battery", "temperature" })
			Make("Page04/LE_Text_Text_" + lName + "/Text1", typeof(Text));

		Make("Page05", typeof(Page05_Connection));
		foreach (string lName in new[] { "video_status", "data_env", "data_gps", "data_pose" })
			Make("Page05/LE_Text_Text_" + lName + "/Text1", typeof(Text));

		Make("Page06", typeof(Page06_Settings));
		foreach (string lName in new[] { "BroadcastIP", "BroadcastPort", "ReceivePort", "ImagestreamURL" })
			Make("Page06/LE_Text_Inputfield_" + lName + "/InputField2", typeof(InputField));

		// Listing RectTransform makes the object's transform a RectTransform instead of adding a
		// second component.
		Make("ToolbarCamera", typeof(RectTransform), typeof(ToolbarCameraScript));
		Make("ToolbarCamera/ButtonStartStop", typeof(Button));
		Make("ToolbarCamera/ButtonStartStop/Text", typeof(Text));
		Make("ToolbarCamera/RawImageVideo", typeof(RectTransform), typeof(RawImage));

		Make("ToolbarNav", typeof(ToolbarNavScript));
		foreach (string lName in new[] { "Plus", "Minus", "Up", "Down", "Left", "Right", "Center" })
			Make("ToolbarNav/Button_" + lName, typeof(Button));
	}

	static void Main()
	{
		BuildScene();
		Player.Run(Console.In);
	}
}
