/*
 * Builds views out of plain GameObjects. CreateView makes a hidden, optionally parented object,
 * and CreateButton hangs a Button with one click listener under a parent. ConfirmBox combines the
 * two into a dialog whose OK and Cancel buttons both close it and then report it. ShowView writes
 * a log line only when a view goes from hidden to shown.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SRPG
{
	public static class UIUtility
	{
		public delegate void DialogResultEvent(GameObject dialog);

		/// <summary>Opens a dialog with OK and Cancel buttons; either closes it and calls back with it.</summary>
		public static GameObject ConfirmBox(string text, string title, DialogResultEvent onOk, DialogResultEvent onCancel, GameObject parent, bool systemModal, int index)
		{
			// A null parent leaves the dialog at the scene root.
			GameObject dialog = CreateView(parent != null ? parent.transform : null, "ConfirmBox");
			// Each listener captures the dialog it was made for, so it closes only that dialog.
			CreateButton(dialog.transform, "OK", delegate { CloseDialog(dialog, onOk); });
			CreateButton(dialog.transform, "Cancel", delegate { CloseDialog(dialog, onCancel); });
			dialog.SetActive(true);
			Debug.Log("view shown: ConfirmBox: " + (title != null ? title + ": " : string.Empty) + text);
			return dialog;
		}

		private static void CloseDialog(GameObject dialog, DialogResultEvent callback)
		{
			// Unity defers Destroy to the end of the frame, so the callback still receives the
			// object, now hidden.
			dialog.SetActive(false);
			Object.Destroy(dialog);
			if (callback != null)
				callback(dialog);
		}

		/// <summary>An empty, hidden view object.</summary>
		public static GameObject CreateView(Transform parent, string name)
		{
			GameObject view = new GameObject(name);
			if (parent != null)
				view.transform.SetParent(parent);
			// Created hidden so children can be added before it is shown; ConfirmBox activates its
			// dialog only after both buttons exist.
			view.SetActive(false);
			return view;
		}

		public static GameObject CreateButton(Transform parent, string name, UnityAction onClick)
		{
			GameObject button = new GameObject(name);
			button.transform.SetParent(parent);
			button.AddComponent<Button>().onClick.AddListener(onClick);
			return button;
		}

		public static void ShowView(GameObject view, bool show)
		{
			if (show && !view.activeSelf)
				Debug.Log("view shown: " + view.name);
			view.SetActive(show);
		}
	}
}
