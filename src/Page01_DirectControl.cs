/*
 * Turns eight direction buttons into relative-move commands for the drone device, and gives two
 * centre buttons an all-zero relative move. Start finds the buttons by scene name and caches each
 * one's ButtonPressedListener. Update then polls the mIsPressed flags every frame. On a frame
 * where no button was down the frame before, a pressed button sends its command at once. While
 * buttons stay held, each one repeats only after more than STEP_REPEAT_SEC since its own last
 * send. On the first frame after every button is released, one all-zero relative command goes out,
 * and isDown carries the previous frame's state that these steps depend on.
 */
using UnityEngine;
using UnityEngine.UI;

public class Page01_DirectControl : MonoBehaviour
{
    // UI-BUTTONs

    private GameObject mGameObject0L;
    private GameObject mGameObject0R;
    private GameObject mGameObject0U;     // Up 0U
    private GameObject mGameObject0D;     // Down 0D

    private GameObject mGameObject1L;
    private GameObject mGameObject1R;
    private GameObject mGameObject1U;
    private GameObject mGameObject1D;

    /// <summary>
    /// Update reads mIsPressed on these every frame instead of being called by the buttons.
    /// </summary>
    private ButtonPressedListener mListener0L;
    private ButtonPressedListener mListener0R;
    private ButtonPressedListener mListener0U;
    private ButtonPressedListener mListener0D;

    private ButtonPressedListener mListener1L;
    private ButtonPressedListener mListener1R;
    private ButtonPressedListener mListener1U;
    private ButtonPressedListener mListener1D;

    // UI-BUTTONs
    private Button Button0C;
    private Button Button1C;

    /// <summary>
    /// Time.time of each button's last send, used only to space repeats while that button is held;
    /// each button has its own timer.
    /// </summary>
    private double LastTime0L;
    private double LastTime0R;
    private double LastTime0U;
    private double LastTime0D;

    private double LastTime1L;
    private double LastTime1R;
    private double LastTime1U;
    private double LastTime1D;

    /// <summary>
    /// True when at least one direction button was down on the previous Update. It lets a new press
    /// skip the repeat timer and makes the release command go out exactly once.
    /// </summary>
    private bool isDown = false;

    // CONST
    const double STEP_UPDOWN = 1.0;
    const double STEP_MOVE = 1.0;
    const double STEP_ROTATE = 0.17453292519943295;     // 10 degrees in radians
    /// <summary>
    /// While a button is held, a send at 1.0 s allows the next one on the first frame after 1.5 s,
    /// so at most about two sends per second per button.
    /// </summary>
    const double STEP_REPEAT_SEC = 0.5;

    void Start()
    {

        Debug.Log("Page01_DirectControl.Start");

        // GameObject.Find returns null when no active object has that name, so each of these
        // buttons must exist and be active when Start runs.
        mGameObject0L = GameObject.Find("Button0L");
        mGameObject0R = GameObject.Find("Button0R");
        mGameObject0U = GameObject.Find("Button0U");
        mGameObject0D = GameObject.Find("Button0D");

        mGameObject1L = GameObject.Find("Button1L");
        mGameObject1R = GameObject.Find("Button1R");
        mGameObject1U = GameObject.Find("Button1U");
        mGameObject1D = GameObject.Find("Button1D");

        // Every direction button must carry a ButtonPressedListener, because Update reads these
        // without null checks.
        mListener0L = mGameObject0L.GetComponent<ButtonPressedListener>();
        mListener0R = mGameObject0R.GetComponent<ButtonPressedListener>();
        mListener0U = mGameObject0U.GetComponent<ButtonPressedListener>();
        mListener0D = mGameObject0D.GetComponent<ButtonPressedListener>();

        mListener1L = mGameObject1L.GetComponent<ButtonPressedListener>();
        mListener1R = mGameObject1R.GetComponent<ButtonPressedListener>();
        mListener1U = mGameObject1U.GetComponent<ButtonPressedListener>();
        mListener1D = mGameObject1D.GetComponent<ButtonPressedListener>();

        Button0C = GameObject.Find("Button0C").GetComponent<Button>();
        Button1C = GameObject.Find("Button1C").GetComponent<Button>();
        Button0C.onClick.AddListener(ButtonCOnClick);
        Button1C.onClick.AddListener(ButtonCOnClick);

        LoadViewData();

    }

    private void LoadViewData()
    {

        Debug.Log("Page01_DirectControl.LoadViewData");


    }

    private void Init(App aApp)
    {

    }

    void Update()
    {
        // Several buttons can be down in one frame; each sends its own command, and this flag
        // records whether any was down.
        bool lAnyPressed = false;

        double lTime = Time.time;

        if (mListener0L.mIsPressed)
        {

            lAnyPressed = true;

            // Example: nothing down last frame, so isDown is false and the command goes out now.
            // Held from 2.0 s, it is sent again on the first frame after 2.5 s, then after 3.0 s,
            // and so on.
            if ((lTime - LastTime0L > STEP_REPEAT_SEC) || (isDown == false))
            {

                Debug.Log("Page01_DirectControl.Update mListener0L.mIsPressed");

                LastTime0L = lTime;

                // Positive rotation step in the sixth numeric slot; 0R below sends the same step
                // negated.
                Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOREL, 0, 0, 0, 0, 0, STEP_ROTATE, 0, 0);
                Data.mApp.setStatus("Command sent", -10, 2f);

            }
        }

