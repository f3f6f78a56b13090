// Stand-in for the Unity engine (not Unity's code): a console player for the scene that a host
// program builds. It runs frames (Awake, Start, Update, coroutines) and applies commands read as
// text lines in place of a screen, mouse, keyboard and touch screen. As in Unity, an exception
// from a script is logged with its stack trace and the player goes on.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Player
	{
		const int FRAME_MSEC = 33;

		static void Call(MonoBehaviour aScript, string aMethod)
		{
			MethodInfo lMethod = aScript.GetType().GetMethod(aMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try
			{
				// A method declared to return IEnumerator is invoked here and its iterator is
				// dropped, so its body never runs. Unity, by contrast, runs an IEnumerator Start
				// as a coroutine.
				lMethod?.Invoke(aScript, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException.ToString());
			}
		}

		// Awake and Start once each before a script's first Update, then every Update, then the
		// coroutines whose wait is over; input edges last this one frame.
		public static void Frame()
		{
			Time.mClock.Start();
			MonoBehaviour[] lScripts = GameObject.mComponents.OfType<MonoBehaviour>().Where(s => s.gameObject.activeInHierarchy).ToArray();
			foreach (MonoBehaviour lScript in lScripts.Where(s => !s.mAwoken))
			{
				lScript.mAwoken = true;
				Call(lScript, "Awake");
			}
			foreach (MonoBehaviour lScript in lScripts.Where(s => !s.mStarted))
			{
				lScript.mStarted = true;
				Call(lScript, "Start");
			}
			foreach (MonoBehaviour lScript in lScripts.Where(s => s.gameObject.activeInHierarchy))
				Call(lScript, "Update");
			foreach (Coroutine lCoroutine in Coroutine.mRunning.ToArray())
				if (lCoroutine.IsReady() && !lCoroutine.Step())
					Coroutine.mRunning.Remove(lCoroutine);

			Array.Clear(Input.mDown, 0, 3);
			Array.Clear(Input.mUp, 0, 3);
			Input.mouseScrollDelta = new Vector2(0, 0);
			Input.mTouches.RemoveAll(t => t.phase == TouchPhase.Ended);
			for (int i = 0; i < Input.mTouches.Count; i++)
				Input.mTouches[i] = new Touch { fingerId = Input.mTouches[i].fingerId, position = Input.mTouches[i].position, phase = TouchPhase.Stationary };
		}

		public static void Quit()
		{
			foreach (MonoBehaviour lScript in GameObject.mComponents.OfType<MonoBehaviour>().ToArray())
				Call(lScript, "OnApplicationQuit");
			GameObject.mAll.Clear();
			GameObject.mComponents.Clear();
			Coroutine.mRunning.Clear();
			Input.mKeys.Clear();
			Input.mTouches.Clear();
			Time.mClock.Reset();
		}

		// Runs frames at about 30 a second and applies one command read per frame, until quit or
		// the end of the input.
		public static void Run(TextReader aInput)
		{
			ConcurrentQueue<string> lLines = new ConcurrentQueue<string>();
			Thread lReader = new Thread(() =>
			{
				string lLine;
				while ((lLine = aInput.ReadLine()) != null)
					lLines.Enqueue(lLine);
			});
			lReader.IsBackground = true;
			lReader.Start();
			while (true)
			{
				Frame();
				if (lLines.TryDequeue(out string lLine))
				{
					if (lLine.Trim() == "quit")
						break;
					Command(lLine);
				}
				else if (!lReader.IsAlive && lLines.IsEmpty)
					break;
				Thread.Sleep(FRAME_MSEC);
			}
			Quit();
		}

		static T[] Targets<T>(string aPath)
		{
			GameObject lObject = GameObject.Find(aPath);
			if (lObject == null)
				Console.WriteLine("Player: no active object " + aPath);
			return lObject == null ? new T[0] : lObject.GetComponents<T>();
		}

		static float Number(string aText) { return float.Parse(aText, CultureInfo.InvariantCulture); }

		public static void Command(string aLine)
		{
			string[] w = aLine.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				return;
			try
			{
				switch (w[0])
				{
					case "click":
						foreach (IPointerClickHandler lHandler in Targets<IPointerClickHandler>(w[1]))
							lHandler.OnPointerClick(new PointerEventData());
						break;
					case "down":
						foreach (IPointerDownHandler lHandler in Targets<IPointerDownHandler>(w[1]))
							lHandler.OnPointerDown(new PointerEventData());
						break;
					case "up":
						foreach (IPointerUpHandler lHandler in Targets<IPointerUpHandler>(w[1]))
							lHandler.OnPointerUp(new PointerEventData());
						break;
					case "type":
						string[] lParts = aLine.Trim().Split(new[] { ' ' }, 3);
						foreach (InputField lField in Targets<InputField>(w[1]))
						{
							lField.text = lParts.Length > 2 ? lParts[2] : "";
							lField.onEndEdit.Invoke(lField.text);
						}
						break;
					case "select":
						foreach (Dropdown lDropdown in Targets<Dropdown>(w[1]))
							lDropdown.value = int.Parse(w[2]);
						break;
					case "key":
						KeyCode lKey = (KeyCode)Enum.Parse(typeof(KeyCode), w[1]);
						if (w[2] == "down")
							Input.mKeys.Add(lKey);
						else
							Input.mKeys.Remove(lKey);
						break;
					case "mouse":
						Input.mousePosition = new Vector3(Number(w[3]), Number(w[4]));
						(w[2] == "down" ? Input.mDown : Input.mUp)[int.Parse(w[1])] = true;
						break;
					case "move":
						Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]));
						break;
					case "scroll":
						Input.mouseScrollDelta = new Vector2(0, Number(w[1]));
						break;
					case "touch":
						SetTouch(int.Parse(w[1]), w[2], new Vector2(Number(w[3]), Number(w[4])));
						break;
					case "wait":
						float lEnd = Time.time + Number(w[1]);
						while (Time.time < lEnd)
						{
							Thread.Sleep(FRAME_MSEC);
							Frame();
						}
						break;
					case "show":
						Show();
						break;
					case "quit":
						Quit();
						break;
					default:
						Console.WriteLine("Player: unknown command " + w[0]);
						break;
				}
			}
			catch (Exception e)
			{
				Debug.Log(e.ToString());
			}
		}

		static void SetTouch(int aId, string aPhase, Vector2 aPosition)
		{
			int i = Input.mTouches.FindIndex(t => t.fingerId == aId);
			Touch lTouch = i >= 0 ? Input.mTouches[i] : new Touch { fingerId = aId, position = aPosition };
			lTouch.deltaPosition = lTouch.deltaPosition + (aPosition - lTouch.position);
			lTouch.position = aPosition;
			lTouch.phase = aPhase == "began" ? TouchPhase.Began : aPhase == "moved" ? TouchPhase.Moved : TouchPhase.Ended;
			if (i >= 0)
				Input.mTouches[i] = lTouch;
			else
				Input.mTouches.Add(lTouch);
		}

		static void Show()
		{
			foreach (GameObject lObject in GameObject.mAll)
			{
				string lPath = lObject.transform.path;
				if (lObject.GetComponent<Camera>() != null || lObject.name == "Drone")
					Console.WriteLine("{0}: position {1} angles {2}", lPath, lObject.transform.position, lObject.transform.eulerAngles);
				foreach (Component lComponent in lObject.mOwn)
				{
					if (lComponent is Text lText)
						Console.WriteLine("{0}: \"{1}\" {2}", lPath, lText.text, lText.color);
					else if (lComponent is InputField lField)
						Console.WriteLine("{0}: [{1}]", lPath, lField.text);
					else if (lComponent is Dropdown lDropdown)
						Console.WriteLine("{0}: option {1} of ({2})", lPath, lDropdown.value, string.Join(", ", lDropdown.options.Select(o => o.text)));
					else if (lComponent is Button lButton)
						Console.WriteLine("{0}: button{1}", lPath, lButton.interactable ? "" : " (not interactable)");
					else if (lComponent is RawImage lImage)
						Console.WriteLine("{0}: image {1}, {2}", lPath, lObject.activeInHierarchy ? "active" : "inactive",
							lImage.texture == null ? "no texture" : lImage.texture.width + "x" + lImage.texture.height);
				}
			}
		}
	}
}
