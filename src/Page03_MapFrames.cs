/*
 * Lets the user ask the drone to build a map and to fly to a map frame chosen by index. The index
 * exists only as text in InputField_Panel: CurPanel parses it, and CurPanel_pp and CurPanel_mm
 * step it by one and write it back. They never step up past the last frame or down past 0.
 * ArrangeEnabled enables buttons from the parsed index and Data.mApp.mMap.mPanels.Count. The go-to
 * handlers use Button_GotoPanel.interactable as their range check before sending
 * PC_COMMAND_GOTOFRAME. Update refreshes the frame count and the button states every five seconds
 * of Time.time.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class Page03_MapFrames : MonoBehaviour
{
    /// <summary>
    /// LastUpdate starts at 0, so the first refresh runs on the first frame with Time.time of at
    /// least 5.
    /// </summary>
    const int UPDATEINTERVAL_SEC = 5;

    private double LastUpdate = 0f;

    private Button Button_MapCreate;

    private Text Text_NumPanels;

    private Button Button_GotoPanel;
    private Button Button_GotoPanel_Prev;
    private Button Button_GotoPanel_Next;
    private Button Button_GotoPanel_All;

    private InputField InputField_Panel;
    private Button Button_plus;
    private Button Button_minus;

    void Start()
    {

        Debug.Log("Page03_MapFrames.Start");

        Button_MapCreate = GameObject.Find("LE_Text_Button_MapCreate/Button").GetComponent<Button>();
        Button_MapCreate.onClick.AddListener(Button_MapCreate_OnClick);

        Text_NumPanels = GameObject.Find("LE_Text_Text_NumPanels/Text1").GetComponent<Text>();

        InputField_Panel        = GameObject.Find("LE_Text_SpinEdit_Button_GotoPanel/InputField").GetComponent<InputField>();
        Button_plus             = GameObject.Find("LE_Text_SpinEdit_Button_GotoPanel/InputField/Button_plus").GetComponent<Button>();
        Button_minus            = GameObject.Find("LE_Text_SpinEdit_Button_GotoPanel/InputField/Button_minus").GetComponent<Button>();

        Button_plus.onClick.AddListener(Button_plus_OnClick);
        Button_minus.onClick.AddListener(Button_minus_OnClick);

        Button_GotoPanel        = GameObject.Find("LE_Text_SpinEdit_Button_GotoPanel/Button").GetComponent<Button>();
        Button_GotoPanel.onClick.AddListener(Button_GotoPanel_OnClick);

        Button_GotoPanel_Prev   = GameObject.Find("LE_Text_Button_GotoPanel_Prev/Button").GetComponent<Button>();
        Button_GotoPanel_Prev.onClick.AddListener(Button_GotoPanel_Prev_OnClick);

        Button_GotoPanel_Next   = GameObject.Find("LE_Text_Button_GotoPanel_Next/Button").GetComponent<Button>();
        Button_GotoPanel_Next.onClick.AddListener(Button_GotoPanel_Next_OnClick);

        Button_GotoPanel_All    = GameObject.Find("LE_Text_Button_GotoPanel_All/Button").GetComponent<Button>();
        Button_GotoPanel_All.onClick.AddListener(Button_GotoPanel_All_OnClick);

        LoadViewData();

    }

    private void LoadViewData()
    {

        // The index starts at frame 0 each time the page starts.
        InputField_Panel.text = "0";

        ArrangeEnabled();

    }

    /// <summary>
    /// Empty or non-numeric text typed into the field counts as -1, which no frame has.
    /// </summary>
    int CurPanel()
    { 
        return int.TryParse(InputField_Panel.text, out int lCurPanel) ? lCurPanel : -1;
    }
    /// <summary>
    /// Example with 3 frames: "1" becomes 2, "2" stays 2, and empty text (-1) becomes 0. With no
    /// frames, Count-1 is -1, so nothing changes.
    /// </summary>
    int CurPanel_pp()
    {
        int lCurPanel = CurPanel();
        if (lCurPanel<Data.mApp.mMap.mPanels.Count-1)
        {
            lCurPanel = lCurPanel + 1;
            InputField_Panel.text = string.Format("{0}", lCurPanel);

            Debug.Log("Page03_MapFrames.CurPanel_pp current frame=" + lCurPanel);
        }
        return lCurPanel;

    }
    /// <summary>
    /// Steps down only when the index is above 0. "0" and "-1" come back unchanged, and an
    /// out-of-range "7" becomes 6 even with fewer frames.
    /// </summary>
    int CurPanel_mm()
    {
        int lCurPanel = CurPanel();
        if (lCurPanel>0)
        {
            lCurPanel = lCurPanel -1 ;
            InputField_Panel.text = string.Format("{0}", lCurPanel);

            Debug.Log("Page03_MapFrames.CurPanel_mm current frame=" + lCurPanel);
        }
        return lCurPanel;

    }

    void Update()
    {

        double lTime = Time.time;

        if ( lTime < LastUpdate + UPDATEINTERVAL_SEC )
        {
            return;
        }

        LastUpdate = lTime;


        // The frame count is shown only here, so it first appears after the first five-second
        // interval.
        Text_NumPanels.text = string.Format("{0}", Data.mApp.mMap.mPanels.Count);
        

        ArrangeEnabled();

    }

    private void ArrangeEnabled()
    {

        int lCurPanel = CurPanel();

        // Example with 3 frames and index 2: go-to, Prev and minus on; Next and plus off. With no
        // frames, every button here is off, All included.
        Button_GotoPanel.interactable           = (Data.mApp.mMap.mPanels.Count>0) && (lCurPanel >= 0 && lCurPanel <= Data.mApp.mMap.mPanels.Count - 1);
        Button_GotoPanel_Prev.interactable      = (Data.mApp.mMap.mPanels.Count>0) && (lCurPanel > 0);
        Button_GotoPanel_Next.interactable      = (Data.mApp.mMap.mPanels.Count>0) && (lCurPanel < Data.mApp.mMap.mPanels.Count-1);
        Button_GotoPanel_All.interactable       = (Data.mApp.mMap.mPanels.Count > 0);
        Button_plus.interactable                = (Data.mApp.mMap.mPanels.Count > 0) && (lCurPanel < Data.mApp.mMap.mPanels.Count - 1);
        Button_minus.interactable               = (Data.mApp.mMap.mPanels.Count > 0) && (lCurPanel > 0);

    }

    private void Button_MapCreate_OnClick()
    {
        Debug.Log("Page03_MapFrames.Button_MapCreate_OnClick");

        // Sends PC_COMMAND_MAP with three zero arguments; ArrangeEnabled never disables this
        // button.
        Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_MAP, 0, 0, 0);
        Data.mApp.setStatus("Command sent", -10, 2f);

    }

    private void Button_plus_OnClick()
    {
        Debug.Log("Page03_MapFrames.Button_plus_OnClick");

        CurPanel_pp();

        // Recomputed at once so the buttons match the new index without waiting for the next
        // refresh.
        ArrangeEnabled();

    }

    private void Button_minus_OnClick()
    {
        Debug.Log("Page03_MapFrames.Button_minus_OnClick");

        CurPanel_mm();

        ArrangeEnabled();

    }
    private void Button_GotoPanel_OnClick()
    {
        Debug.Log("Page03_MapFrames.Button_GotoPanel_OnClick");

        int lCurPanel = CurPanel();

        // An index typed out of range since the last refresh is not sent: ArrangeEnabled leaves
        // the go-to button on only for an index in range, as for Prev and Next below.
        ArrangeEnabled();
        if (!Button_GotoPanel.interactable)
        {
            return;
        }

        Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOFRAME, lCurPanel, 0, 0);
        Data.mApp.setStatus("Command sent", -10, 2f);

    }

    private void Button_GotoPanel_Prev_OnClick()
    {
        Debug.Log("Page03_MapFrames.Button_GotoPanel_Prev_OnClick");

        // Steps first and then sends the new index. At index 0 the index stays 0, and frame 0 is
        // sent again because go-to stays enabled for it.
        int lCurPanel = CurPanel_mm();

        ArrangeEnabled();
        if (!Button_GotoPanel.interactable)
        {
            return;
        }


        Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOFRAME, lCurPanel, 0, 0);
        Data.mApp.setStatus("Command sent", -10, 2f);

    }

    private void Button_GotoPanel_Next_OnClick()
    {
        Debug.Log("Page03_MapFrames.Button_GotoPanel_Next_OnClick");

        // At the last index the index does not change, so with 3 frames index 2 is sent again.
        // From empty text, frame 0 is sent.
        int lCurPanel = CurPanel_pp();

        ArrangeEnabled();
        if (!Button_GotoPanel.interactable)
        {
            return;
        }


        Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOFRAME, lCurPanel, 0, 0);
        Data.mApp.setStatus("Command sent", -10, 2f);

    }

    private void Button_GotoPanel_All_OnClick()
    {
        Debug.Log("Page03_MapFrames.Button_GotoPanel_All_OnClick");

    }

}
