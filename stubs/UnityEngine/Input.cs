// Stands in for the Unity engine (plain stand-in, no rendering): Input, fed by the host; Down/Up flags
// hold for the next Engine.Step only.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
		public static Vector3 mousePosition { get; private set; }

		public static void PressKey(KeyCode key) => keysDown.Add(key);
		public static void SetMousePosition(Vector3 position) => mousePosition = position;
		public static void PressMouseButton(int button) { held[button] = true; down[button] = true; }
		public static void ReleaseMouseButton(int button) { held[button] = false; up[button] = true; }

		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetMouseButtonDown(int button) => down[button];
		public static bool GetMouseButtonUp(int button) => up[button];
		public static bool GetMouseButton(int button) => held[button];

		internal static void EndFrame() {
			keysDown.Clear();
			for (int i = 0; i < 3; i++) down[i] = up[i] = false;
		}
		internal static void Clear() {
			EndFrame();
			for (int i = 0; i < 3; i++) held[i] = false;
			mousePosition = Vector3.zero;
		}
	}

	public enum KeyCode {
		None, Backspace, Tab, Return, Escape, Space, Delete, UpArrow, DownArrow, RightArrow, LeftArrow,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, BackQuote,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}
}
