// Stands in for the game engine's player loop: the host (example, tests) runs frames and feeds input through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static List<GameObject> mObjects = new List<GameObject>();
		internal static List<Coroutine> mCoroutines = new List<Coroutine>();
		internal static List<Object> mDestroyQueue = new List<Object>();
		static Dictionary<KeyValuePair<Type, string>, MethodInfo> sMessages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		static Queue<string> sGUIClicks = new Queue<string>();
		static string sGUIClick;

		// Where Debug output goes; Console by default.
		public static Action<LogType, string> Log = WriteConsole;

		// The controls drawn by the last OnGUI pass.
		public static List<GUIControlRecord> LastGUIControls = new List<GUIControlRecord>();

		public static int FrameCount { get { return Time.frameCount; } }

		static void WriteConsole(LogType type, string message)
		{
			Console.WriteLine(type == LogType.Log ? message : "[" + type + "] " + message);
		}

		// One frame: Start, Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, destroys, scene loads.
		public static void RunFrame(float dt)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.mTime += Time.deltaTime;
			Input.NewFrame();
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.mStarted || !b.isActiveAndEnabled)
					continue;
				b.mStarted = true;
				IEnumerator e = Send(b, "Start") as IEnumerator;
				if (e != null)
					b.StartCoroutine(e);
			}
			// No FixedUpdate is sent here, while Unity also sends FixedUpdate on its fixed time
			// step.
			Call("Update");
			StepCoroutines(false);
			Call("LateUpdate");
			// OnGUI is sent once per frame here, while Unity sends it once per GUI event,
			// including layout and repaint.
			GUIPass();
			StepCoroutines(true);
			for (int i = 0; i < mDestroyQueue.Count; i++)
				DestroyNow(mDestroyQueue[i]);
			mDestroyQueue.Clear();
			SceneManager.Process();
		}

		public static void RunFrames(int n, float dt)
		{
			for (int i = 0; i < n; i++)
				RunFrame(dt);
		}

		// Destroys every object and clears Time, Input, PlayerPrefs, scenes and GUI state (Log stays).
		public static void Reset()
		{
			foreach (GameObject go in mObjects.ToArray())
				if ((object)go.transform.mParent == null)
					DestroyNow(go);
			mObjects.Clear();
			mCoroutines.Clear();
			mDestroyQueue.Clear();
			sGUIClicks.Clear();
			sGUIClick = null;
			LastGUIControls = new List<GUIControlRecord>();
			Time.frameCount = 0;
			Time.mTime = 0;
			Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.timeScale = 1f;
			Input.mPosition = Vector3.zero;
			Input.mPressed = Input.mWasPressed = Input.mDown = Input.mUp = false;
			PlayerPrefs.mValues.Clear();
			SceneManager.Reset();
			Screen.width = 1280;
			Screen.height = 720;
			GUI.enabled = true;
		}

		// Pointer in screen pixels (origin bottom left); button edges show in the next frame.
		public static void SetPointer(Vector2 screenPos, bool pressed)
		{
			Input.mPosition = screenPos;
			Input.mPressed = pressed;
		}

		// The next OnGUI pass clicks the first enabled control with this text; the click is used up by that pass.
		public static void QueueGUIClick(string text)
		{
			sGUIClicks.Enqueue(text);
		}

		internal static bool TakeGUIClick(string text)
		{
			if (sGUIClick == null || sGUIClick != text)
				return false;
			sGUIClick = null;
			return true;
		}

		// Invokes onClick of an interactable Button on an active object with this name.
		public static bool ClickButton(string objectName)
		{
			foreach (GameObject go in mObjects.ToArray())
			{
				if (go.name != objectName || !go.activeInHierarchy)
					continue;
				UI.Button b = go.GetComponent<UI.Button>();
				if ((object)b != null && b.enabled && b.interactable)
				{
					b.onClick.Invoke();
					return true;
				}
			}
			return false;
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> r = new List<MonoBehaviour>();
			foreach (GameObject go in mObjects)
				foreach (Component c in go.mComponents)
					if (c is MonoBehaviour)
						r.Add((MonoBehaviour)c);
			return r;
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour b in Behaviours())
				if (b.mStarted && b.isActiveAndEnabled)
					Send(b, message);
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in mCoroutines.ToArray())
			{
				if (c.mOwner.mDestroyed || !c.mOwner.gameObject.activeInHierarchy)
					c.mDone = true;
				if (!c.mDone && c.Ready(endOfFrame))
					c.Step();
			}
			mCoroutines.RemoveAll(c => c.mDone);
		}

		static void GUIPass()
		{
			LastGUIControls = new List<GUIControlRecord>();
			sGUIClick = sGUIClicks.Count > 0 ? sGUIClicks.Peek() : null;
			bool any = false;
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b.mStarted || !b.isActiveAndEnabled || FindMessage(b.GetType(), "OnGUI") == null)
					continue;
				any = true;
				GUI.enabled = true;
				GUI.matrix = Matrix4x4.identity;
				Send(b, "OnGUI");
			}
			if (any && sGUIClicks.Count > 0)
				sGUIClicks.Dequeue();
			sGUIClick = null;
			GUI.enabled = true;
		}

		// Messages are found by name on private or public instance methods, as the engine does.
		static MethodInfo FindMessage(Type type, string message)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, message);
			MethodInfo m;
			if (sMessages.TryGetValue(key, out m))
				return m;
			for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			sMessages[key] = m;
			return m;
		}

		static object Send(Component c, string message)
		{
			MethodInfo m = c is MonoBehaviour ? FindMessage(c.GetType(), message) : null;
			if (m == null)
				return null;
			try
			{
				return m.Invoke(c, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// Awake once the object is active in the hierarchy; OnEnable/OnDisable as the enabled state changes.
		internal static void Refresh(Component c)
		{
			if (c.mDestroyed)
				return;
			bool active = c.gameObject.activeInHierarchy;
			if (active && !c.mAwoken)
			{
				c.mAwoken = true;
				Send(c, "Awake");
			}
			Behaviour b = c as Behaviour;
			if ((object)b == null || b.mDestroyed)
				return;
			bool on = b.mEnabled && b.gameObject.activeInHierarchy;
			if (on != b.mOnEnabled)
			{
				b.mOnEnabled = on;
				Send(b, on ? "OnEnable" : "OnDisable");
			}
			if (!on && !b.gameObject.activeInHierarchy && b is MonoBehaviour)
				((MonoBehaviour)b).StopAllCoroutines();
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray())
				Refresh(c);
			foreach (Transform t in go.transform.mChildren.ToArray())
				RefreshTree(t.gameObject);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.mDestroyed)
				return;
			GameObject go = o as GameObject;
			Component comp = o as Component;
			if ((object)go != null)
			{
				foreach (Transform t in go.transform.mChildren.ToArray())
					DestroyNow(t.gameObject);
				foreach (Component c in go.mComponents.ToArray())
					EndComponent(c);
				if ((object)go.transform.mParent != null)
					go.transform.mParent.mChildren.Remove(go.transform);
				mObjects.Remove(go);
			}
			else if (comp is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted.");
				return;
			}
			else if ((object)comp != null)
			{
				EndComponent(comp);
				comp.gameObject.mComponents.Remove(comp);
			}
			o.mDestroyed = true;
		}

		static void EndComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if ((object)b != null && b.mOnEnabled)
			{
				b.mOnEnabled = false;
				Send(b, "OnDisable");
			}
			if (c.mAwoken)
				Send(c, "OnDestroy");
			if (c is MonoBehaviour)
				((MonoBehaviour)c).StopAllCoroutines();
			c.mDestroyed = true;
		}

		// Copies a GameObject (or a component's GameObject) with its children and components; fields are
		// copied shallowly (lists and arrays copied, references into the copied hierarchy remapped).
		internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion))
		{
			Component comp = original as Component;
			GameObject go = (object)comp != null ? comp.gameObject : original as GameObject;
			if ((object)go == null)
				return original.ShallowCopy();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(go, null, map);
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component && !(kv.Key is Transform))
					CopyFields((Component)kv.Key, (Component)kv.Value, map);
			copy.name = go.name + "(Clone)";
			bool active = copy.mActiveSelf;
			copy.mActiveSelf = false;
			if ((object)parent != null)
				copy.transform.SetParent(parent, false);
			if (placed)
			{
				copy.transform.position = position;
				copy.transform.rotation = rotation;
			}
			copy.mActiveSelf = active;
			RefreshTree(copy);
			return (object)comp != null ? map[comp] : copy;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name, src.transform is RectTransform);
			dst.mActiveSelf = src.mActiveSelf;
			dst.transform.CopyFrom(src.transform);
			map[src] = dst;
			map[src.transform] = dst.transform;
			if ((object)parent != null)
			{
				dst.transform.mParent = parent;
				parent.mChildren.Add(dst.transform);
			}
			foreach (Component c in src.mComponents)
			{
				if (c is Transform)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.mGameObject = dst;
				dst.mComponents.Add(n);
				map[c] = n;
			}
			foreach (Transform t in src.transform.mChildren)
				CopyTree(t.gameObject, dst.transform, map);
			return dst;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour)
				((Behaviour)dst).mEnabled = ((Behaviour)src).mEnabled;
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Every instance field is copied here, private and unserialized ones too,
					// whereas Unity's Instantiate copies only serialized fields. A UnityEvent
					// becomes a new empty instance, while Unity keeps its persistent listeners.
					object v = f.GetValue(src);
					Object m;
					if (v is Object && map.TryGetValue((Object)v, out m))
						v = m;
					else if (v is UnityEventBase)
						v = Activator.CreateInstance(v.GetType());
					else if (v is Array)
						v = ((Array)v).Clone();
					else if (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
						v = Activator.CreateInstance(v.GetType(), v);
					f.SetValue(dst, v);
				}
			}
		}
	}
}
