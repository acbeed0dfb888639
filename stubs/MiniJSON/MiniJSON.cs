// Stands in for the MiniJSON asset (a small JSON decoder and encoder): objects decode to Hashtable,
// arrays to ArrayList, numbers to double; lastDecodeSuccessful tells whether the last text parsed whole.
using System;
using System.Collections;
using System.Globalization;
using System.Text;

public class MiniJSON {
	[ThreadStatic] static bool lastOk;

	public static bool lastDecodeSuccessful() {
		return lastOk;
	}

	public static object jsonDecode(string json) {
		try {
			int i = 0;
			object value = ParseValue(json, ref i);
			while (i < json.Length && char.IsWhiteSpace(json[i])) i++;
			if (i < json.Length) throw new FormatException("text after the value at " + i);
			lastOk = true;
			return value;
		} catch (Exception) {
			// Any malformed or truncated text (or null) gives null.
			lastOk = false;
			return null;
		}
	}

	static char Next(string s, ref int i) {
		while (char.IsWhiteSpace(s[i])) i++;
		return s[i];
	}

	static void Expect(string s, ref int i, char c) {
		if (Next(s, ref i) != c) throw new FormatException("'" + c + "' expected at " + i);
		i++;
	}

	// After an element: true on ',', false on the closing bracket.
	static bool More(string s, ref int i, char close) {
		char c = Next(s, ref i);
		if (c != ',' && c != close) throw new FormatException("',' or '" + close + "' expected at " + i);
		i++;
		return c == ',';
	}

	static object ParseValue(string s, ref int i) {
		char c = Next(s, ref i);
		if (c == '{') {
			Hashtable table = new Hashtable();
			i++;
			if (Next(s, ref i) == '}') { i++; return table; }
			do {
				if (Next(s, ref i) != '"') throw new FormatException("key expected at " + i);
				string key = ParseString(s, ref i);
				Expect(s, ref i, ':');
				table[key] = ParseValue(s, ref i);
			} while (More(s, ref i, '}'));
			return table;
		}
		if (c == '[') {
			ArrayList list = new ArrayList();
			i++;
			if (Next(s, ref i) == ']') { i++; return list; }
			do {
				list.Add(ParseValue(s, ref i));
			} while (More(s, ref i, ']'));
			return list;
		}
		if (c == '"') return ParseString(s, ref i);
		if (string.CompareOrdinal(s, i, "true", 0, 4) == 0) { i += 4; return true; }
		if (string.CompareOrdinal(s, i, "false", 0, 5) == 0) { i += 5; return false; }
		if (string.CompareOrdinal(s, i, "null", 0, 4) == 0) { i += 4; return null; }
		int start = i;
		while (i < s.Length && "+-.eE0123456789".IndexOf(s[i]) >= 0) i++;
		return double.Parse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	static string ParseString(string s, ref int i) {
		StringBuilder sb = new StringBuilder();
		i++;
		while (s[i] != '"') {
			char c = s[i++];
			if (c == '\\') {
				c = s[i++];
				switch (c) {
					case 'b': c = '\b'; break;
					case 'f': c = '\f'; break;
					case 'n': c = '\n'; break;
					case 'r': c = '\r'; break;
					case 't': c = '\t'; break;
					case 'u': c = (char)Convert.ToInt32(s.Substring(i, 4), 16); i += 4; break;
				}
			}
			sb.Append(c);
		}
		i++;
		return sb.ToString();
	}

	public static string jsonEncode(object json) {
		StringBuilder sb = new StringBuilder();
		Encode(json, sb);
		return sb.ToString();
	}

	static void Encode(object value, StringBuilder sb) {
		if (value == null) {
			sb.Append("null");
		} else if (value is bool) {
			sb.Append((bool)value ? "true" : "false");
		} else if (value is string || value is Enum || value is char) {
			EncodeString(value.ToString(), sb);
		} else if (value is IDictionary) {
			sb.Append('{');
			string sep = "";
			foreach (DictionaryEntry entry in (IDictionary)value) {
				sb.Append(sep);
				EncodeString(entry.Key.ToString(), sb);
				sb.Append(':');
				Encode(entry.Value, sb);
				sep = ",";
			}
			sb.Append('}');
		} else if (value is IEnumerable) {
			sb.Append('[');
			string sep = "";
			foreach (object item in (IEnumerable)value) {
				sb.Append(sep);
				Encode(item, sb);
				sep = ",";
			}
			sb.Append(']');
		} else if (value is IFormattable) {
			sb.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
		} else {
			EncodeString(value.ToString(), sb);
		}
	}

	static void EncodeString(string s, StringBuilder sb) {
		sb.Append('"');
		foreach (char c in s) {
			if (c == '"' || c == '\\') sb.Append('\\').Append(c);
			else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
			else sb.Append(c);
		}
		sb.Append('"');
	}
}
