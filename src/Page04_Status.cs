/*
 * Shows battery level and temperature from the shared SensorMaster, refreshed every five seconds
 * of MyUtils.timestamp. Values appear only while mDataEnvDt_sec is within
 * SensorMaster.DATAMAXUPDATE_SEC; otherwise both texts read "No data" in red.
 */
using UnityEngine;
using UnityEngine.UI;


public class Page04_Status : MonoBehaviour
{
    // CONST
    private const int UPDATEINTERVAL_SEC = 5;

    // TIMING
    private double LastUpdate = 0;


    // OBJECTS
    private App mApp;
    private Options mOptions;
    private SensorMaster mSensorMaster;



    // UI-TEXT
    private Text Text_battery;
    private Text Text_temperature;






    void Start()
    {
        
        Debug.Log("Page04_Status.Start");

        // Starting the timer at the current timestamp delays the first display by five seconds;
        // until then both texts keep their scene contents.
        LastUpdate = MyUtils.timestamp;

        mSensorMaster = Data.mApp.mSensorMaster;


        Text_battery = GameObject.Find("LE_Text_Text_battery/Text1").GetComponent<Text>();
        Text_temperature = GameObject.Find("LE_Text_Text_temperature/Text1").GetComponent<Text>();

        LoadViewData();

    }

    private void LoadViewData()
    {

        Debug.Log("Page04_Status.LoadViewData");

    }

    void Update()
    {

        double lTime = MyUtils.timestamp;

        if (lTime < LastUpdate + UPDATEINTERVAL_SEC)
        {
            return;
        }

        LastUpdate = lTime;

        if (mSensorMaster.mDataEnvDt_sec <= SensorMaster.DATAMAXUPDATE_SEC)
        {

            Text_temperature.text = string.Format("{0}", mSensorMaster.mDataEnvTemp);
            Text_temperature.color = Color.blue;
            // mDataEnvBattery is shown as a fraction of 100: 0.734 reads "73.4%". It is green
            // above 0.1 and red at or below 0.1.
            Text_battery.text = string.Format("{0:0.0}%", 100f * mSensorMaster.mDataEnvBattery);
            if (mSensorMaster.mDataEnvBattery > 0.1f)
            {
                Text_battery.color = Color.green;
            }
            else
            {
                Text_battery.color = Color.red;
            }

        }
        else
        {

            Text_temperature.text = "No data";
            Text_temperature.color = Color.red;
            Text_battery.text = "No data";
            Text_battery.color = Color.red;

        }




    }

}
