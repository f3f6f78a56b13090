using UnityEngine;
using UnityEngine.UI;

// The app's start: makes the parts that the pages share and steps them each frame.
public class App : MonoBehaviour
{
	public Options mOptions;
	public Map mMap;
	public SensorMaster mSensorMaster;
	public DeviceDrone mDeviceDrone;
	public DevicePointer mDevicePointer;

	// null while no dialog is open
	public GameObject mCurrentModalDialog = null;
	public float mScaleFactor = 1.0f;

	Text mTextStatus;
	float mStatusEndTime = -1;

	void Awake()
	{
		Debug.Log("App.Awake");

		Data.mApp = this;

		mOptions = new Options();
		mOptions.Init(this);
		mMap = new Map();
		mMap.Init(this);
		mSensorMaster = new SensorMaster();
		mSensorMaster.Init(this);
		mDeviceDrone = new DeviceDrone();
		mDeviceDrone.Init(this);
		mDevicePointer = new DevicePointer();
		mDevicePointer.Init();

		mTextStatus = GameObject.Find("Text_Status").GetComponent<Text>();
	}

	void Start()
	{
		Debug.Log("App.Start");
		mDeviceDrone.Start();
		mDevicePointer.Start();
	}

	void Update()
	{
		mDeviceDrone.Check();
		mSensorMaster.Step();
		mDevicePointer.Step();

		if (mStatusEndTime >= 0 && Time.time >= mStatusEndTime)
		{
			mStatusEndTime = -1;
			mTextStatus.text = "";
		}
	}

	void OnApplicationQuit()
	{
		Debug.Log("App.OnApplicationQuit");
		mDeviceDrone.Stop();
		mDevicePointer.Stop();
	}

	// aValue is the command progress that a response carries
	public void setStatus(string aText, int aValue, float aDuration)
	{
		Debug.Log("App.setStatus " + aText);
		mTextStatus.text = aText;
		mStatusEndTime = Time.time + aDuration;
	}
}
