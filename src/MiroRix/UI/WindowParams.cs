namespace MiroRix.UI {

	/// <summary>What a window is opened with; each window that needs more derives its own.</summary>
	public class WindowParams {
	}
}
