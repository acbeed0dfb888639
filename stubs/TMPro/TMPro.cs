// Stands in for TextMesh Pro, the Unity engine's text component (plain stand-in, no rendering).
using UnityEngine;

namespace TMPro {
	public class TMP_Text : UnityEngine.UI.Graphic {
		[SerializeField] protected string m_text = "";
		public virtual string text { get => m_text; set => m_text = value; }
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TextMeshPro : TMP_Text { }
}
