// Stands in for the Unity engine (plain stand-in, no rendering): JsonUtility reading public (and
// [SerializeField]) fields: nested classes, arrays, lists, enums as ints.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine {
	public static class JsonUtility {
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		/// <summary>
		/// Reads a root array too, which Unity's JsonUtility can't, since it needs an object at the
		/// root.
		/// </summary>
		public static object FromJson(string json, Type type) {
			if (string.IsNullOrEmpty(json)) return null;
			using (var doc = JsonDocument.Parse(json)) return Read(doc.RootElement, type, null);
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite) {
			using (var doc = JsonDocument.Parse(json)) Fill(doc.RootElement, objectToOverwrite);
		}

		static void Fill(JsonElement e, object o) {
			if (e.ValueKind != JsonValueKind.Object) return;
			foreach (var f in Object.SerializedFields(o.GetType()))
				if (e.TryGetProperty(f.Name, out var v) && !typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(o, Read(v, f.FieldType, f.GetValue(o)));
		}
		static object Read(JsonElement e, Type t, object existing) {
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? existing : null;
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
			if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
			if (t.IsPrimitive) return Convert.ChangeType(e.GetDecimal(), t);
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = new List<object>();
				foreach (var x in e.EnumerateArray()) items.Add(Read(x, et, et.IsValueType ? Activator.CreateInstance(et) : null));
				var l = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Count; i++) if (t.IsArray) l[i] = items[i]; else l.Add(items[i]);
				return l;
			}
			var o = existing ?? Activator.CreateInstance(t, true);
			Fill(e, o);
			return o;
		}
	}
}
