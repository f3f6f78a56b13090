/*
 * Shows aText in the app's status line, cleared after two seconds.
 */
using UnityEngine;

public class MyToast
{
	public static void Show(App aApp, string aText)
	{
		Debug.Log("MyToast.Show " + aText);
		aApp.setStatus(aText, 0, 2.0f);
	}
}
