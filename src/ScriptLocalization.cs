/*
 * Access to I2 Localization's translations: Get passes a term straight to LocalizationManager, and
 * each nested class names the Name and Tagline terms of one character, read fresh on every
 * property get.
 */
using I2.Loc;

public static class ScriptLocalization {

	public static string Get(string term) {
		return LocalizationManager.GetTranslation(term);
	}

	public static class Character1 {
		public static string Name { get { return Get("Character1/Name"); } }
		public static string Tagline { get { return Get("Character1/Tagline"); } }
	}

	public static class Character2 {
		public static string Name { get { return Get("Character2/Name"); } }
		public static string Tagline { get { return Get("Character2/Tagline"); } }
	}

	public static class Character3 {
		public static string Name { get { return Get("Character3/Name"); } }
		public static string Tagline { get { return Get("Character3/Tagline"); } }
	}

	public static class Character4 {
		public static string Name { get { return Get("Character4/Name"); } }
		public static string Tagline { get { return Get("Character4/Tagline"); } }
	}
}
