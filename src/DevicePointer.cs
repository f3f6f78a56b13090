/*
 * Turns left mouse presses, in the Unity editor only, into one-frame tap or long-tap events with
 * the pointer position, which callers read from mAction, mActionx and mActiony. Step must run once
 * per frame. It clears the previous event first, so each event is visible for exactly one Step.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DevicePointer
{
    public const int ACTION_NONE = 0;
    public const int ACTION_TAP = 1;
    public const int ACTION_DOUBLETAP = 2;
    public const int ACTION_LONGTAP = 3;

    public bool mIsStarted = false;
    bool mFlagPointerDown = false;
    float mTimePointerDown = 0.0f;

    public int mAction;
    public float mActionx;
    public float mActiony;

    public void Init()
    {
        mAction = ACTION_NONE;
        mActionx = 0;
        mActiony = 0;
    }

    public void Start()
    {
        Debug.Log("DevicePointer.Start");
        if (mIsStarted == true)
            return;
        mIsStarted = true;

        mFlagPointerDown = false;
    }

    public void Stop()
    {
        Debug.Log("DevicePointer.Stop");
        if (mIsStarted == false)
            return;
        mIsStarted = false;
    }

    public void Step()
    {
        mAction = ACTION_NONE;

        if (mIsStarted == false)
            return;

        // Outside the editor no input is read, so mAction stays ACTION_NONE.
        if (Application.isEditor)
        {
            if (mFlagPointerDown == false)
            {
                if (Input.GetMouseButtonDown(0) == true)
                {
                    Debug.Log("DevicePointer.Step DOWN");
                    mFlagPointerDown = true;
                    mTimePointerDown = Time.time;
                    // The frame of the press itself produces no action.
                    return;
                }
            }
            else
            {
                // Time is measured from the press: pressed at 3.0 s and released at 3.3 s gives
                // ACTION_TAP.
                float aTimeElapsed = Time.time - mTimePointerDown;
                if (Input.GetMouseButtonUp(0) == true)
                {
                    Debug.Log("DevicePointer.Step UP");
                    mFlagPointerDown = false;
                    if (aTimeElapsed < 0.5f)
                    {
                        mAction = ACTION_TAP;
                        mActionx = Input.mousePosition[0];
                        mActiony = Input.mousePosition[1];
                        Debug.Log("DevicePointer.Step ACTION_TAP");
                    }
                }
                // This fires while the button is still held, once half a second has passed, and
                // clears the pressed flag so the later release produces no tap.
                if (aTimeElapsed >= 0.5f)
                {
                    mFlagPointerDown = false;
                    mAction = ACTION_LONGTAP;
                    mActionx = Input.mousePosition[0];
                    mActiony = Input.mousePosition[1];
                    Debug.Log("DevicePointer.Step ACTION_LONGTAP");
                }
            }
        }
    }
}
