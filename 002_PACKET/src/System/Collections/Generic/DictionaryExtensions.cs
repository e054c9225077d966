/*
 * Typed getters over a string-keyed object dictionary. Each getter returns a default (zero, false,
 * empty, null or a caller-supplied value) when the key is absent. Otherwise it converts the stored
 * value with Convert. Nested dictionaries go to Deserialize extensions on Vector3, Rect or
 * ISerializable types, and list values must be List<object>. Because the class sits in
 * System.Collections.Generic, these methods are available wherever that namespace is imported.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace System.Collections.Generic
{
	public static class DictionaryExtensions
	{
		/// <summary>
		/// Convert.ToString turns a stored null into an empty string.
		/// </summary>
		public static string GetString(this Dictionary<string, object> dic, string key)
		{
			if (dic.ContainsKey(key) == false)
				return string.Empty;

			return Convert.ToString(dic[key]);
		}

		public static string GetString(this Dictionary<string, object> dic, string key, string defaultValue)
		{
			if (dic.ContainsKey(key) == false)
				return defaultValue;

			return Convert.ToString(dic[key]);
		}

		/// <summary>
		/// Strings such as "12" are parsed, and doubles are rounded to even, so 2.5 gives 2 and 2.6
		/// gives 3.
		/// </summary>
		public static int GetInt(this Dictionary<string, object> dic, string key)
		{
			if (dic.ContainsKey(key) == false)
				return 0;

			return Convert.ToInt32(dic[key]);
		}
		
		public static int GetInt(this Dictionary<string, object> dic, string key, int defaultValue)
		{
			if (dic.ContainsKey(key) == false)
				return defaultValue;
			
			return Convert.ToInt32(dic[key]);
		}

		/// <summary>
		/// The stored value must be a nested dictionary, which is passed to the Vector3 Deserialize
		/// extension.
		/// </summary>
		public static Vector3 GetVector3(this Dictionary<string, object> dic, string key)
		{
			if (dic.ContainsKey(key) == false)
				return Vector3.zero;

			return new Vector3().Deserialize(dic[key] as Dictionary<string, object>);
		}

		/// <summary>
		/// Invariant culture makes the string "1.5" parse with a dot whatever the device locale.
		/// </summary>
		public static float GetFloat(this Dictionary<string, object> dic, string key, float defaultValue)
		{
			if (dic.ContainsKey(key) == false)
				return defaultValue;
			
			return Convert.ToSingle(dic[key], System.Globalization.CultureInfo.InvariantCulture);
		}

		public static float GetFloat(this Dictionary<string, object> dic, string key)
		{
			if (dic.ContainsKey(key) == false)
				return 0f;
			
			return Convert.ToSingle(dic[key], System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// default(T) is null only for reference types, which get a new instance. Value types start
		/// from their default.
		/// </summary>
		public static T GetObject<T>(this Dictionary<string, object> dic, string key) where T : ISerializable, new()
		{
			if (dic.ContainsKey(key) == false)
				return default(T);
			
			T t = default(T) == null ? new T() : default(T);
			t.Deserialize(dic[key] as Dictionary<string, object>);
			return t;
		}

		public static bool GetBool(this Dictionary<string, object> dic, string key)
		{
			if (dic.ContainsKey(key) == false)
				return false;

			// Strings "True" and "false" are matched without regard to case, and any nonzero
			// number is true.
			return Convert.ToBoolean(dic[key]);
		}

		public static bool GetBool(this Dictionary<string, object> dic, string key, bool defaultValue)
		{
			if (dic.ContainsKey(key) == false)
				return defaultValue;
			
			return Convert.ToBoolean(dic[key]);
		}

		/// <summary>
		/// Gets the enum.
		/// </summary>
		/// <returns>The enum.</returns>
		/// <param name="dic">Dic.</param>
		/// <param name="key">Key.</param>
		/// <typeparam name="T">The enum type.</typeparam>
		public static T GetEnum<T>(this Dictionary<string, object> dic, string key)
		{
			// A non-enum T returns the default instead of throwing.
			if (typeof(T).IsEnum == false)
				return default(T);
			
			if (dic.ContainsKey(key) == false)
				return default(T);

			// Enum.Parse is case-sensitive here. Numeric text such as "2" is also accepted.
			return (T)Enum.Parse(typeof(T), dic.GetString(key));
		}

		/// <summary>
		/// Gets the enum.
		/// </summary>
		/// <returns>The enum.</returns>
		/// <param name="dic">Dic.</param>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		/// <typeparam name="T">The enum type.</typeparam>
		public static T GetEnum<T>(this Dictionary<string, object> dic, string key, T defaultValue)
		{
			if (typeof(T).IsEnum == false)
				return defaultValue;

			if (dic.ContainsKey(key) == false)
				return defaultValue;
			
			return (T)Enum.Parse(typeof(T), dic.GetString(key));
		}
		/// <summary>
		/// A missing key yields an empty list. GetBaseTypeList, GetStringList and GetScriptableList
		/// return null instead.
		/// </summary>
		public static List<T> GetSerializableList<T>(this Dictionary<string, object> dic, string key) where T : ISerializable, new()
		{
			if (dic.ContainsKey(key) == false)
				return new List<T>(0);
			
			List<object> list = dic[key] as List<object>;
			List<T> result = new List<T>(list.Count);
			result.Deserialize<T>(list);
			return result;
		}

		public static uint GetUint(this Dictionary<string, object> dic, string key)
		{
			if (dic.ContainsKey(key) == false)
				return 0;
			
			return Convert.ToUInt32(dic[key]);
		}

		/// <summary>
		/// Same steps as GetSerializableList.
		/// </summary>
		public static List<T> GetSctiptableList<T>(this Dictionary<string, object> dic, string key) where T : ISerializable, new()
		{
			if (dic.ContainsKey(key) == false)
				return new List<T>(0);
			
			List<object> list = dic[key] as List<object>;
			List<T> result = new List<T>(list.Count);
			result.Deserialize<T>(list);
			return result;
		}
		
		/// <summary>
		/// Each element is converted on its own, so a stored long 5 becomes int 5 when T is int.
		/// </summary>
		public static List<T> GetBaseTypeList<T>(this Dictionary<string, object> dic, string key) where T : struct
		{
			if (dic.ContainsKey(key) == false)
				return null;
			
			List<object> list = dic[key] as List<object>;
			List<T> result = new List<T>();
			for (int index = 0; index < list.Count; ++index)
				result.Add((T)Convert.ChangeType(list[index], typeof(T)));
			return result;
		}

		public static List<string> GetStringList(this Dictionary<string, object> dic, string key)
		{
			if (dic.ContainsKey(key) == false)
				return null;
			
			List<object> list = dic[key] as List<object>;
			List<string> result = new List<string>();
			for (int index = 0; index < list.Count; ++index)
				result.Add((string)Convert.ChangeType(list[index], typeof(string)));
			return result;
		}

		/// <summary>
		/// Elements go through the DeserializeScriptableObject list extension.
		/// </summary>
		public static List<T> GetScriptableList<T>(this Dictionary<string, object> dic, string key) where T : ScriptableObject, ISerializable
		{
			if (dic.ContainsKey(key) == false)
				return null;
			
			List<object> list = dic[key] as List<object>;
			List<T> result = new List<T>();
			result.DeserializeScriptableObject<T>(list);
			return result;
		}

		/// <summary>
		/// A missing key yields a zero-sized Rect at the origin.
		/// </summary>
		public static Rect GetRect(this Dictionary<string, object> dic, string key)
		{
			if (dic.ContainsKey(key) == false)
				return new Rect();
			return new Rect().Deserialize(dic[key] as Dictionary<string, object>);
		}
	}
}
