/*
 * Shows an alert taken from AlertWindowParams; OK is wired to CloseSelf only while the window is
 * enabled.
 */
using System.Collections;
using TMPro;
using UnityEngine.UI;

namespace MiroRix.UI {

	/// <summary>Shows a title and a message; OK closes this window only.</summary>
	public class AlertWindow : Window {

		public TMP_Text titleLbl;
		public TMP_Text messageLbl;
		public Button okBtn;

		protected override void Enable() {
			base.Enable();
			okBtn.onClick.AddListener(CloseSelf);
		}

		protected override void Disable() {
			base.Disable();
			okBtn.onClick.RemoveListener(CloseSelf);
		}

		/// <summary>
		/// This is not an iterator, so the labels are filled at once when Open calls it, and the
		/// base enumerator then runs the open delay.
		/// </summary>
		protected override IEnumerator ProcessOpen(WindowParams parameters) {
			var alertParams = (AlertWindowParams)parameters;
			titleLbl.text = alertParams.title;
			messageLbl.text = alertParams.message;
			return base.ProcessOpen(parameters);
		}
	}
}
