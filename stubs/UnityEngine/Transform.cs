// Stands in for the Unity engine (plain stand-in, no rendering): Transform, the parent/child tree with
// local and world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component {
		[SerializeField] Vector3 m_LocalPosition;
		[SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
		[SerializeField] Vector3 m_LocalScale = Vector3.one;
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Transform parent { get => parentT; set => SetParent(value); }

		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 position {
			get => parentT == null ? m_LocalPosition : parentT.TransformPoint(m_LocalPosition);
			set => m_LocalPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parentT == null ? m_LocalRotation : parentT.rotation * m_LocalRotation;
			set => m_LocalRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		/// <summary>
		/// Multiplies the scales axis by axis without regard to rotation, whereas Unity derives
		/// lossyScale from the whole world matrix, so a rotated parent with uneven scale gives
		/// different values there.
		/// </summary>
		public Vector3 lossyScale => parentT == null ? m_LocalScale : Vector3.Scale(parentT.lossyScale, m_LocalScale);
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint(Vector3 p) {
			var v = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return parentT == null ? v : parentT.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			var v = parentT == null ? p : parentT.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(m_LocalRotation) * (v - m_LocalPosition), m_LocalScale);
		}
		static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) {
			var q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			if (ReferenceEquals(p, parentT)) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool was = go.activeInHierarchy;
			Detach();
			if (p != null) Attach(p);
			else Engine.roots.Add(go);
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				m_LocalScale = p == null ? ws : Divide(ws, p.lossyScale);
			}
			if (was != go.activeInHierarchy) Engine.SetHierarchyActive(go, !was);
		}
		internal void Attach(Transform p) { parentT = p; p.children.Add(this); }
		internal void Detach() {
			if (parentT != null) parentT.children.Remove(this);
			else Engine.roots.Remove(go);
			parentT = null;
		}
	}
}
