/*
 * Drives the app end to end through Rig, which builds the scene with PlayerPrefs aimed at the
 * test's own ports. The tests send datagrams shaped like the drone's telemetry to the receive
 * port, then read the sensor store, the map's drone transform and the status line. One test calls
 * the sensor store's interval and connection methods directly with chosen timestamps. Another
 * feeds mouse commands to check tap and long tap.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class AppTests
{
	[Fact]
	public void StartsFromPlayerPrefsAndTakesTelemetry()
	{
		using (Rig lRig = new Rig())
		{
			// Rig's constructor has already run one frame, so these asserts see the state the
			// scripts left after Awake and Start.
			Assert.NotNull(Data.mApp);
			Assert.Equal("127.0.0.1", Data.mApp.mOptions.pref_network_broadcastIP);
			Assert.Equal(lRig.mReceivePort, Data.mApp.mOptions.pref_network_receivePort);
			Assert.Equal("Default Camera", Rig.Text("Text_Status").text);

			// Packet writes the doubles from byte 24, after 8 magic bytes and the code at byte 8.
			// For an environment packet the temperature comes first and the battery second.
			lRig.Receive(Rig.Packet(DeviceDrone.PC_STREAM_ENV, 21.5, 0.42));
			Assert.Equal(21.5, Data.mApp.mSensorMaster.mDataEnvTemp);
		}
	}

	[Fact]
	public void TelemetryReachesSensorsMapAndStatusLine()
	{
		using (Rig lRig = new Rig())
		{
			// All three packets travel in one datagram, so the app takes several packets from one
			// receive. The pose's sixth value, a quarter turn in radians, shows up as 90 degrees
			// about z on the map drone.
			lRig.Receive(Rig.Packet(DeviceDrone.PC_STREAM_GPS, 48.1, 11.5, 520),
				Rig.Packet(DeviceDrone.PC_STREAM_POSE, 1, 2, 3, 0, 0, Mathf.PI / 2),
				Rig.Packet(DeviceDrone.PC_STREAM_ENV, 19.5, 0.8));
			SensorMaster lSensors = Data.mApp.mSensorMaster;
			Assert.Equal(new[] { 48.1, 11.5, 520, 1, 2, 3, 19.5, 0.8 }, new[] { lSensors.mDataGPSLat, lSensors.mDataGPSLon, lSensors.mDataGPSAlt,
				lSensors.mDataPoseX, lSensors.mDataPoseY, lSensors.mDataPoseZ, lSensors.mDataEnvTemp, lSensors.mDataEnvBattery });
			Transform lDrone = GameObject.Find("Map/Drone").transform;
			Assert.Equal(new Vector3(1, 2, 3), lDrone.localPosition);
			Assert.Equal(90f, lDrone.localEulerAngles.z, 3);

			byte[] lToast = Rig.Packet(DeviceDrone.PC_TOAST);
			// The toast text sits where the doubles would start. The trailing newline does not
			// appear in the status line.
			Encoding.ASCII.GetBytes("Hello\n").CopyTo(lToast, 24);
			lRig.Receive(lToast);
			Assert.Equal("Hello", Rig.Text("Text_Status").text);
			foreach (int lValue in new[] { -1, 0, 50, 100 })
			{
				// A command response carries an int at byte 24. For the four values tried, the
				// expected text is ERROR for -1, acknowledged for 0, progress for 50 and Complete
				// for 100.
				byte[] lResponse = Rig.Packet(-1110);
				BitConverter.GetBytes(lValue).CopyTo(lResponse, 24);
				lRig.Receive(lResponse);
				Assert.Equal(lValue < 0 ? "Command ERROR" : lValue == 0 ? "Command acknowledged" : lValue < 100 ? "Command progress 50%" : "Command Complete",
					Rig.Text("Text_Status").text);
			}

			byte[] lBad = Rig.Packet(DeviceDrone.PC_STREAM_ENV, 5, 0.5);
			// A packet with spoiled magic and one cut to 23 bytes, short of the first double, must
			// both be ignored, so the temperature stays at 19.5.
			lBad[0] = (byte)'X';
			lRig.Receive(lBad);
			lRig.Receive(Rig.Packet(DeviceDrone.PC_STREAM_ENV, 5, 0.5).Take(23).ToArray());
			Assert.Equal(19.5, lSensors.mDataEnvTemp);
		}
	}

	[Fact]
	public void SensorIntervalsSmoothAndConnectionCountersFollowStaleness()
	{
		using (Rig lRig = new Rig())
		{
			SensorMaster lSensors = Data.mApp.mSensorMaster;
			double lNow = MyUtils.timestamp;
			// the first reading after Init's 40 s old start
			lSensors.onGPSChanged(lNow, 0, 0, 0);
			Assert.Equal(40, lSensors.mDataGPSDt_sec, 3);
			int lOK = 0;
			// A check 0.5 s after the last reading counts one more good check and sets the
			// interval to that 0.5 s.
			lSensors.check_connected(lNow + 0.5, ref lOK, ref lSensors.mDataGPSLastTime_sec, ref lSensors.mDataGPSDt_sec);
			Assert.Equal(new[] { 1, 0.5 }, new[] { lOK, lSensors.mDataGPSDt_sec });
			lSensors.onGPSChanged(lNow + 1, 0, 0, 0);
			// Each reading smooths the interval as 0.9 of the old value plus 0.1 of the new gap:
			// 0.9 × 0.5 + 0.1 × 1 = 0.55.
			Assert.Equal(0.9 * 0.5 + 0.1 * 1, lSensors.mDataGPSDt_sec, 6);
			// A reading dated before the previous one adds nothing for its gap, which leaves 0.9 ×
			// 0.55 = 0.495.
			lSensors.onGPSChanged(lNow + 0.5, 0, 0, 0);
			Assert.Equal(0.9 * 0.55, lSensors.mDataGPSDt_sec, 6);
			lSensors.check_connected(lNow + 1, ref lOK, ref lSensors.mDataGPSLastTime_sec, ref lSensors.mDataGPSDt_sec);
			Assert.Equal(2, lOK);

			// A stale check turns the positive count into -1 and sets the interval to 30. A
			// further stale check takes the count on down to -2.
			lSensors.check_connected(lNow + 30.5, ref lOK, ref lSensors.mDataGPSLastTime_sec, ref lSensors.mDataGPSDt_sec);
			Assert.Equal(new double[] { -1, 30 }, new double[] { lOK, lSensors.mDataGPSDt_sec });
			lSensors.check_connected(lNow + 31.5, ref lOK, ref lSensors.mDataGPSLastTime_sec, ref lSensors.mDataGPSDt_sec);
			Assert.Equal(-2, lOK);

			lSensors.onGPSChanged(lNow + 100, 0, 0, 0);
			// After the long gap the expected value weights the gap at 40 rather than its full
			// length: 0.9 × 30 + 0.1 × 40 = 31.
			Assert.Equal(0.9 * 30 + 0.1 * 40, lSensors.mDataGPSDt_sec, 6);
			lSensors.check_connected(lNow + 100.25, ref lOK, ref lSensors.mDataGPSLastTime_sec, ref lSensors.mDataGPSDt_sec);
			// A fresh check after a reading restarts the count at 1 from its negative value.
			Assert.Equal(new[] { 1, 0.25 }, new[] { lOK, lSensors.mDataGPSDt_sec });
		}
	}

	[Fact]
	public void PointerGivesTapForShortAndLongTapForHeldPress()
	{
		using (Rig lRig = new Rig())
		{
			DevicePointer lPointer = Data.mApp.mDevicePointer;
			// A press and release in two consecutive frames is a short press, reported as a tap at
			// the press position.
			Rig.Frames("mouse 0 down 100 200", "mouse 0 up 100 200");
			Assert.Equal(new[] { DevicePointer.ACTION_TAP, 100, 200 }, new[] { lPointer.mAction, (int)lPointer.mActionx, (int)lPointer.mActiony });

			Rig.Frames("mouse 0 down 100 200");
			float lDown = Time.time;
			// Until runs frames about 30 ms apart for up to 2 s. The long tap must not come before
			// 0.45 s of holding.
			Assert.True(Rig.Until(() => lPointer.mAction != DevicePointer.ACTION_NONE, 2));
			Assert.Equal(DevicePointer.ACTION_LONGTAP, lPointer.mAction);
			Assert.True(Time.time - lDown >= 0.45f);
			Rig.Frames("mouse 0 up 100 200");
			// Releasing after the long tap leaves no action pending.
			Assert.Equal(DevicePointer.ACTION_NONE, lPointer.mAction);
		}
	}
}
