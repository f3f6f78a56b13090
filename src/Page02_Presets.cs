/*
 * Lists the map's presets in a dropdown and sends the drone an absolute go-to for the chosen one.
 * Start binds the count text, dropdown and button, and LoadViewData fills the dropdown once from
 * Data.mApp.mMap.mPresets using each preset's name. Because options are added in list order, the
 * dropdown index doubles as the index into mPresets. The click handler checks that index and sends
 * the preset's local position.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

public class Page02_Presets : MonoBehaviour
{
    const int UPDATEINTERVAL_SEC = 5;

    private double LastUpdate = 0f;

    // Text
    private Text Text_NumPresets;

    private Dropdown Dropdown_Preset;
    private Button Button_GotoPreset;
    
    void Start()
    {
        Debug.Log("Page02_Presets.Start");

        // Text
        Text_NumPresets = GameObject.Find("LE_Text_Text_NumPresets/Text1").GetComponent<Text>();

        // Goto Preset
        Dropdown_Preset = GameObject.Find("LE_Text_Dropdown_Button_GotoPreset/Dropdown").GetComponent<Dropdown>();
        Button_GotoPreset = GameObject.Find("LE_Text_Dropdown_Button_GotoPreset/Button").GetComponent<Button>();
        Button_GotoPreset.onClick.AddListener(Button_GotoPreset_OnClick);

        LoadViewData();

    }

    private void LoadViewData()
    {
        Debug.Log("Page02_Presets.LoadViewData");

        // The preset count is written only here, so it reflects mPresets at Start.
        Text_NumPresets.text = string.Format("{0}", Data.mApp.mMap.mPresets.Count);

        // Cleared first so options from an earlier fill never remain; with no presets the dropdown
        // is left without options.
        Dropdown_Preset.ClearOptions();
        if (Data.mApp.mMap.mPresets.Count>0)
        {

            List<string> lOptions = new List<string>();
            for (int i=0; i<Data.mApp.mMap.mPresets.Count; i++)
            {
                MapPresetScript lMapPresetScript = Data.mApp.mMap.mPresets[i];
                lOptions.Add(lMapPresetScript.name);
            }
            Dropdown_Preset.AddOptions(lOptions);
            // Selects the first preset without firing onValueChanged listeners.
            Dropdown_Preset.SetValueWithoutNotify(0);

        }

        ArrangeEnabled();
    }

    int CurPreset()
    {
        return Dropdown_Preset.value;
    }

    void Update()
    {

        double lTime = Time.time;

        if ( lTime < LastUpdate + UPDATEINTERVAL_SEC )
        {
            return;
        }

        LastUpdate = lTime;

    }

    private void ArrangeEnabled()
    {

        int lCurPreset = CurPreset();

        // On only when at least one preset exists and the selected index is inside mPresets.
        Button_GotoPreset.interactable = (Data.mApp.mMap.mPresets.Count > 0) && (lCurPreset>=0) && (lCurPreset<Data.mApp.mMap.mPresets.Count);

    }

    private void Button_GotoPreset_OnClick()
    {
        Debug.Log("Page02_Presets.Button_GotoPreset_OnClick");

        int lCurPreset = CurPreset();

        // Re-evaluates the button state; the explicit range checks below still guard the list
        // access on their own.
        ArrangeEnabled();

        if (lCurPreset < 0)
        {
            return;
        }
        if (lCurPreset >= Data.mApp.mMap.mPresets.Count)
        {
            return;
        }

        // The x, y and z sent are localPosition, relative to the preset's parent transform. The
        // other six numeric arguments are zero.
        MapPresetScript lMapPresetScript = Data.mApp.mMap.mPresets[lCurPreset];

        // goto_preset
        Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOABS,
                                        lMapPresetScript.transform.localPosition.x, lMapPresetScript.transform.localPosition.y, lMapPresetScript.transform.localPosition.z,
                                        0, 0, 0,
                                        0, 0
                                        );
        Data.mApp.setStatus("Command sent", -10, 2f);


    }
}
