/*
 * Builds a grid of emoticon buttons once, when the component wakes. Awake finds the grid and the
 * two toggle buttons by path, empties the grid and loads the single item prefab. SetEmoticonData
 * then adds one child per name from the emoticon table, naming it and setting its icon sprite to
 * that name. Each child's first click handler is bound to OnEmoticonClick with the row's index as
 * its argument. OnEmoticonClick returns at once unless a logged-in client exists.
 */
using System.Collections.Generic;

using UnityEngine;

public class WindowEmoticonChat : MonoBehaviour
{
	// UI <<
	private GameObject _emoticonGridObj;
	private UIButton _buttonOn;
	private UIButton _buttonOff;
	// >> UI

	// Resource <<
	private GameObject emoticonPrefab;
	// >> Resource

	// GameObject <<
	private void Awake()
	{
		if (_emoticonGridObj == null)
		{
			_emoticonGridObj = transform.Find("Window/Scroll View/Grid").gameObject;
			// Children placed under the grid in the scene are removed so the grid ends up holding
			// only the items built from the table.
			NGUITools.DestroyChildren(_emoticonGridObj.transform);
		}
		if (_buttonOn == null)
		{
			_buttonOn = transform.Find("Window/ButtonOn/Img").GetComponent<UIButton>();
		}
		if (_buttonOff == null)
		{
			_buttonOff = transform.Find("Window/ButtonOff/Img").GetComponent<UIButton>();
		}

		emoticonPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/Emoticon", "None");

		SetEmoticonData();
	}
	// >> GameObject

	// UI <<
	private void SetEmoticonData()
	{
		var emoticonTable = TableManager.instance.GetTable<global::EmoticonTable>();

		List<string> tableList = emoticonTable.GetEmoticonTable("EmoticonTable");

		GameObject targetInstance = null;

		UIButton uiButton = null;

		for (int iIndex = 0; iIndex < tableList.Count; iIndex++)
		{
			// Unity's bool conversion is false for a missing prefab, so if the load failed every
			// row is skipped and the grid stays empty.
			if (false == (bool)emoticonPrefab)
			{
				continue;
			}

			targetInstance = NGUITools.AddChild(_emoticonGridObj, emoticonPrefab);

			targetInstance.name = tableList[iIndex];

			uiButton = targetInstance.GetComponent<UIButton>();

			if (uiButton == null) continue;

			if (uiButton.onClick == null)
			{
				uiButton.onClick = new System.Collections.Generic.List<EventDelegate>();
			}

			// A handler is only added when the list is empty, so a prefab that already carries a
			// click delegate keeps it and receives the index instead.
			if (uiButton.onClick.Count == 0)
			{
				uiButton.onClick.Add(new EventDelegate(this, "OnEmoticonClick"));
			}

			// The emoticon's table index is written into the handler's first parameter, which
			// OnEmoticonClick takes as an int.
			uiButton.onClick[0].parameters[0].value = iIndex;

			targetInstance.transform.Find("Icon").GetComponent<UISprite>().spriteName = tableList[iIndex];
		}
	}
	// >> UI

	public void OnEmoticonClick(int index)
	{
		if (ApiClient.instance == null || !ApiClient.instance.loggedIn) return;
	}
}
