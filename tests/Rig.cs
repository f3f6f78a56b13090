using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The scene as example/ builds it, run by the console player, with PlayerPrefs pointing the app at
// 127.0.0.1 and at ports of this test's own; a UDP socket of the test plays the drone.
public class Rig : IDisposable
{
	public readonly UdpClient mDrone = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
	public readonly int mReceivePort = FreePort();
	public readonly int mHttpPort = FreePort();
	public int mRequests;
	HttpListener mHttp;

	public Rig()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "tests-playerprefs.txt"));
		PlayerPrefs.SetString("pref_network_broadcastIP", "127.0.0.1");
		PlayerPrefs.SetInt("pref_network_broadcastPort", ((IPEndPoint)mDrone.Client.LocalEndPoint).Port);
		PlayerPrefs.SetInt("pref_network_receivePort", mReceivePort);
		PlayerPrefs.SetString("pref_network_imagestreamURL", "http://127.0.0.1:" + mHttpPort + "/?action=snapshot");
		mDrone.Client.ReceiveTimeout = 2000;
		Program.BuildScene();
		Player.Frame();
		for (int i = 0; i < 200 && !IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners().Any(e => e.Port == mReceivePort); i++)
			Thread.Sleep(10);
	}

	public void Dispose()
	{
		Player.Quit();
		mDrone.Close();
		mHttp?.Close();
	}

	static int FreePort()
	{
		TcpListener lListener = new TcpListener(IPAddress.Loopback, 0);
		lListener.Start();
		int lPort = ((IPEndPoint)lListener.LocalEndpoint).Port;
		lListener.Stop();
		return lPort;
	}

	public static T Find<T>(string aPath) { return GameObject.Find(aPath).GetComponent<T>(); }
	public static Text Text(string aPath) { return Find<Text>(aPath); }

	public static void Frames(params string[] aCommands)
	{
		foreach (string lCommand in aCommands)
		{
			Player.Command(lCommand);
			Player.Frame();
		}
	}

	// The next command packet the app sent to the drone.
	public byte[] Sent()
	{
		IPEndPoint lFrom = null;
		return mDrone.Receive(ref lFrom);
	}

	// The next command's code and its first int parameter.
	public int[] SentIndex()
	{
		byte[] lSent = Sent();
		return new[] { Code(lSent), Int(lSent, 0) };
	}

	public void NothingSent()
	{
		Thread.Sleep(100);
		Assert.Equal(0, mDrone.Available);
	}

	public static int Code(byte[] aPacket) { return BitConverter.ToInt32(aPacket, 8); }
	public static int Int(byte[] aPacket, int aIndex) { return BitConverter.ToInt32(aPacket, 24 + 4 * aIndex); }
	public static double[] Doubles(byte[] aPacket) { return Enumerable.Range(0, 8).Select(i => BitConverter.ToDouble(aPacket, 24 + 8 * i)).ToArray(); }

	public static byte[] Packet(int aCommand, params double[] aValues)
	{
		byte[] lPacket = new byte[88];
		Encoding.ASCII.GetBytes("HYPERION").CopyTo(lPacket, 0);
		BitConverter.GetBytes(aCommand).CopyTo(lPacket, 8);
		for (int i = 0; i < aValues.Length; i++)
			BitConverter.GetBytes(aValues[i]).CopyTo(lPacket, 24 + 8 * i);
		return lPacket;
	}

	// Sends one datagram of the packets to the app and runs frames until it has been taken in.
	public void Receive(params byte[][] aPackets)
	{
		byte[] lData = aPackets.SelectMany(p => p).ToArray();
		using (UdpClient lClient = new UdpClient())
			lClient.Send(lData, lData.Length, new IPEndPoint(IPAddress.Loopback, mReceivePort));
		Thread.Sleep(100);
		Player.Frame();
	}

	// Answers the camera URL with 404 for the first aFailures requests, then with a 320x240 JPEG.
	public void ServeSnapshots(int aFailures)
	{
		MemoryStream lJpeg = new MemoryStream();
		using (Bitmap lImage = new Bitmap(320, 240))
			lImage.Save(lJpeg, ImageFormat.Jpeg);
		mHttp = new HttpListener();
		mHttp.Prefixes.Add("http://127.0.0.1:" + mHttpPort + "/");
		mHttp.Start();
		new Thread(() =>
		{
			try
			{
				while (true)
				{
					HttpListenerResponse lResponse = mHttp.GetContext().Response;
					if (Interlocked.Increment(ref mRequests) <= aFailures)
						lResponse.StatusCode = 404;
					else
						lResponse.OutputStream.Write(lJpeg.ToArray(), 0, (int)lJpeg.Length);
					lResponse.Close();
				}
			}
			catch (Exception)
			{
				// closed at the end of the test
			}
		}) { IsBackground = true }.Start();
	}

	// Runs frames until aDone holds, for at most aSeconds.
	public static bool Until(Func<bool> aDone, float aSeconds)
	{
		float lEnd = UnityEngine.Time.time + aSeconds;
		while (!aDone() && UnityEngine.Time.time < lEnd)
		{
			Thread.Sleep(30);
			Player.Frame();
		}
		return aDone();
	}
}
