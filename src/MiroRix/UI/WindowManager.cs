using System.Collections.Generic;
using UnityEngine;

namespace MiroRix.UI {

	/// <summary>
	/// Opens windows from the prefabs set in the scene and keeps the list of open ones, newest last.
	/// A closing window leaves the list as soon as its close starts.
	/// </summary>
	public class WindowManager : MonoBehaviour {

		public static WindowManager instance;

		public List<Window> windowPrefabs = new List<Window>();

		private List<Window> openWindows = new List<Window>();

		void Awake() {
			instance = this;
		}

		public T OpenWindow<T>(WindowParams parameters = null) where T : Window {
			CloseAllWindows();
			return OpenWindowOverlay<T>(parameters);
		}

		public T OpenWindowOverlay<T>(WindowParams parameters = null) where T : Window {
			var window = Instantiate((T)windowPrefabs.Find(prefab => prefab is T), transform);
			window.gameObject.SetActive(true);
			openWindows.Add(window);
			window.Open(parameters);
			return window;
		}

		public Window GetCurrentWindow() {
			return openWindows.Count > 0 ? openWindows[openWindows.Count - 1] : null;
		}

		public List<Window> GetCurrentWindows() {
			return openWindows;
		}

		public void CloseAllWindows() {
			foreach(var window in openWindows.ToArray()) {
				window.CloseSelf();
			}
		}

		public bool RemoveWindow(Window window) {
			return openWindows.Remove(window);
		}
	}
}
