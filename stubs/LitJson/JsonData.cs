// Replacement for LitJson, written from the game's calls to it (not from LitJson's source).
// Parsing is handed on to System.Text.Json; JsonData holds the values the way LitJson's callers expect.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace LitJson
{
	public enum JsonType { None, Object, Array, String, Int, Long, Double, Boolean }

	/// <summary>An object (key order kept), array, string, int, long, double or bool. A JSON null is held as null.</summary>
	public class JsonData : IList, IDictionary
	{
		JsonType type;
		object value;
		List<JsonData> list;
		List<KeyValuePair<string, JsonData>> members;

		public JsonData() { }
		public JsonData(int v) { type = JsonType.Int; value = v; }
		public JsonData(long v) { type = JsonType.Long; value = v; }
		public JsonData(double v) { type = JsonType.Double; value = v; }
		public JsonData(bool v) { type = JsonType.Boolean; value = v; }
		public JsonData(string v) { type = JsonType.String; value = v; }

		internal JsonData(JsonType container)
		{
			type = container;
			if (container == JsonType.Array) list = new List<JsonData>();
			else members = new List<KeyValuePair<string, JsonData>>();
		}

		public static implicit operator JsonData(int v) { return new JsonData(v); }
		public static implicit operator JsonData(long v) { return new JsonData(v); }
		public static implicit operator JsonData(double v) { return new JsonData(v); }
		public static implicit operator JsonData(bool v) { return new JsonData(v); }
		public static implicit operator JsonData(string v) { return new JsonData(v); }

		static T Held<T>(JsonData data, JsonType expected)
		{
			if (data == null || data.type != expected) throw new InvalidCastException("Instance of JsonData doesn't hold " + expected);
			return (T)data.value;
		}

		public static explicit operator int(JsonData data) { return Held<int>(data, JsonType.Int); }
		public static explicit operator long(JsonData data) { return data != null && data.type == JsonType.Int ? (int)data.value : Held<long>(data, JsonType.Long); }
		public static explicit operator double(JsonData data) { return Held<double>(data, JsonType.Double); }
		public static explicit operator bool(JsonData data) { return Held<bool>(data, JsonType.Boolean); }
		public static explicit operator string(JsonData data) { return data == null ? null : Held<string>(data, JsonType.String); }

		public bool IsArray { get { return type == JsonType.Array; } }
		public bool IsObject { get { return type == JsonType.Object; } }
		public bool IsString { get { return type == JsonType.String; } }
		public bool IsInt { get { return type == JsonType.Int; } }
		public bool IsLong { get { return type == JsonType.Long; } }
		public bool IsDouble { get { return type == JsonType.Double; } }
		public bool IsBoolean { get { return type == JsonType.Boolean; } }
		public JsonType GetJsonType() { return type; }

		List<JsonData> Items
		{
			get
			{
				if (type == JsonType.None) { type = JsonType.Array; list = new List<JsonData>(); }
				if (type != JsonType.Array) throw new InvalidOperationException("Instance of JsonData is not a list");
				return list;
			}
		}

		List<KeyValuePair<string, JsonData>> Members
		{
			get
			{
				if (type == JsonType.None) { type = JsonType.Object; members = new List<KeyValuePair<string, JsonData>>(); }
				if (type != JsonType.Object) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
				return members;
			}
		}

		/// <summary>A missing key throws KeyNotFoundException; setting one adds it.</summary>
		public JsonData this[string key]
		{
			get
			{
				foreach (KeyValuePair<string, JsonData> m in Members) if (m.Key == key) return m.Value;
				throw new KeyNotFoundException("The given key '" + key + "' was not present in the dictionary.");
			}
			set
			{
				List<KeyValuePair<string, JsonData>> all = Members;
				for (int i = 0; i < all.Count; i++)
					if (all[i].Key == key) { all[i] = new KeyValuePair<string, JsonData>(key, value); return; }
				all.Add(new KeyValuePair<string, JsonData>(key, value));
			}
		}

		/// <summary>An array's element, or an object's member in key order.</summary>
		public JsonData this[int index]
		{
			get { return type == JsonType.Object ? members[index].Value : Items[index]; }
			set
			{
				if (type == JsonType.Object) members[index] = new KeyValuePair<string, JsonData>(members[index].Key, value);
				else Items[index] = value;
			}
		}

		public int Count { get { return type == JsonType.Object ? members.Count : Items.Count; } }

		public int Add(object item)
		{
			Items.Add(item as JsonData ?? Wrap(item));
			return list.Count - 1;
		}

		internal static JsonData Wrap(object o)
		{
			switch (o)
			{
				case null: return null;
				case JsonData d: return d;
				case int i: return new JsonData(i);
				case long l: return new JsonData(l);
				case double d: return new JsonData(d);
				case float f: return new JsonData((double)f);
				case bool b: return new JsonData(b);
				case string s: return new JsonData(s);
			}
			return JsonMapper.ToObject(JsonMapper.ToJson(o));
		}

		public override string ToString()
		{
			switch (type)
			{
				case JsonType.String: return (string)value;
				case JsonType.Double: return ((double)value).ToString(CultureInfo.InvariantCulture);
				case JsonType.Int:
				case JsonType.Long: return Convert.ToString(value, CultureInfo.InvariantCulture);
				case JsonType.Boolean: return (bool)value ? "True" : "False";
				case JsonType.Array: return "JsonData array";
				case JsonType.Object: return "JsonData object";
			}
			return "Uninitialized JsonData";
		}

		public override bool Equals(object obj)
		{
			JsonData other = obj as JsonData;
			if (other == null || other.type != type) return false;
			if (type == JsonType.Array || type == JsonType.Object) return ReferenceEquals(this, other);
			return Equals(value, other.value);
		}

		public override int GetHashCode() { return value == null ? base.GetHashCode() : value.GetHashCode(); }

		internal void Write(StringBuilder sb)
		{
			switch (type)
			{
				case JsonType.Object:
					sb.Append('{');
					for (int i = 0; i < members.Count; i++)
					{
						if (i > 0) sb.Append(',');
						JsonMapper.WriteString(sb, members[i].Key);
						sb.Append(':');
						JsonMapper.WriteValue(sb, members[i].Value);
					}
					sb.Append('}');
					break;
				case JsonType.Array:
					sb.Append('[');
					for (int i = 0; i < list.Count; i++)
					{
						if (i > 0) sb.Append(',');
						JsonMapper.WriteValue(sb, list[i]);
					}
					sb.Append(']');
					break;
				case JsonType.String: JsonMapper.WriteString(sb, (string)value); break;
				case JsonType.Boolean: sb.Append((bool)value ? "true" : "false"); break;
				case JsonType.None: sb.Append("null"); break;
				// This stub writes a whole-number double with no fraction (3.0 as 3), so it reads
				// back as an int. LitJson's writer appends .0 so that the value stays a double.
				default: sb.Append(ToString()); break;
			}
		}

		// IList and IDictionary, as LitJson's callers use them
		bool IList.IsFixedSize { get { return false; } }
		bool IList.IsReadOnly { get { return false; } }
		object IList.this[int index] { get { return this[index]; } set { this[index] = Wrap(value); } }
		void IList.Clear() { Items.Clear(); }
		bool IList.Contains(object item) { return Items.Contains(item as JsonData); }
		int IList.IndexOf(object item) { return Items.IndexOf(item as JsonData); }
		void IList.Insert(int index, object item) { Items.Insert(index, Wrap(item)); }
		void IList.Remove(object item) { Items.Remove(item as JsonData); }
		void IList.RemoveAt(int index) { Items.RemoveAt(index); }
		bool IDictionary.IsFixedSize { get { return false; } }
		bool IDictionary.IsReadOnly { get { return false; } }
		object IDictionary.this[object key] { get { return this[(string)key]; } set { this[(string)key] = Wrap(value); } }
		ICollection IDictionary.Keys { get { return Members.Select(m => m.Key).ToList(); } }
		ICollection IDictionary.Values { get { return Members.Select(m => m.Value).ToList(); } }
		void IDictionary.Add(object key, object item) { this[(string)key] = Wrap(item); }
		void IDictionary.Clear() { Members.Clear(); }
		bool IDictionary.Contains(object key) { return Members.Any(m => m.Key == (string)key); }
		void IDictionary.Remove(object key) { Members.RemoveAll(m => m.Key == (string)key); }
		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return new Entries(Members);
		}
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return this; } }
		void ICollection.CopyTo(Array array, int index) { ((ICollection)(type == JsonType.Object ? (ICollection)members : Items)).CopyTo(array, index); }
		IEnumerator IEnumerable.GetEnumerator()
		{
			if (type == JsonType.Object) return new Entries(members);
			return Items.GetEnumerator();
		}

		class Entries : IDictionaryEnumerator
		{
			readonly List<KeyValuePair<string, JsonData>> all;
			int at = -1;
			public Entries(List<KeyValuePair<string, JsonData>> all) { this.all = all; }
			public DictionaryEntry Entry { get { return new DictionaryEntry(all[at].Key, all[at].Value); } }
			public object Key { get { return all[at].Key; } }
			public object Value { get { return all[at].Value; } }
			public object Current { get { return Entry; } }
			public bool MoveNext() { return ++at < all.Count; }
			public void Reset() { at = -1; }
		}
	}

	public static class JsonMapper
	{
		public static JsonData ToObject(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
		}

		static JsonData Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JsonData obj = new JsonData(JsonType.Object);
					foreach (JsonProperty p in e.EnumerateObject()) obj[p.Name] = Read(p.Value);
					return obj;
				case JsonValueKind.Array:
					JsonData arr = new JsonData(JsonType.Array);
					foreach (JsonElement item in e.EnumerateArray()) arr.Add(Read(item));
					return arr;
				case JsonValueKind.String: return new JsonData(e.GetString());
				case JsonValueKind.True: return new JsonData(true);
				case JsonValueKind.False: return new JsonData(false);
				case JsonValueKind.Number:
					string raw = e.GetRawText();
					if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0) return new JsonData(e.GetDouble());
					if (e.TryGetInt32(out int i)) return new JsonData(i);
					if (e.TryGetInt64(out long l)) return new JsonData(l);
					return new JsonData(e.GetDouble());
			}
			return null;
		}

		/// <summary>Public fields and properties are filled; unknown keys are skipped.</summary>
		public static T ToObject<T>(string json) { return (T)Convert(ToObject(json), typeof(T)); }

		static object Convert(JsonData data, Type type)
		{
			if (data == null) return null;
			if (type == typeof(JsonData)) return data;
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				Array array = Array.CreateInstance(element, data.Count);
				for (int i = 0; i < data.Count; i++) array.SetValue(Convert(data[i], element), i);
				return array;
			}
			if (data.IsObject)
			{
				object target = Activator.CreateInstance(type);
				foreach (DictionaryEntry entry in (IDictionary)data)
				{
					string key = (string)entry.Key;
					FieldInfo f = type.GetField(key, BindingFlags.Public | BindingFlags.Instance);
					PropertyInfo p = type.GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
					if (f != null) f.SetValue(target, Convert((JsonData)entry.Value, f.FieldType));
					else if (p != null && p.CanWrite) p.SetValue(target, Convert((JsonData)entry.Value, p.PropertyType));
				}
				return target;
			}
			object held;
			switch (data.GetJsonType())
			{
				case JsonType.Int: held = (int)data; break;
				case JsonType.Long: held = (long)data; break;
				case JsonType.Double: held = (double)data; break;
				case JsonType.Boolean: held = (bool)data; break;
				default: held = (string)data; break;
			}
			if (type == typeof(object) || type.IsInstanceOfType(held)) return held;
			return System.Convert.ChangeType(held, type, CultureInfo.InvariantCulture);
		}

		/// <summary>Compact JSON: JsonData as held, other objects by their public fields.</summary>
		public static string ToJson(object obj)
		{
			StringBuilder sb = new StringBuilder();
			WriteValue(sb, obj);
			return sb.ToString();
		}

		internal static void WriteValue(StringBuilder sb, object obj)
		{
			switch (obj)
			{
				case null: sb.Append("null"); return;
				case JsonData d: d.Write(sb); return;
				case string s: WriteString(sb, s); return;
				case bool b: sb.Append(b ? "true" : "false"); return;
				case int _:
				case long _:
				case short _:
				case byte _: sb.Append(System.Convert.ToString(obj, CultureInfo.InvariantCulture)); return;
				case double dv: sb.Append(dv.ToString("R", CultureInfo.InvariantCulture)); return;
				case float fv: sb.Append(((double)fv).ToString("R", CultureInfo.InvariantCulture)); return;
				case IDictionary dict:
					sb.Append('{');
					bool first_key = true;
					foreach (DictionaryEntry entry in dict)
					{
						if (!first_key) sb.Append(',');
						first_key = false;
						WriteString(sb, entry.Key.ToString());
						sb.Append(':');
						WriteValue(sb, entry.Value);
					}
					sb.Append('}');
					return;
				case IEnumerable items:
					sb.Append('[');
					bool first = true;
					foreach (object item in items)
					{
						if (!first) sb.Append(',');
						first = false;
						WriteValue(sb, item);
					}
					sb.Append(']');
					return;
			}
			sb.Append('{');
			bool first_field = true;
			foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!first_field) sb.Append(',');
				first_field = false;
				WriteString(sb, f.Name);
				sb.Append(':');
				WriteValue(sb, f.GetValue(obj));
			}
			sb.Append('}');
		}

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < 0x20 || c > 0x7e) sb.Append("\\u").Append(((int)c).ToString("X4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
