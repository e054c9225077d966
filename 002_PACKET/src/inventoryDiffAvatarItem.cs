/*
 * Fills an avatar item detail panel: icon, name, up to three fixed options, and the item's set
 * bonus with the worn state of five avatar parts. Child widgets are found by path on first access
 * and cached in their backing fields. SetOptionInfo stores the data and equipped flag, updates the
 * icon, sell button and name, then RefreshAvatarOptionInfo hides every option label and part
 * symbol and shows only those the data fills. The set state comes from the character wearing the
 * item when it is equipped, otherwise from the selected character.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class inventoryDiffAvatarItem : MonoBehaviour
{
	private const int FIXOPTION_COUNT = 3;

	private const int SETOPTION_COUNT = 4;

	private const int SETSYMBOL_COUNT = 5;

	private UILabel _avatarNameLabel;

	private UILabel[] _fixOptionLabel;

	private UILabel _setNameLabel;

	private UILabel[] _setOptionLabel;

	private UILabel[] _setOptionSetLabel;

	private UISprite[] _setSymbolSpriteOn;

	private UISprite[] _setSymbolSpriteOff;

	private UIButton _uiSellButton;

	private UIButton _uiEquipButton;

	private UIButton _uiEquipClearButton;

	private UIAvatarIcon _uIAvatarIcon;

	private AvatarData _avatarData;

	private bool _equiped;

	/// <summary>
	/// Scratch builder, cleared before each child path is built and also passed to
	/// StaticFunction.GetOptionString for option text.
	/// </summary>
	private StringBuilder cachedString = new StringBuilder();

	public UILabel avatarNameLabel
	{
		get
		{
			if (this._avatarNameLabel == null)
			{
				this._avatarNameLabel = base.transform.Find("ItemName").GetComponent<UILabel>();
			}
			return this._avatarNameLabel;
		}
	}

	/// <summary>
	/// Looks up StatusBox/FixOption1 to FixOption3; each of these children must exist.
	/// </summary>
	public UILabel[] fixOptionLabel
	{
		get
		{
			if (this._fixOptionLabel == null)
			{
				this._fixOptionLabel = new UILabel[3];
				for (int i = 0; i < 3; i++)
				{
					this.cachedString.Remove(0, this.cachedString.Length);
					this.cachedString.AppendFormat("StatusBox/FixOption{0}", i + 1);
					this._fixOptionLabel[i] = base.transform.Find(this.cachedString.ToString()).GetComponent<UILabel>();
				}
			}
			return this._fixOptionLabel;
		}
	}

	public UILabel setNameLabel
	{
		get
		{
			if (this._setNameLabel == null)
			{
				this._setNameLabel = base.transform.Find("StatusBox/SetName").GetComponent<UILabel>();
			}
			return this._setNameLabel;
		}
	}

	public UILabel[] setOptionLabel
	{
		get
		{
			if (this._setOptionLabel == null)
			{
				this._setOptionLabel = new UILabel[4];
				for (int i = 0; i < 4; i++)
				{
					this.cachedString.Remove(0, this.cachedString.Length);
					this.cachedString.AppendFormat("StatusBox/Option{0}", i + 1);
					this._setOptionLabel[i] = base.transform.Find(this.cachedString.ToString()).GetComponent<UILabel>();
				}
			}
			return this._setOptionLabel;
		}
	}

	/// <summary>
	/// The Value child of each Option label, indexed like setOptionLabel so the pair is coloured
	/// and shown together.
	/// </summary>
	public UILabel[] setOptionSetLabel
	{
		get
		{
			if (this._setOptionSetLabel == null)
			{
				this._setOptionSetLabel = new UILabel[4];
				for (int i = 0; i < 4; i++)
				{
					this.cachedString.Remove(0, this.cachedString.Length);
					this.cachedString.AppendFormat("StatusBox/Option{0}/Value", i + 1);
					this._setOptionSetLabel[i] = base.transform.Find(this.cachedString.ToString()).GetComponent<UILabel>();
				}
			}
			return this._setOptionSetLabel;
		}
	}

	/// <summary>
	/// Unlike the other lookups, this returns null for a panel without a sell button, and the path
	/// is searched again on each access while it is missing.
	/// </summary>
	public UIButton uiSellButton
	{
		get
		{
			if (this._uiSellButton == null)
			{
				Transform transform = base.transform.Find("BottomBtnBox/BtnSell");
				if (transform != null)
				{
					this._uiSellButton = transform.GetComponent<UIButton>();
				}
			}
			return this._uiSellButton;
		}
	}

	public UIButton uiEquipButton
	{
		get
		{
			if (this._uiEquipButton == null)
			{
				this._uiEquipButton = base.transform.Find("BottomBtnBox/BtnEquip").GetComponent<UIButton>();
			}
			return this._uiEquipButton;
		}
	}

	public UIButton uiEquipClearButton
	{
		get
		{
			if (this._uiEquipClearButton == null)
			{
				this._uiEquipClearButton = base.transform.Find("BottomBtnBox/BtnEquipClear").GetComponent<UIButton>();
			}
			return this._uiEquipClearButton;
		}
	}

	public UIAvatarIcon uIAvatarIcon
	{
		get
		{
			if (this._uIAvatarIcon == null)
			{
				this._uIAvatarIcon = base.transform.Find("ItemBox/AvatarIcon").GetComponent<UIAvatarIcon>();
			}
			return this._uIAvatarIcon;
		}
	}

	public AvatarData avatarData
	{
		get
		{
			return this._avatarData;
		}
	}

	public void SetOptionInfo(AvatarData data, bool equiped)
	{
		this._avatarData = data;
		this._equiped = equiped;
		this.uIAvatarIcon.UpdateAvatarData(data);
		// The avatar is written into the sell button's first click parameter only when a click
		// handler exists, so the handler receives this item.
		if (this.uiSellButton != null && this.uiSellButton.onClick.Count > 0)
		{
			this.uiSellButton.onClick[0].parameters[0] = new EventDelegate.Parameter(data);
		}
		string[] itemStringData = TableManager.instance.GetTable<String2Table>().GetItemStringData(data.avatarTable.nameStringId);
		this.avatarNameLabel.SetTextTag(data.avatarTable.nameStringId + "(name)", itemStringData[0], new object[0]);
		this.RefreshAvatarOptionInfo(this._avatarData._equipOptions, this._avatarData.avatarTable.equipClass);
	}

	private void RefreshAvatarOptionInfo(List<JsonEquipOptions> equipOptions, CharacterClassType classType)
	{
		// Symbol sprites are found once, on the first refresh, in the order hat, dress, deco
		// weapon, wing, tail for both On and Off.
		if (this._setSymbolSpriteOn == null)
		{
			this._setSymbolSpriteOn = new UISprite[5];
			this._setSymbolSpriteOn[0] = base.transform.Find("StatusBox/SymbolBox/Hat/On").GetComponent<UISprite>();
			this._setSymbolSpriteOn[1] = base.transform.Find("StatusBox/SymbolBox/Dress/On").GetComponent<UISprite>();
			this._setSymbolSpriteOn[2] = base.transform.Find("StatusBox/SymbolBox/DecoWeapon/On").GetComponent<UISprite>();
			this._setSymbolSpriteOn[3] = base.transform.Find("StatusBox/SymbolBox/Wing/On").GetComponent<UISprite>();
			this._setSymbolSpriteOn[4] = base.transform.Find("StatusBox/SymbolBox/Tail/On").GetComponent<UISprite>();
			this._setSymbolSpriteOff = new UISprite[5];
			this._setSymbolSpriteOff[0] = base.transform.Find("StatusBox/SymbolBox/Hat/Off").GetComponent<UISprite>();
			this._setSymbolSpriteOff[1] = base.transform.Find("StatusBox/SymbolBox/Dress/Off").GetComponent<UISprite>();
			this._setSymbolSpriteOff[2] = base.transform.Find("StatusBox/SymbolBox/DecoWeapon/Off").GetComponent<UISprite>();
			this._setSymbolSpriteOff[3] = base.transform.Find("StatusBox/SymbolBox/Wing/Off").GetComponent<UISprite>();
			this._setSymbolSpriteOff[4] = base.transform.Find("StatusBox/SymbolBox/Tail/Off").GetComponent<UISprite>();
		}
		// Everything starts hidden and the set name shows the no-set-option text, so no label from
		// a previously shown item stays visible.
		for (int i = 0; i < this.fixOptionLabel.Length; i++)
		{
			this.fixOptionLabel[i].gameObject.SetActive(false);
		}
		this.setNameLabel.SetTextByLocalizedString("GameUI_WindowAvatarInfo_NotSetOption", new object[0]);
		for (int j = 0; j < this.setOptionLabel.Length; j++)
		{
			this.setOptionLabel[j].gameObject.SetActive(false);
		}
		for (int k = 0; k < this.setOptionSetLabel.Length; k++)
		{
			this.setOptionSetLabel[k].gameObject.SetActive(false);
		}
		for (int l = 0; l < this._setSymbolSpriteOn.Length; l++)
		{
			this._setSymbolSpriteOn[l].gameObject.SetActive(false);
		}
		for (int m = 0; m < this._setSymbolSpriteOff.Length; m++)
		{
			this._setSymbolSpriteOff[m].gameObject.SetActive(false);
		}
		// Fixed options fill labels in order, skipping ID 0 and stopping after three; e.g. IDs [5,
		// 0, 7, 9, 2] fill labels with 5, 7 and 9.
		int fixOptionCount = 0;
		for (int n = 0; n < equipOptions.Count; n++)
		{
			if (fixOptionCount == 3)
			{
				break;
			}
			if (equipOptions[n].OptionId != 0)
			{
				this.fixOptionLabel[fixOptionCount].SetTextTag("multiple combined: fixOption", StaticFunction.GetOptionString(this.cachedString, equipOptions[n].OptionId, equipOptions[n].OptionValue, classType, false, 0f, false, false), new object[0]);
				this.fixOptionLabel[fixOptionCount].gameObject.SetActive(true);
				fixOptionCount++;
			}
		}
		Dictionary<string, List<CharacterAvatarParts>> dictionary = null;
		CharacterData characterData = null;
		// An equipped item uses its owner found by character GUID, and an invalid GUID leaves no
		// character; an unequipped item is compared against the selected character.
		if (this._equiped)
		{
			if (this.avatarData._characterGUID.IsValid())
			{
				characterData = GameManager.instance.playerData.GetCharacterData(this.avatarData._characterGUID);
			}
		}
		else
		{
			characterData = GameManager.instance.playerData.GetSelectedCharacterData();
		}
		// When a character is found, its class replaces the item's equip class for the set option
		// text below.
		if (characterData != null)
		{
			dictionary = characterData.avatarSetItemDictionary;
			classType = characterData.classType;
		}
		// Without a set type, or without a table entry for it, the no-set-option text stays and
		// every set label and On/Off symbol stays hidden.
		if (!string.IsNullOrEmpty(this.avatarData.avatarTable.setOptionType))
		{
			SetOptionData setOptionData = TableManager.instance.GetTable<SetOptionTable>().GetSetOptionData(this.avatarData.avatarTable.setOptionType);
			if (setOptionData != null)
			{
				this.setNameLabel.SetTextByLocalizedString(setOptionData.setOptionNameStringId, new object[0]);
				int wornSetPieceCount = 0;
				// Number of this set's parts the character wears; 0 when there is no character or
				// no entry for the set.
				if (dictionary != null && dictionary.ContainsKey(this.avatarData.avatarTable.setOptionType))
				{
					wornSetPieceCount = dictionary[this.avatarData.avatarTable.setOptionType].Count;
				}
				for (int slot = 0; slot < setOptionData.setOptionIdList.Count; slot++)
				{
					if (setOptionData.setOptionIdList[slot] != 0)
					{
						ItemOptionTable itemOption = TableManager.instance.GetTable<ItemTableList>().GetItemOption(setOptionData.setOptionIdList[slot]);
						if (itemOption != null)
						{
							// minValue is parsed with the invariant culture, so a decimal point
							// reads the same under any device locale.
							this.setOptionLabel[slot].SetTextTag("multiple combined: setOption", StaticFunction.GetOptionString(this.cachedString, setOptionData.setOptionIdList[slot], float.Parse(itemOption.minValue, System.Globalization.CultureInfo.InvariantCulture), classType, false, 0f, false, false), new object[0]);
							// Slot i is white once i + 2 pieces are worn, grey otherwise: with 3
							// pieces, slots 0 and 1 are white and slots 2 and 3 grey.
							this.setOptionLabel[slot].color = ((wornSetPieceCount < slot + 2) ? new Color(0.5f, 0.5f, 0.5f) : Color.white);
							this.setOptionSetLabel[slot].color = this.setOptionLabel[slot].color;
							this.setOptionLabel[slot].gameObject.SetActive(true);
							this.setOptionSetLabel[slot].gameObject.SetActive(true);
						}
					}
				}
				// Symbol index p is matched against CharacterAvatarParts value p + 1, e.g. the hat
				// at index 0 against value 1; On shows when the set's worn list holds that part,
				// Off otherwise.
				for (int part = 0; part < this._setSymbolSpriteOn.Length; part++)
				{
					bool isWorn = false;
					if (dictionary != null && dictionary.ContainsKey(this.avatarData.avatarTable.setOptionType) && dictionary[this.avatarData.avatarTable.setOptionType].Contains((CharacterAvatarParts)(part + 1)))
					{
						isWorn = true;
					}
					this._setSymbolSpriteOn[part].gameObject.SetActive(isWorn);
					this._setSymbolSpriteOff[part].gameObject.SetActive(!isWorn);
				}
			}
		}
	}
}
