// Stands in for the Unity engine (plain stand-in, no rendering): Physics raycasts against box colliders
// (axis aligned in world space), LayerMask and an orthographic Camera.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) => origin + direction * distance;
	}

	public struct RaycastHit {
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform => collider == null ? null : collider.transform;
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public static class Physics {
		// The nearest box of an active object on a layer in the mask; a ray starting inside a box misses it.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = default;
			foreach (var box in Object.FindObjectsOfType<BoxCollider>()) {
				if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
				var c = box.transform.TransformPoint(box.center);
				var s = Vector3.Scale(box.size, box.transform.lossyScale);
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				for (int i = 0; i < 3; i++) {
					float o = ray.origin[i], d = ray.direction[i], lo = c[i] - Math.Abs(s[i]) / 2, hi = c[i] + Math.Abs(s[i]) / 2;
					if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) tmax = float.NegativeInfinity; continue; }
					tmin = Math.Max(tmin, Math.Min((lo - o) / d, (hi - o) / d));
					tmax = Math.Min(tmax, Math.Max((lo - o) / d, (hi - o) / d));
				}
				if (tmin < 0 || tmin > tmax || tmin > maxDistance || hitInfo.collider != null && tmin >= hitInfo.distance) continue;
				hitInfo = new RaycastHit { point = ray.GetPoint(tmin), distance = tmin, collider = box };
			}
			return hitInfo.collider != null;
		}
	}

	public static class LayerMask {
		// Name → layer; the host may add names.
		public static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "UI", 5 }, { "BoardTile", 8 }, { "BoardEntity", 9 }, { "Floor", 10 }
		};
		public static int NameToLayer(string layerName) => layers.TryGetValue(layerName, out var l) ? l : -1;
	}

	// Orthographic: looks along its forward, orthographicSize world units from the screen's centre to its top.
	public class Camera : Behaviour {
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		public Ray ScreenPointToRay(Vector3 p) {
			var t = transform;
			float k = orthographicSize / (pixelHeight / 2f);
			return new Ray(t.position + t.right * ((p.x - pixelWidth / 2f) * k) + t.up * ((p.y - pixelHeight / 2f) * k), t.forward);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) {
			var t = transform;
			var d = position - t.position;
			float k = (pixelHeight / 2f) / orthographicSize;
			return new Vector3(pixelWidth / 2f + Vector3.Dot(d, t.right) * k, pixelHeight / 2f + Vector3.Dot(d, t.up) * k, Vector3.Dot(d, t.forward));
		}
	}
}
