/*
 * Holds the network settings used by DeviceDrone. Init loads them from PlayerPrefs, and the
 * update_ methods save each change immediately. The static load helpers return a stored value if
 * present, otherwise a fallback, and write that fallback back so the key exists next time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Options
{
	App mApp;

	/// <summary>
	/// Waits the given number of seconds and then runs the action; as an iterator it does nothing
	/// until a MonoBehaviour starts it as a coroutine.
	/// </summary>
	IEnumerator WaitAndDo(double time, System.Action action)
	{
		yield return new WaitForSeconds((float)time);

		action();
	}

	public Options()
    {
		Debug.Log("Options.constructor");
	}

	public void Init(App aApp)
	{
		mApp = aApp;

		Debug.Log("Options.Init");

		// Each setting passes its own name as both keys, so a missing key falls back to the given
		// default, which is then saved.
		pref_network_broadcastIP = pref_load_string("pref_network_broadcastIP", "pref_network_broadcastIP", "255.255.255.255");
		pref_network_broadcastPort = pref_load_int("pref_network_broadcastPort", "pref_network_broadcastPort", 7001);
		pref_network_receivePort = pref_load_int("pref_network_receivePort", "pref_network_receivePort", 7001);
		pref_network_imagestreamURL = pref_load_string("pref_network_imagestreamURL", "pref_network_imagestreamURL", "http://192.168.2.7:7080/?action=snapshot");
	}

	public static void pref_save_int(int aValue, string aKey)
	{
		PlayerPrefs.SetInt(aKey, aValue);
		PlayerPrefs.Save();
	}

	public static void pref_save_double(double aValue, string aKey)
	{
		// PlayerPrefs stores floats, so doubles lose precision: 0.1 reads back as about
		// 0.100000001.
		PlayerPrefs.SetFloat(aKey, (float)aValue);
		PlayerPrefs.Save();
	}

	public static void pref_save_string(string aValue, string aKey)
	{
		PlayerPrefs.SetString(aKey, aValue);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Looks up aKey, then aKeyOld, and otherwise uses aDefault. The value found is saved under
	/// aKey, so later calls take the first branch.
	/// </summary>
	public static int pref_load_int(string aKey, string aKeyOld, int aDefault)
	{
		if (PlayerPrefs.HasKey(aKey) == true)
			return PlayerPrefs.GetInt(aKey);
		int aValue = aDefault;
		if (PlayerPrefs.HasKey(aKeyOld) == true)
			aValue = PlayerPrefs.GetInt(aKeyOld);
		pref_save_int(aValue, aKey);
		return aValue;
	}

	public static double pref_load_double(string aKey, string aKeyOld,  double aDefault)
	{
		if (PlayerPrefs.HasKey(aKey) == true)
			return PlayerPrefs.GetFloat(aKey);
		double aValue = aDefault;
		if (PlayerPrefs.HasKey(aKeyOld) == true)
			aValue = PlayerPrefs.GetFloat(aKeyOld);
		pref_save_double(aValue, aKey);
		return aValue;
	}

	public static string pref_load_string(string aKey, string aKeyOld, string aDefault)
	{
		if (PlayerPrefs.HasKey(aKey) == true)
			return PlayerPrefs.GetString(aKey);
		string aValue = aDefault;
		if (PlayerPrefs.HasKey(aKeyOld) == true)
			aValue = PlayerPrefs.GetString(aKeyOld);
		pref_save_string(aValue, aKey);
		return aValue;
	}

	public string pref_network_broadcastIP;
	public int pref_network_broadcastPort;
	public int pref_network_receivePort;
	public string pref_network_imagestreamURL;

	/// <summary>
	/// Each update sets the in-memory field and persists it at once. DeviceDrone reads the
	/// broadcast settings on every send, but reads the receive port only when its thread starts.
	/// </summary>
	public void update_pref_network_broadcastIP(string aValue)
	{
		pref_network_broadcastIP = aValue;
		pref_save_string(aValue, "pref_network_broadcastIP");
	}
	public void update_pref_network_broadcastPort(int aValue)
	{
		pref_network_broadcastPort = aValue;
		pref_save_int(aValue, "pref_network_broadcastPort");
	}
	public void update_pref_network_receivePort(int aValue)
	{
		pref_network_receivePort = aValue;
		pref_save_int(aValue, "pref_network_receivePort");
	}
	public void update_pref_network_imagestreamURL(string aValue)
	{
		pref_network_imagestreamURL = aValue;
		pref_save_string(aValue, "pref_network_imagestreamURL");
	}
}
