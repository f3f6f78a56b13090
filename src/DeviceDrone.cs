/*
 * Exchanges fixed-layout UDP frames with the drone. A background thread receives datagrams and
 * splits them into 88-byte frames that begin with an eight-byte header. It stores the latest GPS,
 * pose, environment, toast and command-response values under a lock, each with its own valid flag.
 * Check, run on the caller's thread, takes each flagged value once, clears its flag and passes it
 * to SensorMaster, the status line or a toast, so the receive thread never calls those directly.
 * SendCommand builds a frame with the same header, a command code, a running send counter and a
 * timestamp, and broadcasts it to the address and port held in Options.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Net;
using System.Net.Sockets;
using System;
using System.Threading;
using UnityEngine.Networking;
using UnityEngine.Video;
using UnityEngine.EventSystems;

public class DeviceDrone
{
	/// <summary>
	/// Offset 24 is where payload fields start in every frame, sent or received; a datagram shorter
	/// than this is dropped.
	/// </summary>
	const int HYPERIONCOM_PACKETSIZE_MIN = 24;
	const int HYPERIONCOM_PACKETSIZE_MAX = 512;
	/// <summary>
	/// Every frame, sent or received, occupies this many bytes, and the receiver moves to the next
	/// frame by this amount whatever the command is.
	/// </summary>
	const int HYPERIONCOM_PACKETSIZE_COMMAND = 88;

	public string mThreadLocalToastText = "";
	public string mThreadLocalResponseText = "";

	public const int PC_TOAST = 200;

	public const int PC_COMMAND_TAKEOFF = 1110;
	public const int PC_COMMAND_LAND = 1120;
	public const int PC_COMMAND_GOTOREL = 1210;
	public const int PC_COMMAND_GOTOABS = 1220;
	public const int PC_COMMAND_GIMBALREL = 1250;
	public const int PC_COMMAND_GIMBALABS = 1260;
	public const int PC_COMMAND_VIDEO_START = 1310;
	public const int PC_COMMAND_VIDEO_STOP = 1320;
	public const int PC_COMMAND_MAP = 1410;
	public const int PC_COMMAND_GOTOFRAME = 1510;

	public const int PC_STREAM_GPS = 2110;
	public const int PC_STREAM_ENV = 2210;
	public const int PC_STREAM_POSE = 3110;

	App mApp;
	SensorMaster mSensorMaster;
	Thread mThread;
	UdpClient mReceivingClient;
	/// <summary>
	/// Guards every mThreadLocal field: the receive thread writes them and Check reads and clears
	/// them. A new frame of a kind overwrites an unread one, so only the latest value of each kind
	/// reaches Check.
	/// </summary>
	object mThreadLock = new object();
	public bool mThreadLocalGPSValid;
	public double mThreadLocalGPSTS;
	public double mThreadLocalGPSLat;
	public double mThreadLocalGPSLon;
	public double mThreadLocalGPSAlt;
	public bool mThreadLocalPoseValid;
	public double mThreadLocalPoseTS;
	public double mThreadLocalPoseX;
	public double mThreadLocalPoseY;
	public double mThreadLocalPoseZ;
	public double mThreadLocalPoseRPY0;
	public double mThreadLocalPoseRPY1;
	public double mThreadLocalPoseRPY2;
	public bool mThreadLocalEnvValid;
	public double mThreadLocalEnvTS;
	public double mThreadLocalEnvTemp;
	public double mThreadLocalEnvBattery;
	public bool mThreadLocalToastValid;
	public bool mThreadLocalResponseValid;
	public int mThreadLocalResponseValue;
	/// <summary>
	/// Incremented by each SendCommand and written into the frame's counter field, so successive
	/// commands carry 1, 2, 3 and so on.
	/// </summary>
	int mSendIter;
	public bool mIsStarted = false;

	public void Init(App aApp)
	{
		mApp = aApp;
		mSensorMaster = mApp.mSensorMaster;
	}

	public void Start()
	{
		Debug.Log("DeviceDrone.Start");
		// Repeated Start calls are ignored, so there is at most one receive thread until Stop
		// clears the flag.
		if (mIsStarted == true)
			return;
		mIsStarted = true;
		mThread = new Thread(WaitForData);
		mThread.IsBackground = true;
		mThread.Start();
	}

	public void Stop()
	{
		Debug.Log("DeviceDrone.Stop");
		if (mIsStarted == false)
			return;
		// Both the thread and the socket are shut down; a later Start creates a new thread, and
		// that thread opens a new socket.
		mIsStarted = false;
		if (mThread != null)
			mThread.Abort();
		if (mReceivingClient != null)
			mReceivingClient.Close();
	}

	public void Check()
	{
		// The toast text is copied out so that MyToast.Show runs after the lock is released,
		// keeping UI work outside the section the receive thread waits on.
		bool aToast = false;
		string aToastText = "";
		lock (mThreadLock)
		{
			// Clearing the flag means a second Check with no new frame in between forwards
			// nothing.
			if (mThreadLocalEnvValid == true)
			{
				mThreadLocalEnvValid = false;
				mSensorMaster.onEnvChanged(
					mThreadLocalEnvTS,
					mThreadLocalEnvTemp, 
					mThreadLocalEnvBattery);
			}
			if (mThreadLocalGPSValid == true)
			{
				mThreadLocalGPSValid = false;
				mSensorMaster.onGPSChanged(
					mThreadLocalGPSTS,
					mThreadLocalGPSLat, 
					mThreadLocalGPSLon, 
					mThreadLocalGPSAlt);
			}
			if (mThreadLocalPoseValid == true)
			{
				mThreadLocalPoseValid = false;
				mSensorMaster.onPoseChanged(
					mThreadLocalPoseTS,
					mThreadLocalPoseX,
					mThreadLocalPoseY,
					mThreadLocalPoseZ,
					mThreadLocalPoseRPY0,
					mThreadLocalPoseRPY1,
					mThreadLocalPoseRPY2);
			}
			if (mThreadLocalToastValid == true)
			{
				mThreadLocalToastValid = false;
				aToast = true;
				aToastText = mThreadLocalToastText;
			}
			if (mThreadLocalResponseValid == true)
			{
				mThreadLocalResponseValid = false;
				mApp.setStatus(mThreadLocalResponseText, mThreadLocalResponseValue, 2.0f);
			}
		}
		if (aToast == true)
		{
			MyToast.Show(mApp, aToastText);
		}
	}

	void WaitForData()
	{
		Debug.Log("DeviceDrone.WaitForData");
		// The port is read only here, so a port changed in Options takes effect only when Start
		// creates a new thread.
		mReceivingClient = new UdpClient(mApp.mOptions.pref_network_receivePort);
		while (true)
		{
			try
			{
				IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
				mReceivingClient.EnableBroadcast = true;
				byte[] data = mReceivingClient.Receive(ref remote);
				// A datagram this short cannot hold a header, command and counter, so it is logged
				// and skipped without taking the lock.
				if (data.Length < HYPERIONCOM_PACKETSIZE_MIN)
				{
					Debug.Log("DeviceDrone.WaitForData ERROR: Received packet too small: "+data.Length+" bytes");
					continue;
				}
				lock (mThreadLock)
				{
					// A datagram may carry several frames back to back, and n is the start of the
					// current one: a 176-byte datagram yields frames at 0 and 88, then stops
					// because 176 + 24 exceeds 176.
					int n = 0;
					while(n+ HYPERIONCOM_PACKETSIZE_MIN <= data.Length)
                    {
						// A frame without the header ends parsing of this datagram, so any later
						// frames in it are not read.
						if (data[n + 0] != 'H' || data[n + 1] != 'Y' || data[n + 2] != 'P' || data[n + 3] != 'E' || data[n + 4] != 'R' || data[n + 5] != 'I' || data[n + 6] != 'O' || data[n + 7] != 'N')
						{
							Debug.Log("DeviceDrone.WaitForData ERROR Header: " + data[n+0] + data[n + 1] + data[n + 2] + data[n + 3] + data[n + 4] + data[n + 5] + data[n + 6] + data[n + 7]);
							break;
						}
						int aCommand = BitConverter.ToInt32(data, n + 8);
						int aIter = BitConverter.ToInt32(data, n + 12);
						// Values are stamped with the local time of receipt, not with the
						// timestamp carried in the frame, and SensorMaster uses these stamps to
						// estimate update intervals.
						double aTS = MyUtils.timestamp;

						switch (aCommand)
						{
							case PC_STREAM_GPS: {
									mThreadLocalGPSValid = true;
									mThreadLocalGPSTS = aTS;
									// Latitude, longitude and altitude are consecutive doubles at
									// frame offsets 24, 32 and 40.
									mThreadLocalGPSLat = BitConverter.ToDouble(data, n + HYPERIONCOM_PACKETSIZE_MIN);
									mThreadLocalGPSLon = BitConverter.ToDouble(data, n + 32);
									mThreadLocalGPSAlt = BitConverter.ToDouble(data, n + 40);
									n += HYPERIONCOM_PACKETSIZE_COMMAND;
								}
								break;
							case PC_STREAM_POSE: {
									mThreadLocalPoseValid = true;
									mThreadLocalPoseTS = aTS;
									// Position and three angles are six consecutive doubles at
									// frame offsets 24 through 64.
									mThreadLocalPoseX = BitConverter.ToDouble(data, n + HYPERIONCOM_PACKETSIZE_MIN);
									mThreadLocalPoseY = BitConverter.ToDouble(data, n + 32);
									mThreadLocalPoseZ = BitConverter.ToDouble(data, n + 40);
									mThreadLocalPoseRPY0 = BitConverter.ToDouble(data, n + 48);
									mThreadLocalPoseRPY1 = BitConverter.ToDouble(data, n + 56);
									mThreadLocalPoseRPY2 = BitConverter.ToDouble(data, n + 64);
									n += HYPERIONCOM_PACKETSIZE_COMMAND;
								}
								break;
							case PC_STREAM_ENV: {
									mThreadLocalEnvValid = true;
									mThreadLocalEnvTS = aTS;
									mThreadLocalEnvTemp = BitConverter.ToDouble(data, n + HYPERIONCOM_PACKETSIZE_MIN);
									mThreadLocalEnvBattery = BitConverter.ToDouble(data, n + 32);
									n += HYPERIONCOM_PACKETSIZE_COMMAND;
								}
								break;
							case PC_TOAST: {
									Debug.Log("DeviceDrone.WaitForData got TOAST");
									string aToastString = "";
									// At most 64 bytes are read from offset 24. The text ends
									// early at a newline, a carriage return or a zero byte, and
									// each byte becomes the char with the same code.
									for (int i = 0; i < 64; i++)
									{
										byte aToastByte = data[n + HYPERIONCOM_PACKETSIZE_MIN + i];
										if (aToastByte == '\n')
											break;
										if (aToastByte == '\r')
											break;
										if (aToastByte == 0)
											break;
										aToastString += ((char)aToastByte).ToString();
									}
									mThreadLocalToastValid = true;
									mThreadLocalToastText = aToastString;
									n += HYPERIONCOM_PACKETSIZE_COMMAND;
								}
								break;
							default: {
									if (aCommand < 0) {
										// this is a response!
										mThreadLocalResponseValid = true;
										// The int at offset 24 selects the status text: below 0
										// means error, 0 acknowledged, 1 to 99 progress and 100 or
										// more complete; for example, 42 gives "Command progress
										// 42%".
										mThreadLocalResponseValue = BitConverter.ToInt32(data, n + HYPERIONCOM_PACKETSIZE_MIN);
										if (mThreadLocalResponseValue < 0)
											mThreadLocalResponseText = "Command ERROR";
										else if (mThreadLocalResponseValue == 0)
											mThreadLocalResponseText = "Command acknowledged";
										else if(mThreadLocalResponseValue<100)
											mThreadLocalResponseText = "Command progress " + mThreadLocalResponseValue + "%";
										else
											mThreadLocalResponseText = "Command Complete";
										n += HYPERIONCOM_PACKETSIZE_COMMAND;
									} else {
										// An unknown non-negative code is skipped by one frame
										// length, so later frames in the same datagram are still
										// read.
										n += HYPERIONCOM_PACKETSIZE_COMMAND;
									}
								} break;
						}
					}
				}
			}
			catch(Exception e)
			{
				// Any failure while receiving or parsing is logged and the loop waits for the next
				// datagram; values set earlier from that datagram stay set.
				Debug.Log(e.ToString());
			}
		}
    }

	/// <summary>
	/// Sends three ints at offsets 24, 28 and 32 and fills the remaining bytes up to 88 with zeros.
	/// </summary>
	public void SendCommand(int aCommand, int aParam0,  int aParam1, int aParam2)
	{
		Byte[] data = new Byte[HYPERIONCOM_PACKETSIZE_COMMAND];
		data[0] = (byte)('H');
		data[1] = (byte)('Y');
		data[2] = (byte)('P');
		data[3] = (byte)('E');
		data[4] = (byte)('R');
		data[5] = (byte)('I');
		data[6] = (byte)('O');
		data[7] = (byte)('N');

		// BitConverter writes each field in the machine's byte order.
		BitConverter.GetBytes(aCommand).CopyTo(data, 8);
		mSendIter++;
		BitConverter.GetBytes(mSendIter).CopyTo(data, 12);
		BitConverter.GetBytes(MyUtils.timestamp).CopyTo(data, 16);

		BitConverter.GetBytes(aParam0).CopyTo(data, 24);
		BitConverter.GetBytes(aParam1).CopyTo(data, 28);
		BitConverter.GetBytes(aParam2).CopyTo(data, 32);
		BitConverter.GetBytes(0).CopyTo(data, 36);
		BitConverter.GetBytes(0).CopyTo(data, 40);
		BitConverter.GetBytes(0).CopyTo(data, 44);
		BitConverter.GetBytes(0).CopyTo(data, 48);
		BitConverter.GetBytes(0).CopyTo(data, 52);
		BitConverter.GetBytes(0).CopyTo(data, 56);
		BitConverter.GetBytes(0).CopyTo(data, 60);
		BitConverter.GetBytes(0).CopyTo(data, 64);
		BitConverter.GetBytes(0).CopyTo(data, 68);
		BitConverter.GetBytes(0).CopyTo(data, 72);
		BitConverter.GetBytes(0).CopyTo(data, 76);
		BitConverter.GetBytes(0).CopyTo(data, 80);
		BitConverter.GetBytes(0).CopyTo(data, 84);

		// A new UdpClient is created and disposed for each command, and the destination is read
		// from Options on every call, so a changed broadcast address applies to the next send.
		using (UdpClient client = new UdpClient())
		{
			client.EnableBroadcast = true;
			IPEndPoint ip = new IPEndPoint(IPAddress.Parse(mApp.mOptions.pref_network_broadcastIP), mApp.mOptions.pref_network_broadcastPort); // endpoint where server is listening
			client.Send(data, data.Length, ip);
		}
	}

	/// <summary>
	/// Uses the same layout up to the timestamp, but eight doubles fill offsets 24 through 80, so
	/// the payload takes the rest of the 88-byte frame.
	/// </summary>
	public void SendCommand(int aCommand, double aParam0, double aParam1, double aParam2, double aParam3, double aParam4, double aParam5, double aParam6, double aParam7)
	{
		Byte[] data = new Byte[HYPERIONCOM_PACKETSIZE_COMMAND];
		data[0] = (byte)('H');
		data[1] = (byte)('Y');
		data[2] = (byte)('P');
		data[3] = (byte)('E');
		data[4] = (byte)('R');
		data[5] = (byte)('I');
		data[6] = (byte)('O');
		data[7] = (byte)('N');

		BitConverter.GetBytes(aCommand).CopyTo(data, 8);
		mSendIter++;
		BitConverter.GetBytes(mSendIter).CopyTo(data, 12);
		BitConverter.GetBytes(MyUtils.timestamp).CopyTo(data, 16);

		BitConverter.GetBytes(aParam0).CopyTo(data, 24);
		BitConverter.GetBytes(aParam1).CopyTo(data, 32);
		BitConverter.GetBytes(aParam2).CopyTo(data, 40);
		BitConverter.GetBytes(aParam3).CopyTo(data, 48);
		BitConverter.GetBytes(aParam4).CopyTo(data, 56);
		BitConverter.GetBytes(aParam5).CopyTo(data, 64);
		BitConverter.GetBytes(aParam6).CopyTo(data, 72);
		BitConverter.GetBytes(aParam7).CopyTo(data, 80);

		using (UdpClient client = new UdpClient())
		{
			client.EnableBroadcast = true;
			IPEndPoint ip = new IPEndPoint(IPAddress.Parse(mApp.mOptions.pref_network_broadcastIP), mApp.mOptions.pref_network_broadcastPort); // endpoint where server is listening
			client.Send(data, data.Length, ip);
		}
	}
}
