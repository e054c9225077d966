/*
 * Creates one hidden component on a hidden object that survives scene loads, and rejects any other
 * copy.
 */
using UnityEngine;
using System;

namespace brameren.Ggx
{
	public class ImmortalObject : MonoBehaviour
	{
		public static readonly ImmortalObject Instance;

		static ImmortalObject()
		{
			var obj = new GameObject("GgxImmortalObject");
			obj.hideFlags |= HideFlags.HideInHierarchy;

			Instance = obj.AddComponent<ImmortalObject>();

			DontDestroyOnLoad(obj);
		}
		
		void Awake()
		{
			// Instance is still null during the static constructor's own AddComponent call, so
			// only later attachments throw.
			if (Instance != null)
				throw new Exception("Should not be attach 'brameren.Ggx.ImmortalObject' script.");
		}
	}
}
