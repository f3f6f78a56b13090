/*
 * Tracks four incoming streams: video, GPS, pose and environment. The on...Changed methods store
 * each stream's latest values and update a smoothed estimate of the interval between updates.
 * Step, called repeatedly, compares the time since each stream's last update with a 20-second
 * limit and keeps a signed counter per stream. A positive counter is the number of consecutive
 * Steps the stream has been fresh, and a negative one the number it has been stale.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SensorMaster
{
    public long mIter = 0;

    public double mVideoDt_sec = 40.0;
    public int mVideoItersOK = 0;
    public double mVideoLastTime_sec = 0.0f;

    public double mDataGPSDt_sec = 40.0;
    public int mDataGPSItersOK = 0;
    public double mDataGPSLastTime_sec = 0.0f;
    public double mDataGPSLat;
    public double mDataGPSLon;
    public double mDataGPSAlt;

    public double mDataPoseDt_sec = 40.0;
    public int mDataPoseItersOK = 0;
    public double mDataPoseLastTime_sec = 0.0f;
    public double mDataPoseX;
    public double mDataPoseY;
    public double mDataPoseZ;
    public double mDataPoseRPY0;
    public double mDataPoseRPY1;
    public double mDataPoseRPY2;

    public double mDataEnvDt_sec = 40.0;
    public int mDataEnvItersOK = 0;
    public double mDataEnvLastTime_sec = 0.0f;
    public double mDataEnvTemp;
    public double mDataEnvBattery;

    public const int DATAMAXUPDATE_SEC = 20;

    App mApp;
    Options mOptions;

    public SensorMaster()
    {
        Debug.Log("SensorMaster.constructor");
    }

    public void Init(App aApp)
    {
        Debug.Log("SensorMaster.Init");

        mApp = aApp;
        mOptions = aApp.mOptions;

        // Init backdates every stream by 40 seconds, so the first Step sees a wait of about 40
        // seconds. That is not more than 41, so the interval stays at 40, but it is over 20, so
        // each counter becomes -1.
        double dt = MyUtils.timestamp - 40;
        mVideoLastTime_sec = dt;
        mDataEnvLastTime_sec = dt;
        mDataGPSLastTime_sec = dt;
        mDataPoseLastTime_sec = dt;

        mVideoDt_sec = 40;
        mDataEnvDt_sec = 40;
        mDataGPSDt_sec = 40;
        mDataPoseDt_sec = 40;
    }

    /// <summary>
    /// Clamps the gap since the previous update to 0–40 seconds and blends it into aDt with weight
    /// 0.1: starting from 40 with a 0.1-second gap, aDt becomes 36.01.
    /// </summary>
    public void set_ts(double aTS, ref double aLastTime, ref double aDt)
    {
        double dt = aTS - aLastTime;
        aLastTime = aTS;
        if (dt < 0)
            dt = 0;
        if (dt > 40)
            dt = 40;
        aDt = aDt * 0.9 + dt * 0.1;
    }

    /// <summary>
    /// If the wait since the last update exceeds the estimate by more than a second, the estimate
    /// jumps to the wait. A fresh stream whose counter was 0 or negative restarts at 1 and takes
    /// the current wait as its interval, and a stale stream whose counter was positive restarts at
    /// -1. For example, counter 5 with a 25-second wait gives -1, and counter -3 with a 0.2-second
    /// wait gives 1 with aDt 0.2.
    /// </summary>
    public void check_connected(double aNow, ref int aItersOK, ref double aLastTime, ref double aDt)
    {
        double lTimeOut = aNow - aLastTime;
        if (lTimeOut > aDt + 1.0)
            aDt = lTimeOut;
        if (lTimeOut <= DATAMAXUPDATE_SEC)
        {
            if (aItersOK <= 0)
            {
                aItersOK = 0;
                aDt = lTimeOut;
            }
            aItersOK = aItersOK + 1;
        }
        if (lTimeOut > DATAMAXUPDATE_SEC)
        {
            if (aItersOK > 0)
            {
                aItersOK = 0;
            }
            aItersOK = aItersOK - 1;
        }
    }

    public void onVideoChanged(double aTS)
    {
        set_ts(aTS, ref mVideoLastTime_sec, ref mVideoDt_sec);
    }

    public void onGPSChanged(double aTS, double aLat, double aLon, double aAlt)
    {
        set_ts(aTS, ref mDataGPSLastTime_sec, ref mDataGPSDt_sec);
        mDataGPSLat = aLat;
        mDataGPSLon = aLon;
        mDataGPSAlt = aAlt;
    }

    public void onPoseChanged(double aTS, double aX, double aY, double aZ, double aRPY0, double aRPY1, double aRPY2)
    {
        set_ts(aTS, ref mDataPoseLastTime_sec, ref mDataPoseDt_sec);
        mDataPoseX = aX;
        mDataPoseY = aY;
        mDataPoseZ = aZ;
        mDataPoseRPY0 = aRPY0;
        mDataPoseRPY1 = aRPY1;
        mDataPoseRPY2 = aRPY2;

        // Each pose update is also pushed to the map as floats, on the thread that delivered it.
        mApp.mMap.SetDronePose(
            (float)mDataPoseX,
            (float)mDataPoseY,
            (float)mDataPoseZ,
            (float)aRPY0,
            (float)aRPY1,
            (float)aRPY2);
    }

    public void onEnvChanged(double aTS, double aTemp, double aBattery)
    {
        set_ts(aTS, ref mDataEnvLastTime_sec, ref mDataEnvDt_sec);
        mDataEnvTemp = aTemp;
        mDataEnvBattery = aBattery;
    }

    public void Step()
    {
        mIter++;
        double aTime = MyUtils.timestamp;
        check_connected(aTime, ref mVideoItersOK, ref mVideoLastTime_sec, ref mVideoDt_sec);
        check_connected(aTime, ref mDataEnvItersOK, ref mDataEnvLastTime_sec, ref mDataEnvDt_sec);
        check_connected(aTime, ref mDataGPSItersOK, ref mDataGPSLastTime_sec, ref mDataGPSDt_sec);
        check_connected(aTime, ref mDataPoseItersOK, ref mDataPoseLastTime_sec, ref mDataPoseDt_sec);
    }
}
