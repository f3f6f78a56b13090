using UnityEngine;
using UnityEngine.EventSystems;

// Pressed from pointer down to pointer up, for the hold-to-move buttons.
public class ButtonPressedListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public bool mIsPressed = false;

	public void OnPointerDown(PointerEventData aEventData)
	{
		mIsPressed = true;
	}

	public void OnPointerUp(PointerEventData aEventData)
	{
		mIsPressed = false;
	}
}