        if (mListener0R.mIsPressed)
        {

            lAnyPressed = true;

            if ((lTime - LastTime0R > STEP_REPEAT_SEC) || (isDown == false))
            {

                Debug.Log("Page01_DirectControl.Update mListener0R.mIsPressed");

                LastTime0R = lTime;

                Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOREL, 0, 0, 0, 0, 0, -STEP_ROTATE, 0, 0);
                Data.mApp.setStatus("Command sent", -10, 2f);

            }
        }

        if (mListener0U.mIsPressed)
        {

            lAnyPressed = true;

            if ((lTime - LastTime0U > STEP_REPEAT_SEC) || (isDown == false))
            {

                Debug.Log("Page01_DirectControl.Update mListener0U.mIsPressed");

                LastTime0U = lTime;

                // Vertical step goes in the third numeric slot; 0D sends it negated.
                Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOREL, 0, 0, STEP_UPDOWN, 0, 0, 0, 0, 0);
                Data.mApp.setStatus("Command sent", -10, 2f);

            }
        }

        if (mListener0D.mIsPressed)
        {

            lAnyPressed = true;

            if ((lTime - LastTime0D > STEP_REPEAT_SEC) || (isDown == false))
            {

                Debug.Log("Page01_DirectControl.Update mListener0D.mIsPressed");

                LastTime0D = lTime;

                Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOREL, 0, 0, -STEP_UPDOWN, 0, 0, 0, 0, 0);
                Data.mApp.setStatus("Command sent", -10, 2f);

            }
        }

        if (mListener1L.mIsPressed)
        {

            lAnyPressed = true;

            if ((lTime - LastTime1L > STEP_REPEAT_SEC) || (isDown == false))
            {

                Debug.Log("Page01_DirectControl.Update mListener1L.mIsPressed");

                LastTime1L = lTime;

                // 1L and 1R use the first numeric slot, negative for 1L and positive for 1R.
                Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOREL, -STEP_MOVE, 0, 0, 0, 0, 0, 0, 0);
                Data.mApp.setStatus("Command sent", -10, 2f);

            }
        }

        if (mListener1R.mIsPressed)
        {

            lAnyPressed = true;

            if ((lTime - LastTime1R > STEP_REPEAT_SEC) || (isDown == false))
            {

                Debug.Log("Page01_DirectControl.Update mListener1R.mIsPressed");

                LastTime1R = lTime;

                Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOREL, STEP_MOVE, 0, 0, 0, 0, 0, 0, 0);
                Data.mApp.setStatus("Command sent", -10, 2f);

            }
        }

        if (mListener1U.mIsPressed)
        {

            lAnyPressed = true;

            if ((lTime - LastTime1U > STEP_REPEAT_SEC) || (isDown == false))
            {

                Debug.Log("Page01_DirectControl.Update mListener1U.mIsPressed");

                LastTime1U = lTime;

                // 1U and 1D use the second numeric slot, positive for 1U and negative for 1D.
                Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOREL, 0, STEP_MOVE, 0, 0, 0, 0, 0, 0);
                Data.mApp.setStatus("Command sent", -10, 2f);

            }
        }

        if (mListener1D.mIsPressed)
        {

            lAnyPressed = true;

            if ((lTime - LastTime1D > STEP_REPEAT_SEC) || (isDown == false))
            {

                Debug.Log("Page01_DirectControl.Update mListener1D.mIsPressed");

                LastTime1D = lTime;

                Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOREL, 0, -STEP_MOVE, 0, 0, 0, 0, 0, 0);
                Data.mApp.setStatus("Command sent", -10, 2f);

            }
        }

        // Reached with isDown true only on the first frame after the last button is released,
        // because isDown is reset to false at the end of that frame.
        if (!lAnyPressed)
        {

            if (isDown == true)
            {

                Debug.Log("Page01_DirectControl.Update UP");

                // Same all-zero relative command that ButtonCOnClick sends, sent once per release.
                Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOREL, 0, 0, 0, 0, 0, 0, 0, 0);
                Data.mApp.setStatus("Command sent", -10, 2f);

            }
        }

        // Must come after every check above, which read isDown as the previous frame's state.
        isDown = lAnyPressed;

    }

    // Buttons

    private void ButtonCOnClick()
    {

        Debug.Log("Page01_DirectControl.ButtonCOnClick");

        // Sent whether or not a direction button is held; a held button keeps sending on its own
        // repeat timer afterwards.
        Data.mApp.mDeviceDrone.SendCommand(DeviceDrone.PC_COMMAND_GOTOREL, 0, 0, 0, 0, 0, 0, 0, 0);
        Data.mApp.setStatus("Command sent", -10, 2f);


    }

}
