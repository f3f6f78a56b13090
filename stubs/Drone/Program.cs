// Stand-in for the drone (not the device's software): plays the device for the app on 127.0.0.1.
// It prints each HYPERION command packet it receives, decoded, answers it with response packets,
// keeps a pose that follows the commands, sends GPS, POSE and ENV telemetry once a second and
// answers any HTTP GET with a camera snapshot drawn with System.Drawing. The packet layout is the
// one that src/DeviceDrone.cs reads and writes.
//   mono Drone.exe [commandPort 7002] [appPort 7001] [httpPort 7080]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class Drone
{
	const int PACKETSIZE = 88;
	const int PC_TOAST = 200;
	const int PC_COMMAND_TAKEOFF = 1110;
	const int PC_COMMAND_LAND = 1120;
	const int PC_COMMAND_GOTOREL = 1210;
	const int PC_COMMAND_GOTOABS = 1220;
	const int PC_STREAM_GPS = 2110;
	const int PC_STREAM_ENV = 2210;
	const int PC_STREAM_POSE = 3110;

	static readonly Dictionary<int, string> NAMES = new Dictionary<int, string> {
		{ 1110, "TAKEOFF" }, { 1120, "LAND" }, { 1210, "GOTOREL" }, { 1220, "GOTOABS" }, { 1250, "GIMBALREL" },
		{ 1260, "GIMBALABS" }, { 1310, "VIDEO_START" }, { 1320, "VIDEO_STOP" }, { 1410, "MAP" }, { 1510, "GOTOFRAME" } };

	static UdpClient mSocket;
	static IPEndPoint mApp;
	static readonly object mLock = new object();
	static double mX, mY, mZ, mYaw;
	static double mBattery = 1.0;
	static int mIter;
	static int mSnapshots;

	static double Timestamp { get { return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; } }

	static void Main(string[] aArgs)
	{
		int lCommandPort = aArgs.Length > 0 ? int.Parse(aArgs[0]) : 7002;
		int lAppPort = aArgs.Length > 1 ? int.Parse(aArgs[1]) : 7001;
		int lHttpPort = aArgs.Length > 2 ? int.Parse(aArgs[2]) : 7080;
		mSocket = new UdpClient(new IPEndPoint(IPAddress.Loopback, lCommandPort));
		mApp = new IPEndPoint(IPAddress.Loopback, lAppPort);

		HttpListener lListener = new HttpListener();
		lListener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", lHttpPort));
		lListener.Start();
		new Thread(() => ServeSnapshots(lListener)) { IsBackground = true }.Start();
		new Thread(SendTelemetry) { IsBackground = true }.Start();
		Console.WriteLine("Drone: commands on 127.0.0.1:{0}, telemetry to 127.0.0.1:{1}, snapshots on http://127.0.0.1:{2}/", lCommandPort, lAppPort, lHttpPort);

		while (true)
		{
			IPEndPoint lFrom = null;
			byte[] lData = mSocket.Receive(ref lFrom);
			for (int n = 0; n + PACKETSIZE <= lData.Length; n += PACKETSIZE)
				OnCommand(lData, n);
		}
	}

	static byte[] Packet(int aCommand)
	{
		byte[] lPacket = new byte[PACKETSIZE];
		Encoding.ASCII.GetBytes("HYPERION").CopyTo(lPacket, 0);
		BitConverter.GetBytes(aCommand).CopyTo(lPacket, 8);
		BitConverter.GetBytes(Interlocked.Increment(ref mIter)).CopyTo(lPacket, 12);
		BitConverter.GetBytes(Timestamp).CopyTo(lPacket, 16);
		return lPacket;
	}

	static byte[] Packet(int aCommand, params double[] aValues)
	{
		byte[] lPacket = Packet(aCommand);
		for (int i = 0; i < aValues.Length; i++)
			BitConverter.GetBytes(aValues[i]).CopyTo(lPacket, 24 + 8 * i);
		return lPacket;
	}

	static void Send(byte[] aData) { mSocket.Send(aData, aData.Length, mApp); }

	static void Toast(string aText)
	{
		byte[] lPacket = Packet(PC_TOAST);
		Encoding.ASCII.GetBytes(aText).CopyTo(lPacket, 24);
		Send(lPacket);
	}

	static void OnCommand(byte[] aData, int n)
	{
		if (Encoding.ASCII.GetString(aData, n, 8) != "HYPERION")
		{
			Console.WriteLine("Drone: packet with a bad header");
			return;
		}
		int lCommand = BitConverter.ToInt32(aData, n + 8);
		string lName = NAMES.TryGetValue(lCommand, out string lKnown) ? lKnown : "UNKNOWN";
		string lParams;
		lock (mLock)
		{
			if (lCommand == PC_COMMAND_GOTOREL || lCommand == PC_COMMAND_GOTOABS)
			{
				double[] p = Enumerable.Range(0, 8).Select(i => BitConverter.ToDouble(aData, n + 24 + 8 * i)).ToArray();
				lParams = string.Join(", ", p.Select(v => v.ToString(CultureInfo.InvariantCulture)));
				if (lCommand == PC_COMMAND_GOTOREL)
				{
					mX += p[0];
					mY += p[1];
					mZ += p[2];
					mYaw += p[5];
				}
				else
				{
					mX = p[0];
					mY = p[1];
					mZ = p[2];
				}
			}
			else
			{
				lParams = string.Join(", ", Enumerable.Range(0, 3).Select(i => BitConverter.ToInt32(aData, n + 24 + 4 * i)));
				if (lCommand == PC_COMMAND_TAKEOFF)
					mZ = 1;
				if (lCommand == PC_COMMAND_LAND)
					mZ = 0;
			}
		}
		Console.WriteLine("Drone: {0} {1} #{2} ({3})", lName, lCommand, BitConverter.ToInt32(aData, n + 12), lParams);

		foreach (int lValue in new[] { 0, 100 })
		{
			byte[] lResponse = Packet(-lCommand);
			BitConverter.GetBytes(lValue).CopyTo(lResponse, 24);
			Send(lResponse);
		}
		if (lCommand == PC_COMMAND_TAKEOFF)
			Toast("Drone took off");
		if (lCommand == PC_COMMAND_LAND)
			Toast("Drone landed");
	}

	// One datagram a second: GPS, POSE and ENV packets; the battery drains.
	static void SendTelemetry()
	{
		Random lRandom = new Random();
		while (true)
		{
			byte[] lData;
			lock (mLock)
			{
				mBattery = Math.Max(0, mBattery - 0.002);
				lData = Packet(PC_STREAM_GPS, 48.0 + mY / 111111, 11.0 + mX / 74000, 500 + mZ)
					.Concat(Packet(PC_STREAM_POSE, mX, mY, mZ, 0, 0, mYaw))
					.Concat(Packet(PC_STREAM_ENV, 20 + lRandom.NextDouble(), mBattery)).ToArray();
			}
			Send(lData);
			Thread.Sleep(1000);
		}
	}

	// Any GET: a 640x480 JPEG in a new colour each time.
	static void ServeSnapshots(HttpListener aListener)
	{
		while (true)
		{
			HttpListenerContext lContext = aListener.GetContext();
			int lCount = Interlocked.Increment(ref mSnapshots);
			using (Bitmap lImage = new Bitmap(640, 480))
			{
				using (Graphics lGraphics = Graphics.FromImage(lImage))
				using (Brush lBrush = new SolidBrush(Color.White))
				{
					lGraphics.Clear(Color.FromArgb(lCount * 37 % 256, lCount * 91 % 256, lCount * 53 % 256));
					lGraphics.FillEllipse(lBrush, lCount * 20 % 600, 200, 40, 40);
				}
				lContext.Response.ContentType = "image/jpeg";
				lImage.Save(lContext.Response.OutputStream, ImageFormat.Jpeg);
			}
			lContext.Response.Close();
		}
	}
}
