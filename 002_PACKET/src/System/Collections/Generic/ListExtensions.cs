using UnityEngine;

namespace System.Collections.Generic
{
	/// <summary>
	/// Fills a list from serialized data: each entry of the source list is a dictionary handed to a
	/// new item's Deserialize.
	/// </summary>
	public static class ListExtensions
	{
		/// <summary>
		/// A null source leaves the list as it is; an entry that is not a dictionary gives the item
		/// a null dictionary.
		/// </summary>
		public static void Deserialize<T>(this List<T> list, List<object> source) where T : ISerializable, new()
		{
			if (source == null)
				return;

			for (int index = 0; index < source.Count; ++index)
			{
				T item = new T();
				item.Deserialize(source[index] as Dictionary<string, object>);
				list.Add(item);
			}
		}

		/// <summary>
		/// As Deserialize, for data assets, which must be made through ScriptableObject.CreateInstance.
		/// </summary>
		public static void DeserializeScriptableObject<T>(this List<T> list, List<object> source) where T : ScriptableObject, ISerializable
		{
			if (source == null)
				return;

			for (int index = 0; index < source.Count; ++index)
			{
				T item = ScriptableObject.CreateInstance<T>();
				item.Deserialize(source[index] as Dictionary<string, object>);
				list.Add(item);
			}
		}
	}
}
