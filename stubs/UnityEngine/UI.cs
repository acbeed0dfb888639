// Stands in for the Unity engine (plain stand-in, no rendering): UnityEngine.UI widgets. The host
// presses a button with button.onClick.Invoke() while it is interactable.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		[SerializeField] protected Color m_Color = Color.white;
		public virtual Color color { get => m_Color; set => m_Color = value; }
	}

	public class Text : Graphic {
		[SerializeField] protected string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value; }
	}

	public class Selectable : MonoBehaviour {
		public bool interactable = true;
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;
		// Fires onValueChanged only on a change.
		public bool isOn {
			get => m_IsOn;
			set {
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Dropdown : Selectable {
		[System.Serializable]
		public class OptionData {
			public string text;
		}
		public class DropdownEvent : UnityEvent<int> { }
		public DropdownEvent onValueChanged = new DropdownEvent();
		public List<OptionData> options = new List<OptionData>();
		[SerializeField] int m_Value;
		// Clamped to the options; fires onValueChanged only on a change.
		public int value {
			get => m_Value;
			set {
				var v = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
				if (m_Value == v) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
