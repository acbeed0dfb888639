/*
 * What AlertWindow's ProcessOpen reads into its two labels.
 */
namespace MiroRix.UI {

	public class AlertWindowParams : WindowParams {
		public string title;
		public string message;
	}
}
