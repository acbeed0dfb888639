// Stands in for the I2 Localization asset. Its terms come from Resources/Localization.json (under
// UnityEngine.Resources.root): one flat JSON object, term -> translated line, e.g.
// { "Character1/Name": "The Admiral", "Dialogue1/Hello1": "Greetings, <name>." }
// An unknown term gives an empty string.
using System.Collections;
using System.IO;
using UnityEngine;

namespace I2.Loc {
	public static class LocalizationManager {
		static Hashtable terms;

		public static string GetTranslation(string term) {
			if (terms == null) {
				terms = (Hashtable)MiniJSON.jsonDecode(File.ReadAllText(Path.Combine(Resources.root, "Localization.json")));
			}
			return (string)terms[term] ?? string.Empty;
		}
	}
}
