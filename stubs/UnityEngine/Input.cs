// Stands in for the Unity engine (plain stand-in, no rendering): Input, fed by the host; Down/Up flags
// hold for the next Engine.Step only.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly bool[] down = new bool[3], up = new bool[3];
		public static Vector3 mousePosition { get; private set; }

		public static void PressKey(KeyCode key) => keysDown.Add(key);
		public static void SetMousePosition(Vector3 position) => mousePosition = position;
		public static void PressMouseButton(int button) => down[button] = true;
		public static void ReleaseMouseButton(int button) => up[button] = true;

		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetMouseButtonDown(int button) => down[button];
		public static bool GetMouseButtonUp(int button) => up[button];

		internal static void EndFrame() {
			keysDown.Clear();
			for (int i = 0; i < 3; i++) down[i] = up[i] = false;
		}
		internal static void Clear() {
			EndFrame();
			mousePosition = Vector3.zero;
		}
	}

	public enum KeyCode { None, Escape, LeftShift, BackQuote }
}
