/*
 * Connects the takeoff and landing buttons of a page to drone commands. Start finds each button by
 * its scene path and registers a click handler. Each handler broadcasts one command through
 * DeviceDrone and shows a short "Command sent" status. The three landing buttons send the same
 * land command and differ only in the first parameter, 1, 2 or 3. A later response frame from the
 * drone replaces the status text through DeviceDrone.Check.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class Page00_TakeoffLand : MonoBehaviour
{
    App mApp;
    Options mOptions;
    SensorMaster mSensorMaster;

    VideoPlayer mVideoPlayer;

    Button Button_Takeoff;
    Button Button_LandHere;
    Button Button_LandHome;
    Button Button_LandTakeoffPos;

    void Start()
    {
        Debug.Log("Page00_TakeoffLand.Start");

        LoadViewData();

        // If GameObject.Find returns null, the GetComponent call throws, and the buttons after
        // that one are not connected.
        Button_Takeoff = GameObject.Find("LE_Text_Button_Takeoff/Button").GetComponent<Button>();
        Button_Takeoff.onClick.AddListener(Button_Takeoff_OnClick);

        Button_LandHere = GameObject.Find("LE_Text_Button_LandHere/Button").GetComponent<Button>();
        Button_LandHere.onClick.AddListener(Button_LandHere_OnClick);

        Button_LandHome = GameObject.Find("LE_Text_Button_LandHome/Button").GetComponent<Button>();
        Button_LandHome.onClick.AddListener(Button_LandHome_OnClick);

        Button_LandTakeoffPos = GameObject.Find("LE_Text_Button_LandTakeoffPos/Button").GetComponent<Button>();
        Button_LandTakeoffPos.onClick.AddListener(Button_LandTakeoffPos_OnClick);
    }

    void LoadViewData()
    {
        Debug.Log("Page00_TakeoffLand.LoadViewData");
    }

    void Button_Takeoff_OnClick()
    {
        Debug.Log("Page00_TakeoffLand.Button_Takeoff_OnClick");
        // This uses the int overload, so the three parameters go out as ints at frame offsets 24,
        // 28 and 32.
        Data.mApp.mDeviceDrone.SendCommand(
            DeviceDrone.PC_COMMAND_TAKEOFF,
            0,
            0,
            0);
        Data.mApp.setStatus("Command sent", -10, 2.0f);
    }

    void Button_LandHere_OnClick()
    {
        Debug.Log("Page00_TakeoffLand.Button_LandHere_OnClick");
        Data.mApp.mDeviceDrone.SendCommand(
            DeviceDrone.PC_COMMAND_LAND,
            1,
            0,
            0);
        Data.mApp.setStatus("Command sent", -10, 2.0f);
    }

    void Button_LandHome_OnClick()
    {
        Debug.Log("Page00_TakeoffLand.Button_LandHome_OnClick");
        Data.mApp.mDeviceDrone.SendCommand(
            DeviceDrone.PC_COMMAND_LAND,
            2,
            0,
            0);
        Data.mApp.setStatus("Command sent", -10, 2.0f);
    }

    void Button_LandTakeoffPos_OnClick()
    {
        Debug.Log("Page00_TakeoffLand.Button_LandTakeoffPos_OnClick");
        Data.mApp.mDeviceDrone.SendCommand(
            DeviceDrone.PC_COMMAND_LAND,
            3,
            0,
            0);
        Data.mApp.setStatus("Command sent", -10, 2.0f);
    }
}
