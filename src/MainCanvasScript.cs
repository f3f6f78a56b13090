/*
 * Logs left mouse presses that land on no UI element, and ignores input entirely while a modal
 * dialog is open.
 */
using UnityEngine;

public class MainCanvasScript : MonoBehaviour
{
    void Start()
    {
        Debug.Log("MainCanvasScript.Start");
    }

    void Update()
    {
        if (Data.mApp.mCurrentModalDialog != null)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
                return;
            Debug.Log("MainCanvasScript.GetMouseButtonDown 0");
        }
    }
}
