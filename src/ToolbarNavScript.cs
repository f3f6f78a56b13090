/*
 * Moves the main camera in response to toolbar buttons, the mouse and touch. Start hooks up
 * whichever named buttons exist and puts the camera at the default pose, and the Center button
 * steps through the map's presets via CameraSetPreset. Each frame Update does nothing while a
 * modal dialog is open; otherwise it takes the touch path if any finger is down, else the mouse
 * path. One-finger and mouse drags start from a snapshot that set_Down takes at press time (screen
 * point, camera pose, field of view, raycast distance), so each frame re-applies the whole drag to
 * the starting pose instead of adding it up. The two-finger gesture applies per-frame deltas
 * instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ToolbarNavScript : MonoBehaviour
{

    /// <summary>
    /// -1 means the default pose, and 0 up to mPresets.Count-1 indexes a preset; any other value is
    /// reset to -1 by CameraSetPreset.
    /// </summary>
    int camera_pose_index = -1;
    /// <summary>
    /// Given in the local space of mMap.mGOParent, not world space; CameraSetPreset converts it
    /// with TransformPoint, while the rotation is applied as absolute world Euler angles.
    /// </summary>
    public static Vector3 CAMERA_DEFAULT_POS = new Vector3(0, 1f, -10);
    public static Vector3 CAMERA_DEFAULT_ROT = new Vector3(0, 0, 0);


    /// <summary>
    /// True while at least one finger touches; while it is set the mouse path does not run and the
    /// mouse drag flags are cleared.
    /// </summary>
    bool mTouchDetected = false;
    bool mMouseButton1down = false;
    bool mMouseButton2down = false;
    /// <summary>
    /// 0 means no gesture is armed, 1 a one-finger rotate, 2 a two-finger pan/zoom/roll; a drag
    /// only acts when this equals the current touch count.
    /// </summary>
    int mTouchesDown = 0;
    /// <summary>
    /// Press-time snapshots filled by set_Down: m1 for mouse button 1 (right), m2 for button 2
    /// (middle), t0 and t1 per finger, tc for the midpoint of two fingers.
    /// </summary>
    Vector3 m1Down_ScreenPos = new Vector3(0, 0, 0);
    Vector3 m1Down_CameraPos = new Vector3(0, 0, 0);
    Quaternion m1Down_CameraRot = new Quaternion(0, 0, 0, 0);
    float m1Down_CameraFOV = 0;
    float m1Down_HitRayDistance = 0;
    Vector3 m2Down_ScreenPos = new Vector3(0, 0, 0);
    Vector3 m2Down_CameraPos = new Vector3(0, 0, 0);
    Quaternion m2Down_CameraRot = new Quaternion(0, 0, 0, 0);
    float m2Down_CameraFOV = 0;
    float m2Down_HitRayDistance = 0;
    Vector3 t0Down_ScreenPos = new Vector3(0, 0, 0);
    Vector3 t0Down_CameraPos = new Vector3(0, 0, 0);
    Quaternion t0Down_CameraRot = new Quaternion(0, 0, 0, 0);
    float t0Down_CameraFOV = 0;
    float t0Down_HitRayDistance = 0;
    Vector3 t1Down_ScreenPos = new Vector3(0, 0, 0);
    Vector3 t1Down_CameraPos = new Vector3(0, 0, 0);
    Quaternion t1Down_CameraRot = new Quaternion(0, 0, 0, 0);
    float t1Down_CameraFOV = 0;
    float t1Down_HitRayDistance = 0;
    Vector3 tcDown_ScreenPos = new Vector3(0, 0, 0);
    Vector3 tcDown_CameraPos = new Vector3(0, 0, 0);
    Quaternion tcDown_CameraRot = new Quaternion(0, 0, 0, 0);
    float tcDown_CameraFOV = 0;
    float tcDown_HitRayDistance = 0;

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("ToolbarNavScript.Start");

        GameObject go = GameObject.Find("Button_Plus");
        if (go != null) {
            Button bnt = go.GetComponent<Button>();
            bnt.onClick.AddListener(Button_Plus_OnClick);
        }

        go = GameObject.Find("Button_Minus");
        if (go != null) {
            Button bnt = go.GetComponent<Button>();
            bnt.onClick.AddListener(Button_Minus_OnClick);
        }

        go = GameObject.Find("Button_Up");
        if (go != null) {
            Button bnt = go.GetComponent<Button>();
            bnt.onClick.AddListener(Button_Up_OnClick);
        }

        go = GameObject.Find("Button_Down");
        if (go != null) {
            Button bnt = go.GetComponent<Button>();
            bnt.onClick.AddListener(Button_Down_OnClick);
        }

        go = GameObject.Find("Button_Left");
        if (go != null) {
            Button bnt = go.GetComponent<Button>();
            bnt.onClick.AddListener(Button_Left_OnClick);
        }

        go = GameObject.Find("Button_Right");
        if (go != null) {
            Button bnt = go.GetComponent<Button>();
            bnt.onClick.AddListener(Button_Right_OnClick);
        }

        go = GameObject.Find("Button_Center");
        if (go != null) {
            Button bnt = go.GetComponent<Button>();
            bnt.onClick.AddListener(Button_Center_OnClick);
        }

        LoadViewData();

        // Passing -1 puts the camera at the default pose when the scene starts.
        CameraSetPreset(-1);
    }

    private void LoadViewData()
    {
        Debug.Log("ToolbarNavScript.LoadViewData");
    }

    private void CameraSetPreset(int aPosIndex)
    {
        Debug.Log("ToolbarNavScript.CameraSetPreset " + aPosIndex);

        camera_pose_index = aPosIndex;
        // Out-of-range indices fall back to the default pose. Past the end is the normal wrap:
        // with 3 presets, Center from index 2 asks for 3, which becomes -1.
        if (camera_pose_index < -1) {
            camera_pose_index = -1;
            Debug.Log("ToolbarNavScript.CameraSetPreset ERROR: pose index set to " + camera_pose_index);
        }
        if (camera_pose_index >= Data.mApp.mMap.mPresets.Count) {
            camera_pose_index = -1;
            Debug.Log("ToolbarNavScript.CameraSetPreset pose index set to " + camera_pose_index);
        }

        if (camera_pose_index == -1) {
            Camera.main.transform.position = Data.mApp.mMap.mGOParent.transform.TransformPoint(CAMERA_DEFAULT_POS);
            Camera.main.transform.eulerAngles = CAMERA_DEFAULT_ROT;
            MyToast.Show(Data.mApp, "Default Camera");
        }
        else {
            MapPresetScript preset = Data.mApp.mMap.mPresets[camera_pose_index];
            Camera.main.transform.position = preset.transform.position;
            Camera.main.transform.eulerAngles = preset.transform.eulerAngles;
            // The two turns are about the camera's own axes after it has copied the preset's
            // orientation, so their order and Space.Self both matter; the result is the preset
            // object's pose turned -90° about X, then 180° about Z.
            Camera.main.transform.Rotate(-90, 0, 0, Space.Self);
            Camera.main.transform.Rotate(0, 0, 180, Space.Self);
            MyToast.Show(Data.mApp, "Camera set to: " + Data.mApp.mMap.mPresets[camera_pose_index].mName);
        }

    }

    private void Button_Plus_OnClick()
    {
        Debug.Log("ToolbarNavScript.Button_Plus_OnClick");

        // Each button handler ignores clicks while a modal dialog is open.
        if (Data.mApp.mCurrentModalDialog != null) {
            return;
        }

        // Shift key down ?
        if (Input.GetKey(KeyCode.LeftShift)) {
            Camera.main.transform.Rotate(0, 0, +1);
        }
        else {
            Camera.main.transform.Translate(0, 0, +1);
        }

    }

    private void Button_Minus_OnClick()
    {
        Debug.Log("ToolbarNavScript.Button_Minus_OnClick");

        if (Data.mApp.mCurrentModalDialog != null) {
            return;
        }

        // Shift key down ?
        if (Input.GetKey(KeyCode.LeftShift)) {
            Camera.main.transform.Rotate(0, 0, -1);
        }
        else {
            Camera.main.transform.Translate(0, 0, -1);
        }

    }

    private void Button_Up_OnClick()
    {
        Debug.Log("ToolbarNavScript.Button_Up_OnClick");

        if (Data.mApp.mCurrentModalDialog != null) {
            return;
        }

        // Shift key down ?
        if (Input.GetKey(KeyCode.LeftShift)) {
            Camera.main.transform.Rotate(0, +1, 0);
        }
        else {
            Camera.main.transform.Translate(0, +1, 0);
        }

    }

    private void Button_Down_OnClick()
    {
        Debug.Log("ToolbarNavScript.Button_Down_OnClick");

        if (Data.mApp.mCurrentModalDialog != null) {
            return;
        }

        // Shift key down ?
        if (Input.GetKey(KeyCode.LeftShift)) {
            Camera.main.transform.Rotate(0, -1, 0);
        }
        else {
            Camera.main.transform.Translate(0, -1, 0);
        }

    }

    private void Button_Left_OnClick()
    {
        Debug.Log("ToolbarNavScript.Button_Left_OnClick");

        if (Data.mApp.mCurrentModalDialog != null) {
            return;
        }

        // Shift key down ?
        if (Input.GetKey(KeyCode.LeftShift)) {
            Camera.main.transform.Rotate(-1, 0, 0);
        }
        else {
            Camera.main.transform.Translate(-1, 0, 0);
        }

    }

    private void Button_Right_OnClick()
    {
        Debug.Log("ToolbarNavScript.Button_Right_OnClick");

        if (Data.mApp.mCurrentModalDialog != null) {
            return;
        }

        // Shift key down ?
        if (Input.GetKey(KeyCode.LeftShift)) {
            Camera.main.transform.Rotate(+1, 0, 0);
        }
        else {
            Camera.main.transform.Translate(+1, 0, 0);
        }

    }

    private void Button_Center_OnClick()
    {
        Debug.Log("ToolbarNavScript.Button_Center_OnClick");

        if (Data.mApp.mCurrentModalDialog != null) {
            return;
        }

        // Steps to the next preset; after the last one the range check in CameraSetPreset returns
        // to the default pose.
        CameraSetPreset(camera_pose_index + 1);
    }

    /// <summary>
    /// Unity calls this only for a press over this object's collider; it only logs and changes no
    /// state.
    /// </summary>
    void OnMouseDown()
    {
        Debug.Log("ToolbarNavScript.OnMouseDown ");

        if (Data.mApp.mCurrentModalDialog != null) {
            return;
        }

    }

    void Update()
    {
        if (Data.mApp.mCurrentModalDialog != null) {
            return;
        }

        // Touch takes priority: any touch cancels a mouse drag in progress, and when all fingers
        // are gone the armed gesture is cleared.
        if (Input.touchCount > 0) {
            mTouchDetected = true;
            mMouseButton1down = false;
            mMouseButton2down = false;
        }
        else {
            mTouchDetected = false;
            mTouchesDown = 0;
        }

        if (mTouchDetected) {

            if (Input.touchCount == 1) {
                mTouchDetected = true;
                // A new single touch arms rotation and snapshots the pose it will rotate from;
                // lifting it disarms.
                if (Input.touches[0].phase == TouchPhase.Began) {
                    Debug.Log("ToolbarNavScript.Update t0 down");
                    mTouchesDown = 1;
                    set_Down(Input.touches[0].position,
                        out t0Down_ScreenPos,
                        out t0Down_CameraPos,
                        out t0Down_CameraRot,
                        out t0Down_CameraFOV,
                        out t0Down_HitRayDistance);
                }
                if (Input.touches[0].phase == TouchPhase.Ended) {
                    Debug.Log("ToolbarNavScript.Update t0 up");
                    mTouchesDown = 0;
                }
            }

            if (Input.touchCount == 2) {
                mTouchDetected = true;
                // When the second finger lands, both fingers and their midpoint are
                // re-snapshotted. After the two-finger gesture, lifting either finger leaves
                // mTouchesDown at 0 or 2, so one-finger rotation waits for a fresh touch.
                if (Input.touches[1].phase == TouchPhase.Began) {
                    Debug.Log("ToolbarNavScript.Update t1 down");
                    mTouchesDown = 2;
                    set_Down(Input.touches[0].position,
                        out t0Down_ScreenPos,
                        out t0Down_CameraPos,
                        out t0Down_CameraRot,
                        out t0Down_CameraFOV,
                        out t0Down_HitRayDistance);
                    set_Down(Input.touches[1].position,
                        out t1Down_ScreenPos,
                        out t1Down_CameraPos,
                        out t1Down_CameraRot,
                        out t1Down_CameraFOV,
                        out t1Down_HitRayDistance);
                    set_Down(0.5f * (Input.touches[0].position + Input.touches[1].position),
                        out tcDown_ScreenPos,
                        out tcDown_CameraPos,
                        out tcDown_CameraRot,
                        out tcDown_CameraFOV,
                        out tcDown_HitRayDistance);
                }
                if (Input.touches[1].phase == TouchPhase.Ended) {
                    Debug.Log("ToolbarNavScript.Update t1 up");
                    mTouchesDown = 0;
                }
            }

            if (Input.touchCount == 1 && mTouchesDown == 1) {
                Vector3 screenCurrPos = Input.GetTouch(0).position;
                Vector3 dpos = screenCurrPos - t0Down_ScreenPos;

                // Pixels become degrees using the vertical field of view per screen height for
                // both axes. Example: FOV 60, pixelHeight 1000, a 500 px drag right gives dthetaX
                // = 30, a yaw of -30° from the press-time rotation.
                float dthetaX = (dpos[0] / Camera.main.pixelHeight) * Camera.main.fieldOfView;
                float dthetaY = (dpos[1] / Camera.main.pixelHeight) * Camera.main.fieldOfView;

                // rotate
                Camera.main.transform.rotation = t0Down_CameraRot;
                Camera.main.transform.Rotate(dthetaY, -dthetaX, 0);
            }

            // Unlike the one-finger case, this works from each frame's deltaPosition, so the
            // changes add up frame by frame from the current pose.
            if (Input.touchCount == 2 && mTouchesDown == 2) {
                // Store both touches.
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                // Find the position in the previous frame of each touch.
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                // Find out old vs. new vectors
                Vector3 oldVec = touchOnePrevPos - touchZeroPrevPos;
                Vector3 currVec = touchOne.position - touchZero.position;

                // Find the magnitude of the vector (the distance) between the touches in each frame.
                float prevTouchDeltaMag = Vector2.Distance(touchZeroPrevPos, touchOnePrevPos);
                float currTouchDeltaMag = Vector2.Distance(touchZero.position, touchOne.position);

                // Only finger 0's movement drives panning; finger 1 contributes only through
                // spacing and angle.
                float dthetaX = (touchZero.deltaPosition[0] / Camera.main.pixelHeight) * Camera.main.fieldOfView;
                float dthetaY = (touchZero.deltaPosition[1] / Camera.main.pixelHeight) * Camera.main.fieldOfView;
                // 57.2957795 is 180/π, turning the Atan2 radians into degrees for the roll.
                float prevTheta = 57.2957795f * Mathf.Atan2(oldVec.y, oldVec.x);
                float curTheta = 57.2957795f * Mathf.Atan2(currVec.y, currVec.x);

                // Translate
                Camera.main.transform.Translate(
                    -Mathf.Tan(dthetaX * Mathf.PI / 180.0f) * 10,
                    -Mathf.Tan(dthetaY * Mathf.PI / 180.0f) * 10,
                    (currTouchDeltaMag - prevTouchDeltaMag) / 50);

                // ROLL
                Camera.main.transform.Rotate(0, 0, (prevTheta - curTheta));

                return;
            }

        }
        else {

            // Pressing mouse button 1 starts a rotate drag from a snapshot of the current pose.
            if (Input.GetMouseButtonDown(1)) {
                Debug.Log("ToolbarNavScript.Update m1 down");
                mMouseButton1down = true;
                set_Down(Input.mousePosition,
                    out m1Down_ScreenPos,
                    out m1Down_CameraPos,
                    out m1Down_CameraRot,
                    out m1Down_CameraFOV,
                    out m1Down_HitRayDistance);
            }
            if (Input.GetMouseButtonUp(1)) {
                Debug.Log("ToolbarNavScript.Update m1 up");
                mMouseButton1down = false;
            }

            // Pressing mouse button 2 starts a pan drag; its snapshot includes the distance to
            // whatever lies under the cursor.
            if (Input.GetMouseButtonDown(2)) {
                Debug.Log("ToolbarNavScript.Update m2 down");
                mMouseButton2down = true;
                set_Down(Input.mousePosition,
                    out m2Down_ScreenPos,
                    out m2Down_CameraPos,
                    out m2Down_CameraRot,
                    out m2Down_CameraFOV,
                    out m2Down_HitRayDistance);
            }
            if (Input.GetMouseButtonUp(2)) {
                Debug.Log("ToolbarNavScript.Update m2 up");
                mMouseButton2down = false;
            }

            if (mMouseButton1down) {
                Vector3 screenCurrPos = Input.mousePosition;
                Vector3 dpos = screenCurrPos - m1Down_ScreenPos;

                float dthetaX = (dpos[0] / Camera.main.pixelHeight) * Camera.main.fieldOfView;
                float dthetaY = (dpos[1] / Camera.main.pixelHeight) * Camera.main.fieldOfView;

                // rotate
                Camera.main.transform.rotation = m1Down_CameraRot;
                Camera.main.transform.Rotate(dthetaY, -dthetaX, 0);
            }
            if (mMouseButton2down) {
                Vector3 screenCurrPos = Input.mousePosition;
                Vector3 dpos = screenCurrPos - m2Down_ScreenPos;

                float dthetaX = (dpos[0] / Camera.main.pixelHeight) * Camera.main.fieldOfView;
                float dthetaY = (dpos[1] / Camera.main.pixelHeight) * Camera.main.fieldOfView;

                // Position is reset to the snapshot, then moved along the camera's current axes.
                // Scaling by the hit distance keeps the grabbed point under the cursor: distance
                // 20 and a 3° drag move about 1.05 units.
                Camera.main.transform.position = m2Down_CameraPos;
                Camera.main.transform.Translate(
                    -Mathf.Tan(dthetaX * Mathf.PI / 180.0f) * m2Down_HitRayDistance,
                    -Mathf.Tan(dthetaY * Mathf.PI / 180.0f) * m2Down_HitRayDistance, 0);
            }

            // Zoom
            float mouseScroll = 0.1f * Input.mouseScrollDelta.y;
            Camera.main.transform.Translate(0, 0, (+mouseScroll));
        }

    }

    /// <summary>
    /// Records where a press began and the camera state then, for the drag code in Update to work
    /// from.
    /// </summary>
    void set_Down(Vector3 aScreenPos, out Vector3 aDownScreenPos, out Vector3 aDownCameraPos, out Quaternion aDownCameraRot, out float aDownCameraFoV, out float aDownCameraDistance)
    {
        aDownScreenPos = aScreenPos;
        aDownCameraPos = Camera.main.transform.position;
        aDownCameraRot = Camera.main.transform.rotation;
        aDownCameraFoV = Camera.main.fieldOfView;
        RaycastHit hit;
        // The ray goes from the camera through the press point; the first collider hit gives the
        // depth used to scale middle-button panning.
        Ray ray = Camera.main.ScreenPointToRay(aScreenPos);
        bool didHitF = Physics.Raycast(ray, out hit);
        if (didHitF) {
            aDownCameraDistance = hit.distance;
        }
        else {
            // With nothing under the point, a depth of 10 units is assumed, the same as the fixed
            // depth the two-finger pan uses.
            aDownCameraDistance = 10;
        }
    }
}
