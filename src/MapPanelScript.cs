using UnityEngine;

// One map frame.
public class MapPanelScript : MonoBehaviour
{
}
