using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;


/// <summary>
/// Toolbar that starts and stops a live feed shown in a RawImage, fetching one still image per
/// request and chaining the next request only after the previous one has finished.
/// </summary>
public class ToolbarCameraScript : MonoBehaviour
{

    RawImage rawimage;
    float delay_sec = 0;
    bool mIsVideoStarted = false;
    bool mIsFetching = false;
    Button ButtonStartStop;
    Text ButtonStartStop_Text;
    double timeLast, timedtav;
    int numframes;

    // Start is called before the first frame update
    void Start()
    {
        Canvas.ForceUpdateCanvases();

        Debug.Log("ToolbarCameraScript.Start");

        ButtonStartStop = GameObject.Find("ButtonStartStop").GetComponent<Button>();
        ButtonStartStop_Text = GameObject.Find("ButtonStartStop/Text").GetComponent<Text>();
        ButtonStartStop.onClick.AddListener(ButtonStartStop_OnClick);
        LoadViewData();

        rawimage = GameObject.Find("RawImageVideo").GetComponent<RawImage>();
        tryGetAnotherImage();

        // The preview box is 640x480 divided by the app scale factor, so a factor of 2 gives a
        // 320x240 box.
        rawimage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 640f / Data.mApp.mScaleFactor);
        rawimage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 480f / Data.mApp.mScaleFactor);

        // Hides the image and sets the label to "Start Video", because the feed starts stopped.
        ArrangeEnabled();
    }

    private void LoadViewData()
    {
        Debug.Log("ToolbarCameraScript.LoadViewData");
    }

    private void tryGetAnotherImage()
    {
        // Every path that continues the chain passes through here, so clearing the flag ends the
        // loop after the request already in flight, and mIsFetching tells whether a chain still runs.
        mIsFetching = mIsVideoStarted;
        if (!mIsVideoStarted)
            return;
        StartCoroutine(GetImage());
    }

    IEnumerator GetImage()
    {
        UnityWebRequest www = UnityWebRequestTexture.GetTexture(Data.mApp.mOptions.pref_network_imagestreamURL);
        yield return www.SendWebRequest();

        // Every failed request adds to the backoff.
        if (www.result != UnityWebRequest.Result.Success) {
            Debug.Log("ToolbarCameraScript.GetImage Error: " + www.error);
            // Each failed request adds one second to the delay, capped at 10 seconds, and any
            // good frame resets it to zero.
            delay_sec += 1;
            if (delay_sec > 10)
                delay_sec = 10;
        }
        else {
            if (mIsVideoStarted) {
                double timeNow = Time.time;
                double dt = timeNow - timeLast; // sec
                // The first two intervals seed the average directly, which keeps the initial zero
                // from dragging it down.
                if (numframes < 2) { // first frames
                    timedtav = dt;
                }
                else {
                    // A moving average that gives the newest interval 10% weight, so 0.1 s
                    // averaged with a new 0.2 s gives 0.11 s.
                    timedtav = 0.9 * timedtav + 0.1 * dt;
                }
                timeLast = timeNow;
                numframes++;

                delay_sec = 0;

                if (rawimage.texture != null)
                    Destroy(rawimage.texture);
                rawimage.texture = ((DownloadHandlerTexture)www.downloadHandler).texture;
                Debug.Log(String.Format("ToolbarCameraScript.GetImage Got Image {0}x{1}", rawimage.texture.width, rawimage.texture.height));
                Data.mApp.mSensorMaster.onVideoChanged(MyUtils.timestamp);
            }
            else {
                // A response can arrive after Stop has been pressed, so it is dropped and the
                // image is cleared.
                Debug.Log("ToolbarCameraScript.GetImage Error: Video not started");
                rawimage.texture = null;
            }
        }

        // The next request starts after the backoff wait; a good frame leaves no delay, so it
        // is followed by the next fetch at once.
        if (delay_sec > 0.01) {
            yield return new WaitForSeconds(delay_sec);
        }
        tryGetAnotherImage();
    }

    private void ButtonStartStop_OnClick()
    {
        mIsVideoStarted = !mIsVideoStarted;
        ArrangeEnabled();
        if (mIsVideoStarted) {
            Debug.Log("ToolbarCameraScript.ButtonStartStop_OnClick Start");
            // init fps measurements
            numframes = 0;
            // Resets the frame count and the time base so the first interval is measured from the
            // click.
            timeLast = Time.time;
            // A chain still running from before Stop goes on, so a second one is not started.
            if (!mIsFetching)
                tryGetAnotherImage();
        }
        else {
            Debug.Log("ToolbarCameraScript.ButtonStartStop_OnClick Stop");
            if (rawimage.texture != null)
                Destroy(rawimage.texture);
            rawimage.texture = null;
        }
    }

    private void ArrangeEnabled()
    {
        if (mIsVideoStarted) {
            ButtonStartStop_Text.text = "Stop Video";
            rawimage.gameObject.SetActive(true);
        }
        else {
            ButtonStartStop_Text.text = "Start Video";
            rawimage.gameObject.SetActive(false);
        }
    }
}
