using UnityEngine;

/// <summary>
/// Build settings, loaded from Resources/DoomstarSettings through ResourceSingleton.
/// </summary>
public class DoomstarSettings : ScriptableObject {
	public enum PlatformType { Steam, Itch }
	public enum BuildType { Development, Production }

	public PlatformType platformType;
	public BuildType buildType;
	public string myItchChannel;
	/// <summary>Dotted digits, compared with the latest release after removing the dots.</summary>
	public string version;
	public bool isUpdateAvailable;
	/// <summary>The game server's base URL, without a trailing slash.</summary>
	public string serverUrl;
}
