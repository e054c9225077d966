/*
 * An icon for an equipment-part reward. Its sprites come from the part value and rank, and click
 * and hold listeners are added to a UI_ButtonOnOffDelayByHold component, which is created if the
 * object lacks one. Its tooltip text joins localized rank and part strings.
 */
using System;
using UnityEngine;

public class UIPartsIcon : UIItemIconToolTip
{
	[Serializable]
	public class IconObject
	{
		public GameObject Back;
		public GameObject Front;
	}

	public UISprite partsIconSprite;
	public UISprite partsRankSprite;

	private CharacterEquipParts parts;
	private int partsRank;

	public void UpdatePartsData(CharacterEquipParts equipParts, int rank)
	{
		// The part's enum name is lowercased for the sprite name. For example, rank 3 selects
		// "icon_reward_rank3".
		partsIconSprite.spriteName = string.Format("icon_reward_{0}", equipParts.ToString().ToLower());
		partsRankSprite.spriteName = string.Format("icon_reward_rank{0}", rank);
		partsRank = rank;
		parts = equipParts;
	}

	/// <summary>
	/// The caller's delegate is changed so that its first parameter is this icon's gameObject, so
	/// it must declare at least one parameter. The method always returns true.
	/// </summary>
	public bool AddClickEvent(EventDelegate func)
	{
		var button = gameObject.GetComponent<UI_ButtonOnOffDelayByHold>();
		if (button == null)
		{
			button = gameObject.AddComponent<UI_ButtonOnOffDelayByHold>();
		}
		ObjectState objectState = new ObjectState();
		objectState.Type = ObjectType.Event;
		objectState.onEvent = func;
		objectState.onEvent.parameters[0] = new EventDelegate.Parameter(gameObject);
		button.AddObjectListByClick(objectState);
		return true;
	}

	public void AddHoldEvent()
	{
		var button = gameObject.GetComponent<UI_ButtonOnOffDelayByHold>();
		if (button == null)
		{
			button = gameObject.AddComponent<UI_ButtonOnOffDelayByHold>();
		}
		var objectState = new ObjectState();
		objectState.Type = ObjectType.Event;
		// OnHoldBtn is bound by name and receives this gameObject as its argument.
		objectState.onEvent = new EventDelegate(this, "OnHoldBtn");
		objectState.onEvent.parameters[0] = new EventDelegate.Parameter(gameObject);
		button.AddObjectListByHold(objectState);
	}

	public void ClearAllEvent()
	{
		var button = gameObject.GetComponent<UI_ButtonOnOffDelayByHold>();
		if (button == null)
			return;

		button.ClearAllList();
	}

	public void OnHoldBtn(GameObject obj)
	{
		if (obj == null)
		{
			GLog.Debug.Log("OnHoldBtn obj is null");
			return;
		}

		NavigatorManager.Instance.SetVisiableNavigatorObj(NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, obj, false);
		var window = WindowManager.instance.GetWindow<WindowEquipInfo>() as WindowEquipInfo;
		// The equip data is read from a UIEquipIcon on the held object.
		window.Init(obj.GetComponent<UIEquipIcon>().GetEquipData());
		window.SetWindowActive(true);
	}


	public override object GetIconItemData()
	{
		// The rank text and the part text are joined with one space.
		return TableManager.instance.GetStringData(string.Format("GameUI_Common_EquipRank{0}", partsRank)) + " " + TableManager.instance.GetStringData(GameResource.GetEquipPartsString(parts));
	}
}
