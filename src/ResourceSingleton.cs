using UnityEngine;

/// <summary>
/// The asset Resources/&lt;type name&gt;, loaded on first use and kept.
/// </summary>
public class ResourceSingleton<T> where T : Object {
	private static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = Resources.Load<T>(typeof(T).Name);
			}
			return instance;
		}
	}
}
