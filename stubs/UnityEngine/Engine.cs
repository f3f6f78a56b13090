// Stand-in for the Unity engine (not Unity's code): the scene objects, components, transforms,
// time, logging and stored preferences that the app's scripts call, written from those callers.
// The console player (Player.cs) runs the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class GameObject
	{
		// Every object and every component in the order they were made, for the player.
		internal static readonly List<GameObject> mAll = new List<GameObject>();
		internal static readonly List<Component> mComponents = new List<Component>();

		internal readonly List<Component> mOwn = new List<Component>();
		bool mActive = true;

		public string name;
		public Transform transform { get; }

		public GameObject(string aName, params Type[] aComponents)
		{
			name = aName;
			mAll.Add(this);
			transform = (Transform)AddComponent(aComponents.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			foreach (Type lType in aComponents)
				if (lType != typeof(RectTransform))
					AddComponent(lType);
		}

		Component AddComponent(Type aType)
		{
			Component lComponent = (Component)Activator.CreateInstance(aType);
			lComponent.gameObject = this;
			mOwn.Add(lComponent);
			mComponents.Add(lComponent);
			return lComponent;
		}

		public T GetComponent<T>() { return GetComponents<T>().FirstOrDefault(); }

		public T[] GetComponents<T>() { return mOwn.OfType<T>().ToArray(); }

		public void SetActive(bool aValue) { mActive = aValue; }

		public bool activeSelf { get { return mActive; } }

		public bool activeInHierarchy
		{
			get { return mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		// "A/B" finds an active B whose parent is named A; a plain name finds any active object.
		public static GameObject Find(string aPath)
		{
			string[] lNames = aPath.Split('/');
			foreach (GameObject lObject in mAll)
			{
				if (!lObject.activeInHierarchy)
					continue;
				Transform lT = lObject.transform;
				int i = lNames.Length - 1;
				while (i >= 0 && lT != null && lT.gameObject.name == lNames[i])
				{
					lT = lT.parent;
					i--;
				}
				if (i < 0)
					return lObject;
			}
			return null;
		}
	}

	// As in Unity, a destroyed object compares equal to null.
	public class Object
	{
		bool mDestroyed;

		/// <summary>
		/// Only sets a flag, at once. Unity destroys at the end of the frame and removes the
		/// component from its GameObject; here the component stays, so GetComponent still returns
		/// it.
		/// </summary>
		public static void Destroy(Object aObject) { aObject.mDestroyed = true; }

		static Object Live(Object aObject) { return ReferenceEquals(aObject, null) || aObject.mDestroyed ? null : aObject; }

		public static bool operator ==(Object aA, Object aB) { return ReferenceEquals(Live(aA), Live(aB)); }
		public static bool operator !=(Object aA, Object aB) { return !(aA == aB); }
		public override bool Equals(object aOther) { return base.Equals(aOther); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string name { get { return gameObject.name; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T[] GetComponentsInChildren<T>()
		{
			List<T> lFound = new List<T>();
			if (gameObject.activeInHierarchy)
			{
				lFound.AddRange(gameObject.GetComponents<T>());
				foreach (Transform lChild in transform.mChildren)
					lFound.AddRange(lChild.GetComponentsInChildren<T>());
			}
			return lFound.ToArray();
		}
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken, mStarted;

		public Coroutine StartCoroutine(IEnumerator aRoutine)
		{
			Coroutine lCoroutine = new Coroutine(aRoutine);
			if (lCoroutine.Step())
				Coroutine.mRunning.Add(lCoroutine);
			return lCoroutine;
		}
	}

	public class Coroutine
	{
		internal static readonly List<Coroutine> mRunning = new List<Coroutine>();

		readonly IEnumerator mRoutine;
		float mResumeTime;

		internal Coroutine(IEnumerator aRoutine) { mRoutine = aRoutine; }

		// Runs to the next yield; false when the routine has ended or thrown.
		internal bool Step()
		{
			try
			{
				if (!mRoutine.MoveNext())
					return false;
			}
			catch (Exception e)
			{
				Debug.Log(e.ToString());
				return false;
			}
			if (mRoutine.Current is WaitForSeconds lWait)
				mResumeTime = Time.time + lWait.mSeconds;
			return true;
		}

		internal bool IsReady()
		{
			if (mRoutine.Current is AsyncOperation lOperation)
				return lOperation.isDone;
			return Time.time >= mResumeTime;
		}
	}

	public class AsyncOperation
	{
		internal volatile bool mDone;
		public bool isDone { get { return mDone; } }
	}

	public class WaitForSeconds
	{
		internal readonly float mSeconds;

		public WaitForSeconds(float aSeconds) { mSeconds = aSeconds; }
	}

	public class Transform : Component
	{
		internal readonly List<Transform> mChildren = new List<Transform>();
		Quaternion mLocalRotation = Quaternion.identity;

		public Transform parent { get; private set; }
		public Vector3 localPosition { get; set; }

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
			set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation
		{
			get { return parent == null ? mLocalRotation : parent.rotation * mLocalRotation; }
			set { mLocalRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return mLocalRotation.eulerAngles; }
			set { mLocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 TransformPoint(Vector3 aPoint) { return position + rotation * aPoint; }

		public void Rotate(float aX, float aY, float aZ) { Rotate(aX, aY, aZ, Space.Self); }

		public void Rotate(float aX, float aY, float aZ, Space aSpace)
		{
			if (aSpace == Space.Self)
				mLocalRotation = mLocalRotation * Quaternion.Euler(aX, aY, aZ);
			else
				rotation = Quaternion.Euler(aX, aY, aZ) * rotation;
		}

		public void Translate(float aX, float aY, float aZ) { position = position + rotation * new Vector3(aX, aY, aZ); }

		// The world pose stays as it was.
		public void SetParent(Transform aParent)
		{
			Vector3 lPosition = position;
			Quaternion lRotation = rotation;
			parent?.mChildren.Remove(this);
			parent = aParent;
			aParent?.mChildren.Add(this);
			position = lPosition;
			rotation = lRotation;
		}

		internal string path { get { return parent == null ? name : parent.path + "/" + name; } }
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		/// <summary>
		/// SetSizeWithCurrentAnchors writes the size straight into sizeDelta. In Unity, sizeDelta
		/// equals the size only when the anchors coincide; this stub has no anchors.
		/// </summary>
		public Vector2 sizeDelta;

		public void SetSizeWithCurrentAnchors(Axis aAxis, float aSize)
		{
			if (aAxis == Axis.Horizontal)
				sizeDelta.x = aSize;
			else
				sizeDelta.y = aSize;
		}
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// The size is fixed at 800 by 600 here, whereas Unity's pixelWidth and pixelHeight follow
		/// the screen or render target.
		/// </summary>
		internal const int pixelWidth = 800;

		public float fieldOfView = 60;
		public int pixelHeight { get { return 600; } }

		public static Camera main
		{
			get { return GameObject.mComponents.OfType<Camera>().FirstOrDefault(c => c.gameObject.activeInHierarchy); }
		}

		public Ray ScreenPointToRay(Vector3 aScreenPoint)
		{
			float lScale = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) / (pixelHeight / 2f);
			Vector3 lDirection = new Vector3((aScreenPoint.x - pixelWidth / 2f) * lScale, (aScreenPoint.y - pixelHeight / 2f) * lScale, 1);
			// The direction is left unnormalised, with z = 1 before rotation. Unity's rays carry a
			// unit direction.
			return new Ray(transform.position, transform.rotation * lDirection);
		}
	}

	public class Canvas : Behaviour
	{
		// Layout is not computed, so there is nothing to bring up to date.
		public static void ForceUpdateCanvases() { }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int aWidth, int aHeight) { width = aWidth; height = aHeight; }
	}

	public static class Debug
	{
		public static void Log(object aMessage) { Console.WriteLine(aMessage); }
	}

	public static class Time
	{
		/// <summary>
		/// Unlike Unity, where Time.time stays fixed within a frame, the time is read from this
		/// clock on every call, so two reads in one Update can differ.
		/// </summary>
		internal static Stopwatch mClock = new Stopwatch();

		// Real seconds since the player's first frame.
		public static float time { get { return (float)mClock.Elapsed.TotalSeconds; } }
	}

	public static class Application
	{
		// The console player stands in for the editor's play mode, mouse included.
		public static bool isEditor { get { return true; } }
	}

	// Kept as lines "key<TAB>kind<TAB>value" in playerprefs.txt, or the file PLAYERPREFS_FILE names.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> mValues;

		static string FileName { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt"; } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (mValues != null)
					return mValues;
				mValues = new Dictionary<string, object>();
				if (File.Exists(FileName))
					foreach (string lLine in File.ReadAllLines(FileName))
					{
						string[] lParts = lLine.Split(new[] { '\t' }, 3);
						if (lParts.Length < 3)
							continue;
						if (lParts[1] == "int")
							mValues[lParts[0]] = int.Parse(lParts[2], CultureInfo.InvariantCulture);
						else if (lParts[1] == "float")
							mValues[lParts[0]] = float.Parse(lParts[2], CultureInfo.InvariantCulture);
						else
							mValues[lParts[0]] = lParts[2];
					}
				return mValues;
			}
		}

		static T Get<T>(string aKey, T aDefault)
		{
			return Values.TryGetValue(aKey, out object lValue) && lValue is T lTyped ? lTyped : aDefault;
		}

		public static void SetInt(string aKey, int aValue) { Values[aKey] = aValue; }
		public static void SetFloat(string aKey, float aValue) { Values[aKey] = aValue; }
		public static void SetString(string aKey, string aValue) { Values[aKey] = aValue; }
		public static int GetInt(string aKey) { return Get(aKey, 0); }
		public static float GetFloat(string aKey) { return Get(aKey, 0f); }
		public static string GetString(string aKey) { return Get(aKey, ""); }
		public static bool HasKey(string aKey) { return Values.ContainsKey(aKey); }

		/// <summary>
		/// Values reach the file only here. Unlike Unity, nothing is written on quit, so changes
		/// made without a Save are lost when the program ends.
		/// </summary>
		public static void Save()
		{
			File.WriteAllLines(FileName, Values.Select(p => string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}",
				p.Key, p.Value is int ? "int" : p.Value is float ? "float" : "string", p.Value)));
		}
	}

	public enum KeyCode { None, LeftShift }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		internal int fingerId;
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	// Set by the console player's commands; a button's down and up edges last one frame.
	public static class Input
	{
		internal static readonly bool[] mDown = new bool[3], mUp = new bool[3];
		internal static readonly HashSet<KeyCode> mKeys = new HashSet<KeyCode>();
		internal static readonly List<Touch> mTouches = new List<Touch>();

		public static Vector3 mousePosition { get; internal set; }
		public static Vector2 mouseScrollDelta { get; internal set; }

		public static bool GetMouseButtonDown(int aButton) { return mDown[aButton]; }
		public static bool GetMouseButtonUp(int aButton) { return mUp[aButton]; }
		public static bool GetKey(KeyCode aKey) { return mKeys.Contains(aKey); }

		public static int touchCount { get { return mTouches.Count; } }
		public static Touch[] touches { get { return mTouches.ToArray(); } }
		public static Touch GetTouch(int aIndex) { return mTouches[aIndex]; }
	}
}
