using System;

public static class EnumUtil {
	/// <summary>
	/// Every member of the enum T, in value order.
	/// </summary>
	public static T[] GetValues<T>() {
		return (T[])Enum.GetValues(typeof(T));
	}
}
