/*
 * Edits four network preferences held in Data.mApp.mOptions. Start binds the fields and registers
 * an onEndEdit handler for each; LoadViewData then shows the stored values. When editing ends,
 * each handler writes its field back through the matching update_pref_network_ method. The IP and
 * URL are stored as typed. The two ports are stored only when the text parses as an int; otherwise
 * the field reverts to the stored port.
 */
using UnityEngine;
using UnityEngine.UI;


public class Page06_Settings : MonoBehaviour
{

    // UI-INPUT
    private InputField Inputfield_BroadcastIP;
    private InputField Inputfield_BroadcastPort;
    private InputField Inputfield_ReceivePort;
    private InputField Inputfield_ImagestreamURL;

    void Start()
    {

        Debug.Log("Page06_Settings.Start");

        Inputfield_BroadcastIP = GameObject.Find("LE_Text_Inputfield_BroadcastIP/InputField2").GetComponent<InputField>();
        Inputfield_BroadcastPort = GameObject.Find("LE_Text_Inputfield_BroadcastPort/InputField2").GetComponent<InputField>();
        Inputfield_ReceivePort = GameObject.Find("LE_Text_Inputfield_ReceivePort/InputField2").GetComponent<InputField>();
        Inputfield_ImagestreamURL = GameObject.Find("LE_Text_Inputfield_ImagestreamURL/InputField2").GetComponent<InputField>();

        Inputfield_BroadcastIP.onEndEdit.AddListener(Inputfield_BroadcastIP_OnEndEdit);
        Inputfield_BroadcastPort.onEndEdit.AddListener(Inputfield_BroadcastPort_OnEndEdit);
        Inputfield_ReceivePort.onEndEdit.AddListener(Inputfield_ReceivePort_OnEndEdit);
        Inputfield_ImagestreamURL.onEndEdit.AddListener(Inputfield_ImagestreamURL_OnEndEdit);

        LoadViewData();
    }

    /// <summary>
    /// Reads the field's current text rather than aText and stores it as typed, an empty string
    /// included.
    /// </summary>
    private void Inputfield_BroadcastIP_OnEndEdit(string aText)
    {

        string lBroadcastIP = Inputfield_BroadcastIP.text;
        Data.mApp.mOptions.update_pref_network_broadcastIP(lBroadcastIP);

    }

    /// <summary>
    /// An empty or non-numeric port is not saved, and the field shows the stored port again.
    /// </summary>
    private void Inputfield_BroadcastPort_OnEndEdit(string aText)
    {
        // int.TryParse fails on empty or non-numeric text, which sends control to the revert
        // branch.
        if (int.TryParse(Inputfield_BroadcastPort.text, out int lBroadcastPort))
            Data.mApp.mOptions.update_pref_network_broadcastPort(lBroadcastPort);
        else
            Inputfield_BroadcastPort.text = Data.mApp.mOptions.pref_network_broadcastPort.ToString();
    }

    /// <summary>
    /// Same rule as the broadcast port: text that int.TryParse accepts is stored, otherwise the
    /// field is reset to the stored receive port.
    /// </summary>
    private void Inputfield_ReceivePort_OnEndEdit(string aText)
    {
        if (int.TryParse(Inputfield_ReceivePort.text, out int lReceivePort))
            Data.mApp.mOptions.update_pref_network_receivePort(lReceivePort);
        else
            Inputfield_ReceivePort.text = Data.mApp.mOptions.pref_network_receivePort.ToString();
    }

    private void Inputfield_ImagestreamURL_OnEndEdit(string aText)
    {
        // The URL is stored as typed with no parsing, an empty string included.
        string lImagestreamURL = Inputfield_ImagestreamURL.text;
        Data.mApp.mOptions.update_pref_network_imagestreamURL(lImagestreamURL);
    }


    /// <summary>
    /// Runs after the listeners are registered in Start and fills every field from the stored
    /// options.
    /// </summary>
    private void LoadViewData()
    {
        Debug.Log("Page06_Settings.LoadViewData");

        // init
        Inputfield_BroadcastIP.text = Data.mApp.mOptions.pref_network_broadcastIP;
        Inputfield_BroadcastPort.text = Data.mApp.mOptions.pref_network_broadcastPort.ToString();
        Inputfield_ReceivePort.text = Data.mApp.mOptions.pref_network_receivePort.ToString();
        Inputfield_ImagestreamURL.text = Data.mApp.mOptions.pref_network_imagestreamURL;

    }

}
