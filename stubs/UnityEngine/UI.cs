// Stand-in for the Unity engine (not Unity's code): the UI widgets, events and pointer handlers
// that the app's scripts call, written from those callers. Nothing is drawn; the console
// player's commands click, press and type into them, and its show command prints them.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 aArg0);

	public class UnityEvent
	{
		readonly List<UnityAction> mListeners = new List<UnityAction>();

		public void AddListener(UnityAction aCall) { mListeners.Add(aCall); }

		public void Invoke()
		{
			foreach (UnityAction lCall in mListeners.ToArray())
				lCall();
		}
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> aCall) { mListeners.Add(aCall); }

		public void Invoke(T0 aArg0)
		{
			foreach (UnityAction<T0> lCall in mListeners.ToArray())
				lCall(aArg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public interface IPointerClickHandler { void OnPointerClick(PointerEventData aEventData); }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData aEventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData aEventData); }

	public class EventSystem
	{
		public static EventSystem current { get; } = new EventSystem();

		// The console's mouse commands point at the 3D view; UI objects are reached by name.
		public bool IsPointerOverGameObject() { return false; }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Button : MonoBehaviour, IPointerClickHandler
	{
		public bool interactable = true;
		public UnityEvent onClick { get; } = new UnityEvent();

		public void OnPointerClick(PointerEventData aEventData)
		{
			if (interactable && gameObject.activeInHierarchy)
				onClick.Invoke();
		}
	}

	public class Text : MonoBehaviour
	{
		public string text = "";
		public Color color = new Color(0.196f, 0.196f, 0.196f, 1);
	}

	public class InputField : MonoBehaviour
	{
		public string text = "";
		public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
	}

	public class Dropdown : MonoBehaviour
	{
		public class OptionData
		{
			public string text;
		}

		int mValue;

		public List<OptionData> options { get; } = new List<OptionData>();

		public int value
		{
			get { return mValue; }
			set { SetValueWithoutNotify(value); }
		}

		public void SetValueWithoutNotify(int aValue) { mValue = System.Math.Max(0, System.Math.Min(aValue, options.Count - 1)); }

		public void ClearOptions()
		{
			options.Clear();
			mValue = 0;
		}

		public void AddOptions(List<string> aOptions)
		{
			foreach (string lText in aOptions)
				options.Add(new OptionData { text = lText });
		}
	}

	public class RawImage : MonoBehaviour
	{
		public Texture texture;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}
}

namespace UnityEngine.Video
{
	public class VideoPlayer : Behaviour
	{
	}
}

namespace UnityEngine.SceneManagement
{
	// Only the namespace is used by the scripts.
	public static class SceneManager
	{
	}
}
