using UnityEngine;

// A preset viewpoint of the map: its pose is the camera pose, mName its name.
public class MapPresetScript : MonoBehaviour
{
	public string mName;
}
