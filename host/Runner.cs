using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Host {

	/// <summary>
	/// Plays one input line against the built scene at 30 frames a second: wait S, press NAME,
	/// choose NAME N, key CODE, click X Y, click NAME, drag FROM TO (X,Y or NAME), dump; # comments.
	/// Names are GameObject names among the active objects.
	/// </summary>
	public static class Runner {

		public const float FRAME = 1f / 30f;

		public static void Run(string line) {
			var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if(a.Length == 0 || a[0].StartsWith("#")) {
				return;
			}
			switch(a[0]) {
			case "wait":
				Step((int)Math.Round(float.Parse(a[1], CultureInfo.InvariantCulture) / FRAME));
				break;
			case "press":
				var go = Find(a[1]);
				var toggle = go.GetComponent<Toggle>();
				if(!go.GetComponent<Selectable>().interactable) {
					Console.WriteLine("press " + a[1] + ": not interactable");
				} else if(toggle != null) {
					toggle.isOn = !toggle.isOn;
				} else {
					go.GetComponent<Button>().onClick.Invoke();
				}
				Step(1);
				break;
			case "choose":
				Find(a[1]).GetComponent<Dropdown>().value = int.Parse(a[2]);
				Step(1);
				break;
			case "key":
				Input.PressKey(Enum.Parse<KeyCode>(a[1], true));
				Step(1);
				break;
			case "click":
				var target = a.Length > 2 ? Tile(a[1], a[2]) : Target(a[1]);
				MoveMouse(target);
				Input.PressMouseButton(0);
				Step(1);
				Release();
				break;
			case "drag":
				var from = Target(a[1]);
				var to = Target(a[2]);
				MoveMouse(from);
				Input.PressMouseButton(0);
				Step(1);
				for(var i = 1; i <= 10; i++) {
					MoveMouse(Vector3.Lerp(from, to, i / 10f));
				}
				Release();
				break;
			case "dump":
				Console.Write(Engine.Dump());
				break;
			default:
				throw new ArgumentException("unknown command: " + line);
			}
		}

		public static void Step(int frames) {
			for(var i = 0; i < frames; i++) {
				Engine.Step(FRAME);
			}
		}

		public static GameObject Find(string name) {
			foreach(var t in UnityEngine.Object.FindObjectsOfType<Transform>()) {
				if(t.name == name) {
					return t.gameObject;
				}
			}
			throw new ArgumentException("no active object named " + name);
		}

		/// <summary>A world position: "X,Y" is a board tile, anything else an object's name.</summary>
		static Vector3 Target(string s) {
			var xy = s.Split(',');
			return xy.Length == 2 ? Tile(xy[0], xy[1]) : Find(s).transform.position;
		}

		static Vector3 Tile(string x, string y) {
			return GameRender.instance.GetBoardTileRenderByPosition(new BoardPosition(int.Parse(x), int.Parse(y))).transform.position;
		}

		// The pointer lingers a frame after the release, as a hand would.
		static void Release() {
			Input.ReleaseMouseButton(0);
			Step(2);
		}

		static void MoveMouse(Vector3 world) {
			Input.SetMousePosition(Scene.camera.WorldToScreenPoint(world));
			Step(1);
		}
	}
}
