/*
 * Shows how fresh the video stream and three sensor data streams from the shared SensorMaster are,
 * refreshed every five seconds of MyUtils.timestamp. An interval at or under
 * SensorMaster.DATAMAXUPDATE_SEC is shown in green. A larger one shows "No data" in red. Video is
 * shown as a rate, the other three as milliseconds through UpdateValue.
 */
using UnityEngine;
using UnityEngine.UI;


public class Page05_Connection : MonoBehaviour
{
    // CONST
    private const int UPDATEINTERVAL_SEC = 5;

    // TIMING
    private double LastUpdate = 0;

    // OBJECTS
    private SensorMaster mSensorMaster;

    // UI-TEXT
    private Text Text_video_status;
    private Text Text_data_env_dt;

    private Text Text_data_gps_dt;
    private Text Text_data_pose_dt;

    void Start()
    {

        Debug.Log("Page05_Connection.Start");

        // Starting the timer at the current timestamp makes the first refresh happen five seconds
        // after Start.
        LastUpdate = MyUtils.timestamp;

        mSensorMaster = Data.mApp.mSensorMaster;


        Text_video_status = GameObject.Find("LE_Text_Text_video_status/Text1").GetComponent<Text>();
        Text_data_env_dt = GameObject.Find("LE_Text_Text_data_env/Text1").GetComponent<Text>();

        Text_data_gps_dt = GameObject.Find("LE_Text_Text_data_gps/Text1").GetComponent<Text>();
        Text_data_pose_dt = GameObject.Find("LE_Text_Text_data_pose/Text1").GetComponent<Text>();

        LoadViewData();

    }

    private void LoadViewData()
    {
        


    }

    void Update()
    {

        double lTime = MyUtils.timestamp;

        if  (lTime < LastUpdate + UPDATEINTERVAL_SEC)
        {
            return;
        }

        LastUpdate = lTime;

        if (mSensorMaster.mVideoDt_sec<=SensorMaster.DATAMAXUPDATE_SEC)
        {

            // Shows the rate as the reciprocal of the interval, rounded by adding 0.5 and
            // truncating. For 0.04 s, 25 + 0.5 = 25.5, which shows 25.
            Text_video_status.text = string.Format("{0}", (int)((1f/mSensorMaster.mVideoDt_sec)+0.5f) );
            Text_video_status.color = Color.green;

        } else
        {

            Text_video_status.text = "No data";
            Text_video_status.color = Color.red;

        }

        UpdateValue(Text_data_env_dt, mSensorMaster.mDataEnvDt_sec);

        UpdateValue(Text_data_gps_dt, mSensorMaster.mDataGPSDt_sec);

        UpdateValue(Text_data_pose_dt, mSensorMaster.mDataPoseDt_sec);

    }

    /// <summary>
    /// Truncates seconds to whole milliseconds, so 0.0257 s shows "25 ms". The value is computed
    /// before the check but shown only when the stream is fresh.
    /// </summary>
    private void UpdateValue(Text aTextmsec, double asec)
    {

        int lmsec = (int)(asec * 1000);

        if (asec <= SensorMaster.DATAMAXUPDATE_SEC)
        {

            aTextmsec.text = string.Format("{0} ms", lmsec);
            aTextmsec.color = Color.green;

        }
        else
        {

            aTextmsec.text = "No data";
            aTextmsec.color = Color.red;

        }

    }

}
