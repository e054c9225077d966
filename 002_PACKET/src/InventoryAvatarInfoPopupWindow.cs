/*
 * Shows the details of one avatar costume item in a popup, including its set-bonus progress for
 * the selected character. SetAvatarData stores the item and sets the buttons for the INFO_TYPE
 * mode. It also points the sell button's first click delegate at the item, then updates the icon
 * and name. RefreshAvatarOptionInfo resets every option label and part symbol, then fills up to
 * three fixed options from the item. It then fills the set section from SetOptionTable and the
 * selected character's avatarSetItemDictionary. Set rows turn grey until enough pieces are
 * collected, and each part symbol shows on or off depending on ownership. UI lookups are lazy and
 * cached, as in the accessory popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryAvatarInfoPopupWindow : MonoBehaviour
{
    /// <summary>
    /// Three fixed-option slots, four set-bonus rows and five part symbols. Each count must match
    /// the number of child objects in the prefab.
    /// </summary>
    private const int FIXOPTION_COUNT = 3;
	private const int SETOPTION_COUNT = 4;
	private const int SETSYMBOL_COUNT = 5;

	public enum INFO_TYPE { INFO, EQUIP, EQUIP_CLEAR }

    private AvatarData _avatarData;

	private UILabel _avatarNameLabel;
	private UILabel[] _fixOptionLabel;

	private UILabel _setNameLabel;
	private UILabel[] _setOptionLabel;
	private UILabel[] _setOptionSetLabel;
	/// <summary>
	/// On and off sprite pairs, indexed 0 to 4 as Hat, Dress, DecoWeapon, Wing, Tail. They are
	/// filled on the first RefreshAvatarOptionInfo call, not by a getter.
	/// </summary>
	private UISprite[] _setSymbolSpriteOn;
	private UISprite[] _setSymbolSpriteOff;

	private UIButton _uiSellButton;
	private UIButton _uiButtonEquip;
	private UIButton _uiButtonEquipClear;

	private UIAvatarIcon _uIAvatarIcon;

	/// <summary>
	/// Shared between the path-building getters and GetOptionString, so each user must empty it
	/// first.
	/// </summary>
	System.Text.StringBuilder cachedString = new System.Text.StringBuilder();

	public AvatarData avatarData => _avatarData;
	public UILabel avatarNameLabel
	{
		get
		{
			if (_avatarNameLabel == null)
				_avatarNameLabel = transform.Find("Window/ItemName").GetComponent<UILabel>();

			return _avatarNameLabel;
		}
	}
	public UILabel[] fixOptionLabel
	{
		get
		{
			if (_fixOptionLabel == null)
			{
				_fixOptionLabel = new UILabel[FIXOPTION_COUNT];
				for (int i = 0; i < FIXOPTION_COUNT; ++i)
				{
					cachedString.Remove(0, cachedString.Length);
					cachedString.AppendFormat("Window/StatusBox/FixOption{0}", i + 1);
					_fixOptionLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
				}
			}
			return _fixOptionLabel;
		}
	}
	public UILabel setNameLabel
	{
		get { if (_setNameLabel == null) _setNameLabel = transform.Find("Window/StatusBox/SetName").GetComponent<UILabel>(); return _setNameLabel; }
	}
	public UILabel[] setOptionLabel
	{
		get
		{
			if (_setOptionLabel == null)
			{
				_setOptionLabel = new UILabel[SETOPTION_COUNT];
				for (int i = 0; i < SETOPTION_COUNT; ++i)
				{
					cachedString.Remove(0, cachedString.Length);
					// Set rows are Option1 to Option4 directly under StatusBox. Their "Value"
					// children are gathered separately in setOptionSetLabel.
					cachedString.AppendFormat("Window/StatusBox/Option{0}", i + 1);
					_setOptionLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
				}
			}
			return _setOptionLabel;
		}
	}
	public UILabel[] setOptionSetLabel
	{
		get
		{
			if (_setOptionSetLabel == null)
			{
				_setOptionSetLabel = new UILabel[SETOPTION_COUNT];
				for (int i = 0; i < SETOPTION_COUNT; ++i)
				{
					cachedString.Remove(0, cachedString.Length);
					cachedString.AppendFormat("Window/StatusBox/Option{0}/Value", i + 1);
					_setOptionSetLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
				}
			}
			return _setOptionSetLabel;
		}
	}
	public UIButton uiSellButton
	{
		get
		{
			// Tolerates a missing BtnSell by returning null. The lookup is retried on later reads.
			if (_uiSellButton == null)
			{
				Transform sellBtn = transform.Find("Window/BottomBtnBox/BtnSell");
				if (sellBtn != null)
					_uiSellButton = sellBtn.GetComponent<UIButton>();
			}

			return _uiSellButton;
		}
	}
	public UIButton uiButtonEquip
	{
		get { if (_uiButtonEquip == null) _uiButtonEquip = transform.Find("Window/BottomBtnBox/BtnEquip").GetComponent<UIButton>(); return _uiButtonEquip; }
	}
	public UIButton uiButtonEquipClear
	{
		get { if (_uiButtonEquipClear == null) _uiButtonEquipClear = transform.Find("Window/BottomBtnBox/BtnEquipClear").GetComponent<UIButton>(); return _uiButtonEquipClear; }
	}
	public UIAvatarIcon uIAvatarIcon
	{
		get { if (_uIAvatarIcon == null) _uIAvatarIcon = transform.Find("Window/ItemBox/AvatarIcon").GetComponent<UIAvatarIcon>(); return _uIAvatarIcon; }
	}

	private void SetButtionType(INFO_TYPE type)
    {
        switch (type)
        {   
            case INFO_TYPE.INFO:
                uiButtonEquip.gameObject.SetActive(false);
                uiSellButton.gameObject.SetActive(false);
                uiButtonEquipClear.gameObject.SetActive(false);
                break;
            case INFO_TYPE.EQUIP:
                uiSellButton.gameObject.SetActive(true);
                uiButtonEquip.gameObject.SetActive(true);
                uiButtonEquipClear.gameObject.SetActive(false);
                break;
            case INFO_TYPE.EQUIP_CLEAR:
                uiButtonEquip.gameObject.SetActive(false);
                uiSellButton.gameObject.SetActive(true);
                uiButtonEquipClear.gameObject.SetActive(true);
                break;
        }
    }

    void Awake()
    {
        UIButton close = transform.Find("BtnClose").GetComponent<UIButton>();
        if (close != null)
        {
            close.onClick.Add(new EventDelegate(this, "OnClose"));
        }
    }

    /// <summary>
    /// Deactivating keeps the cached lookups and the symbol arrays for reuse.
    /// </summary>
    public void OnClose()
    {
        gameObject.SetActive(false);
    }

    public void SetAvatarData(AvatarData data, INFO_TYPE type)
    {
        _avatarData = data;

        SetButtionType(type);

        if (uiSellButton.onClick.Count > 0)
            uiSellButton.onClick[0].parameters[0] = new EventDelegate.Parameter(data);

        uIAvatarIcon.UpdateAvatarData(data);

        string[] itemName = TableManager.instance.GetTable<String2Table>().GetItemStringData(data.avatarTable.nameStringId);
        // The first string of the name entry becomes the label text, tagged
        // "<nameStringId>(name)".
        avatarNameLabel.SetTextTag(data.avatarTable.nameStringId + "(name)", itemName[0]);

        RefreshAvatarOptionInfo(_avatarData._equipOptions, _avatarData.avatarTable.equipClass);
    }
    
    /// <summary>
    /// Always resets every element first, so a previous item's options cannot show through. It then
    /// shows only what applies to this item.
    /// </summary>
    private void RefreshAvatarOptionInfo(List<JsonEquipOptions> equipOptions, CharacterClassType classType)
	{
		// Both symbol arrays are built together, so a single null check on the On array covers the
		// Off array too.
		if (_setSymbolSpriteOn == null)
		{
			_setSymbolSpriteOn = new UISprite[SETSYMBOL_COUNT];
			_setSymbolSpriteOn[0] = transform.Find("Window/StatusBox/SymbolBox/Hat/On").GetComponent<UISprite>();
			_setSymbolSpriteOn[1] = transform.Find("Window/StatusBox/SymbolBox/Dress/On").GetComponent<UISprite>();
			_setSymbolSpriteOn[2] = transform.Find("Window/StatusBox/SymbolBox/DecoWeapon/On").GetComponent<UISprite>();
			_setSymbolSpriteOn[3] = transform.Find("Window/StatusBox/SymbolBox/Wing/On").GetComponent<UISprite>();
			_setSymbolSpriteOn[4] = transform.Find("Window/StatusBox/SymbolBox/Tail/On").GetComponent<UISprite>();

			_setSymbolSpriteOff = new UISprite[SETSYMBOL_COUNT];
			_setSymbolSpriteOff[0] = transform.Find("Window/StatusBox/SymbolBox/Hat/Off").GetComponent<UISprite>();
			_setSymbolSpriteOff[1] = transform.Find("Window/StatusBox/SymbolBox/Dress/Off").GetComponent<UISprite>();
			_setSymbolSpriteOff[2] = transform.Find("Window/StatusBox/SymbolBox/DecoWeapon/Off").GetComponent<UISprite>();
			_setSymbolSpriteOff[3] = transform.Find("Window/StatusBox/SymbolBox/Wing/Off").GetComponent<UISprite>();
			_setSymbolSpriteOff[4] = transform.Find("Window/StatusBox/SymbolBox/Tail/Off").GetComponent<UISprite>();
		}

		for (int i = 0; i < fixOptionLabel.Length; i++)
		{
			fixOptionLabel[i].gameObject.SetActive(false);
		}
		// The "not set" text is the default. It is replaced only when the item has a set type that
		// is found in SetOptionTable.
		setNameLabel.SetTextByLocalizedString("GameUI_WindowAvatarInfo_NotSetOption");
		for (int i = 0; i < setOptionLabel.Length; i++)
		{
			setOptionLabel[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < setOptionSetLabel.Length; i++)
		{
			setOptionSetLabel[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < _setSymbolSpriteOn.Length; i++)
		{
			_setSymbolSpriteOn[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < _setSymbolSpriteOff.Length; i++)
		{
			_setSymbolSpriteOff[i].gameObject.SetActive(false);
		}

		int idx = 0;
		for (int i = 0; i < equipOptions.Count; ++i)
		{
			// Stops once three labels are filled. Entries with OptionId 0 are skipped without
			// using a slot.
			if (idx == FIXOPTION_COUNT)
				break;

			if (equipOptions[i].OptionId == 0)
				continue;

			fixOptionLabel[idx].SetTextTag("multiple combined: fixOption", StaticFunction.GetOptionString(cachedString, equipOptions[i].OptionId, equipOptions[i].OptionValue,
							 classType, false, 0f, false, false));
			fixOptionLabel[idx].gameObject.SetActive(true);
			++idx;
		}

		// Set progress comes from the currently selected character, not from the item. With no
		// selected character the dictionary stays null, every set row is grey, and every symbol
		// shows its Off sprite.
		Dictionary<string, List<CharacterAvatarParts>> avatarSetItemDictionary = null;
		CharacterData playerCharacterData = GameManager.instance.playerData.GetSelectedCharacterData();
		if (playerCharacterData != null)
		{
			avatarSetItemDictionary = playerCharacterData.avatarSetItemDictionary;
			// Replaces the item's equipClass with the character's class. As a result, set-bonus
			// strings below are formatted for the character, while the fixed options above used
			// the item's class.
			classType = playerCharacterData.classType;
		}

		// An empty setOptionType leaves the default text, with all rows hidden and both On and Off
		// sprites hidden for every part.
		if (!string.IsNullOrEmpty(avatarData.avatarTable.setOptionType))
		{
			SetOptionData setOptionData = TableManager.instance.GetTable<SetOptionTable>().GetSetOptionData(avatarData.avatarTable.setOptionType);
			if (setOptionData != null)
			{
				setNameLabel.SetTextByLocalizedString(setOptionData.setOptionNameStringId);

				int setCount = 0;
				// setCount is how many parts of this set the character has. It stays 0 when the
				// set is not in the dictionary.
				if (avatarSetItemDictionary != null && avatarSetItemDictionary.ContainsKey(avatarData.avatarTable.setOptionType))
				{
					setCount = avatarSetItemDictionary[avatarData.avatarTable.setOptionType].Count;
				}

				// Entry i of setOptionIdList drives row i. A zero id or a missing ItemOption entry
				// leaves that row hidden.
				for (int i = 0; i < setOptionData.setOptionIdList.Count; i++)
				{
					if (setOptionData.setOptionIdList[i] == 0)
						continue;
					ItemOptionTable itemOptionTable = TableManager.instance.GetTable<ItemTableList>().GetItemOption(setOptionData.setOptionIdList[i]);
					if (itemOptionTable == null)
						continue;

					// The displayed value is minValue parsed with the invariant culture, so it
					// must use '.' as the decimal separator whatever the device locale.
					setOptionLabel[i].SetTextTag("multiple combined: setOption", StaticFunction.GetOptionString(cachedString, setOptionData.setOptionIdList[i], float.Parse(itemOptionTable.minValue, System.Globalization.CultureInfo.InvariantCulture), classType,
									 false, 0f, false, false));
					// Row i needs at least i + 2 pieces; otherwise it turns grey (0.5, 0.5, 0.5).
					// Example: with setCount 3, rows 0 and 1 (2 and 3 pieces) are white, and rows
					// 2 and 3 (4 and 5 pieces) are grey.
					setOptionLabel[i].color = setOptionSetLabel[i].color = setCount < i + 2 ? new Color(0.5f, 0.5f, 0.5f) : Color.white;
					setOptionLabel[i].gameObject.SetActive(true);
					setOptionSetLabel[i].gameObject.SetActive(true);
				}

				for (int i = 0; i < _setSymbolSpriteOn.Length; i++)
				{
					bool on = false;
					// Symbol index i is checked against CharacterAvatarParts value i + 1, so Hat
					// at index 0 corresponds to enum value 1.
					if (avatarSetItemDictionary != null && avatarSetItemDictionary.ContainsKey(avatarData.avatarTable.setOptionType) && avatarSetItemDictionary[avatarData.avatarTable.setOptionType].Contains((CharacterAvatarParts)i + 1))
					{
						on = true;
					}

					// Exactly one of the two sprites is active for each part once a set type is
					// found.
					_setSymbolSpriteOn[i].gameObject.SetActive(on);
					_setSymbolSpriteOff[i].gameObject.SetActive(!on);
				}
			}
		}
	}

	public void OnOrientationChanged()
    {
        // Landscape places the popup at (-176, 0) and portrait at (0, 292), both scaled through
        // CalcPosScreenRatio.
        if (RotationManager.Instance.isLandscape)
            transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-176f, 0f);
        else
            transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 292f);
    }
}
