// Stands in for the game engine's event and uGUI API (UnityEngine.Events, UnityEngine.UI); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
	}

	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> mCalls = new List<UnityAction>();

		public void AddListener(UnityAction call) { mCalls.Add(call); }
		public void RemoveListener(UnityAction call) { mCalls.Remove(call); }
		public void RemoveAllListeners() { mCalls.Clear(); }

		public void Invoke()
		{
			foreach (UnityAction a in mCalls.ToArray())
				a();
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> mCalls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { mCalls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { mCalls.Remove(call); }
		public void RemoveAllListeners() { mCalls.Clear(); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in mCalls.ToArray())
				a(arg0);
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour
	{
		public Graphic() { color = Color.white; }

		public Color color { get; set; }
	}

	public class Text : Graphic
	{
		public Text() { text = ""; }

		public string text { get; set; }
	}

	public class Image : Graphic
	{
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class GraphicRaycaster : MonoBehaviour
	{
	}

	// Clicked by the host through EngineHost.ClickButton.
	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public Button()
		{
			interactable = true;
			onClick = new ButtonClickedEvent();
		}

		public bool interactable { get; set; }
		public ButtonClickedEvent onClick { get; set; }
	}
}
