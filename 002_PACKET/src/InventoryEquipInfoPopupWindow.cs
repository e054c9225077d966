/*
 * Builds and fills a popup that shows one equipment item: name, icon, level, grade, up to three
 * base stats, up to three options, up to four gem sockets and an optional legendary option. Each
 * child widget is found under the window's transform on its first access and cached, so lookups
 * happen once per popup instance. SetEquipData is the single entry point: it stores the item, sets
 * which bottom buttons are visible, refreshes option, socket and legendary rows, rebinds the first
 * click parameter of the action buttons to the item, and then lays out the base stats. A single
 * StringBuilder is reused for every child path and is also passed to the option text formatter.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class InventoryEquipInfoPopupWindow : MonoBehaviour {
	/// <summary>
	/// Number of base-stat rows in the layout (Stat01..Stat03); stat display stops once this many
	/// rows are filled.
	/// </summary>
	public const int BASE_STAT_COUNT = 3;
	/// <summary>
	/// Number of option rows (Option1..Option3); extra options beyond this are not shown.
	/// </summary>
	public const int OPTION_COUNT = 3;
	/// <summary>
	/// Number of socket widgets (Socket1..Socket4) that the socket arrays hold.
	/// </summary>
	public const int SOCKET_COUNT = 4;

	/// <summary>
	/// Selects which bottom buttons SetButtionType shows: INFO shows none, EQUIP shows equip and
	/// sell, EQUIP_CLEAR shows equip-clear and sell.
	/// </summary>
	public enum INFO_TYPE
	{
		INFO = 0,
		EQUIP,
		EQUIP_CLEAR,
	}

	private EquipData _equipData;
	private UILabel _itemNameLabel;
	private GameObject _levelBoxObj;
	private UILabel _levelLabel;
	private GameObject _gradeBoxObj;
	private UILabel _gradeLabel;
	private UILabel[] _baseStatLabel;
	private UILabel[] _baseStatValueLabel;
	private UISprite[] _baseStarOnSprite;
	private UILabel[] _optionLabel;
	private UISprite[] _optionStarOnSprite;
	private GameObject[] _optionAwankenEffectObject;
	private GameObject[] _socketObject;
	private UISprite[] _socketJewelSprite;
	private UILabel[] _socketJewelLabel;
	private GameObject _legendaryOptionObject;
	private UILabel _legendaryOptionLabel;
	private GameObject _uiLeftBtnBoxObj;
	private UIButton _uiLevelUpButton;
	private UIButton _uiGradeButton;
	private UIButton _uiSocketButton;
	private UIButton _uiSellButton;
	private UIButton _uiButtonEquip;
	private UIButton _uiButtonEquipClear;
	
	private UIEquipIcon _uiEquipIcon;
	private GameObject _randomOptionObj;
	private UIGrid _randomOptionGrid;
	private GameObject _randomOptionPrefab;
	private UIButton _optionInfoButton;

	/// <summary>
	/// Shared scratch buffer for building child paths; each user clears it with Remove(0, Length)
	/// before writing, so it must not be held across another getter call.
	/// </summary>
	private StringBuilder cachedString = new StringBuilder();

	public EquipData equipData {
		get {
			return _equipData;
		}
	}

	public UILabel itemNameLabel {
		get {
			if (_itemNameLabel == null) {
				_itemNameLabel = transform.Find("Window/ItemName").GetComponent<UILabel>();
			}
			return _itemNameLabel;
		}
	}

	private GameObject levelBoxObj {
		get {
			if (_levelBoxObj == null) {
				_levelBoxObj = transform.Find("Window/LevelBox").gameObject;
			}
			return _levelBoxObj;
		}
	}

	public UILabel levelLabel {
		get {
			if (_levelLabel == null) {
				_levelLabel = transform.Find("Window/LevelBox/Level").GetComponent<UILabel>();
			}
			return _levelLabel;
		}
	}

	private GameObject gradeBoxObj {
		get {
			if (_gradeBoxObj == null) {
				_gradeBoxObj = transform.Find("Window/GradeBox").gameObject;
			}
			return _gradeBoxObj;
		}
	}

	public UILabel gradeLabel {
		get {
			if (_gradeLabel == null) {
				_gradeLabel = transform.Find("Window/GradeBox/Grade").GetComponent<UILabel>();
			}
			return _gradeLabel;
		}
	}

	public UILabel[] baseStatLabel {
		get {
			if(_baseStatLabel == null) {
				_baseStatLabel = new UILabel[BASE_STAT_COUNT];

				for (var i = 0; i < BASE_STAT_COUNT; i++) {
					cachedString.Remove(0, cachedString.Length);
					// The index is one-based in the hierarchy, so i = 0 gives
					// "Window/StatusBox/Stat01".
					cachedString.AppendFormat("Window/StatusBox/Stat0{0}", i + 1);
					_baseStatLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
				}
			}

			return _baseStatLabel;
		}
	}

	public UILabel[] baseStatValueLabel
	{
		get
		{
			if (_baseStatValueLabel == null)
			{
				_baseStatValueLabel = new UILabel[BASE_STAT_COUNT];

				for (var i = 0; i < BASE_STAT_COUNT; i++)
				{
					cachedString.Remove(0, cachedString.Length);
					cachedString.AppendFormat("Window/StatusBox/Stat0{0}/Value", i + 1);
					_baseStatValueLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
				}
			}

			return _baseStatValueLabel;
		}
	}

    /// <summary>
    /// Slot 0 is never looked up and stays null; SetEquipData only touches stars for slots 1 and 2,
    /// so the first stat row has no star.
    /// </summary>
    public UISprite[] baseStarOnSprite {
        get {
            if (_baseStarOnSprite == null) {
                _baseStarOnSprite = new UISprite[BASE_STAT_COUNT];

                for (var i = 0; i < BASE_STAT_COUNT; i++) {
                    if (i == 0) continue;
                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("Window/StatusBox/Stat0{0}/StarBox/On", i + 1);
                    _baseStarOnSprite[i] = transform.Find(cachedString.ToString()).GetComponent<UISprite>();
                }
            }

            return _baseStarOnSprite;
        }
    }

	public UILabel[] optionLabel
	{
		get
		{
			if (_optionLabel == null) {
				_optionLabel = new UILabel[OPTION_COUNT];

				for (var i = 0; i < OPTION_COUNT; i++) {
					cachedString.Remove(0, cachedString.Length);
					cachedString.AppendFormat("Window/StatusBox/Option{0}", i + 1);
					_optionLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
				}
			}

			return _optionLabel;
		}
	}

    public UISprite[] optionStarOnSprite {
        get {
            if (_optionStarOnSprite == null) {
                _optionStarOnSprite = new UISprite[OPTION_COUNT];

                for (var i = 0; i < OPTION_COUNT; i++) {
                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("Window/StatusBox/Option{0}/StarBox/On", i + 1);
                    _optionStarOnSprite[i] = transform.Find(cachedString.ToString()).GetComponent<UISprite>();
                }
            }

            return _optionStarOnSprite;
        }
    }

	public GameObject[] optionAwankenEffectObject
	{
		get {
			if (_optionAwankenEffectObject == null) {
				_optionAwankenEffectObject = new GameObject[OPTION_COUNT];

				for (var i = 0; i < OPTION_COUNT; i++) {
					cachedString.Remove(0, cachedString.Length);
					cachedString.AppendFormat("Window/StatusBox/Option{0}/AwakenEffect", i + 1);
					_optionAwankenEffectObject[i] = transform.Find(cachedString.ToString()).gameObject;
				}
			}

			return _optionAwankenEffectObject;
		}
	}

	public GameObject[] socketObject {
		get {
			if (_socketObject == null) {
				_socketObject = new GameObject[SOCKET_COUNT];

				for (var i = 0; i < SOCKET_COUNT; i++) {
					cachedString.Remove(0, cachedString.Length);
					cachedString.AppendFormat("Window/StatusBox/Socket{0}", i + 1);
					_socketObject[i] = transform.Find(cachedString.ToString()).gameObject;
				}
			}

			return _socketObject;
		}
	}

	public UISprite[] socketJewelSprite {
        get {
            if (_socketJewelSprite == null) {
                _socketJewelSprite = new UISprite[SOCKET_COUNT];

                for (var i = 0; i < SOCKET_COUNT; i++) {
                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("Window/StatusBox/Socket{0}/IconJewel", i + 1);
                    _socketJewelSprite[i] = transform.Find(cachedString.ToString()).GetComponent<UISprite>();
                }
            }

            return _socketJewelSprite;
        }
    }

	public UILabel[] socketJewelLabel {
		get {
			if (_socketJewelLabel == null) {
				_socketJewelLabel = new UILabel[SOCKET_COUNT];

				for (var i = 0; i < SOCKET_COUNT; i++) {
					cachedString.Remove(0, cachedString.Length);
					cachedString.AppendFormat("Window/StatusBox/Socket{0}/LabelOption", i + 1);
					_socketJewelLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel >();
				}
			}

			return _socketJewelLabel;
		}
	}

	public GameObject legendaryOptionObject {
		get {
			if (_legendaryOptionObject == null) {
				_legendaryOptionObject = transform.Find("Window/FixOptionBox").gameObject;
			}
			return _legendaryOptionObject;
		}
	}

	public UILabel legendaryOptionLabel {
		get {
			if (_legendaryOptionLabel == null) {
				_legendaryOptionLabel = transform.Find("Window/FixOptionBox/BackGround/LabelOptionName").GetComponent<UILabel>();
			}
			return _legendaryOptionLabel;
		}
    }

    private GameObject uiLeftBtnBoxObj {
		get {
			if (_uiLeftBtnBoxObj == null) {
                _uiLeftBtnBoxObj = transform.Find("Window/LeftBtnBox").gameObject;
			}
			return _uiLeftBtnBoxObj;
		}
	}

	public UIButton uiLevelUpButton {
		get {
			if (_uiLevelUpButton == null) {
				_uiLevelUpButton = transform.Find("Window/LeftBtnBox/BtnLevelUp").GetComponent<UIButton>();
			}
			return _uiLevelUpButton;
		}
	}

	public UIButton uiGradeButton {
		get {
			if (_uiGradeButton == null) {
				_uiGradeButton = transform.Find("Window/LeftBtnBox/BtnGradeUp").GetComponent<UIButton>();
            }
			return _uiGradeButton;
		}
	}

	public UIButton uiSocketButton {
		get {
			if (_uiSocketButton == null) {
				_uiSocketButton = transform.Find("Window/LeftBtnBox/BtnSocketUp").GetComponent<UIButton>();
			}
			return _uiSocketButton;
        }
    }

	/// <summary>
	/// Unlike the other getters this one tolerates a missing child and returns null; a null result
	/// is not cached, so the lookup is retried on every access.
	/// </summary>
	public UIButton uiSellButton {
		get {
			if (_uiSellButton == null) {
				var tr = transform.Find("Window/BottomBtnBox/BtnSell");
				if (tr != null) {
					_uiSellButton = tr.GetComponent<UIButton>();
				}
			}
			return _uiSellButton;
        }
    }

	public UIButton uiButtonEquip {
		get {
			if (_uiButtonEquip == null) {
				_uiButtonEquip = transform.Find("Window/BottomBtnBox/BtnEquip").GetComponent<UIButton>();
			}
			return _uiButtonEquip;
        }
    }

	public UIButton uiButtonEquipClear {
		get {
			if (_uiButtonEquipClear == null) {
				_uiButtonEquipClear = transform.Find("Window/BottomBtnBox/BtnEquipClear").GetComponent<UIButton>();
			}
			return _uiButtonEquipClear;
        }
    }

	public UIEquipIcon uiEquipIcon {
		get {
			if (_uiEquipIcon == null) {
				_uiEquipIcon = transform.Find("Window/ItemBox/EquipIcon").GetComponent<UIEquipIcon>();
			}
			return _uiEquipIcon;
        }
    }

	public GameObject randomOptionObj {
		get {
			if(_randomOptionObj == null){
                _randomOptionObj = transform.Find("Window/OptionInfoBox").gameObject;
			}
			return _randomOptionObj;
        }
    }

	public UIGrid randomOptionGrid {
		get {
			if (_randomOptionGrid == null) {
				_randomOptionGrid = transform.Find("Window/OptionInfoBox/OptionListBox").GetComponent<UIGrid>();
			}
			return _randomOptionGrid;
        }
    }

	public GameObject randomOptionPrefab {
		get {
			if(_randomOptionPrefab == null){
                // Loaded from resources rather than found in the hierarchy; it is the template
                // that the random option grid is filled from.
                _randomOptionPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/RandomOption", "None");
			}
			return _randomOptionPrefab;
        }
    }

	public UIButton optionInfoButton {
		get {
			if(_optionInfoButton == null){
				_optionInfoButton = transform.Find("Window/BtnOptionInfo/Icon").GetComponent<UIButton>();
			}
			return _optionInfoButton;
		}
	}

    void Awake()
	{
		// The close button is wired here by method name, so OnClose must keep its name and stay
		// public for the delegate to resolve it.
		var closeBtn = transform.Find("BtnClose").GetComponent<UIButton>();
		if (closeBtn != null)
		{
			closeBtn.onClick.Add(new EventDelegate(this, "OnClose"));
		}
	}

    public void OnClose()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Only toggles visibility of the three bottom buttons; any type outside the three cases leaves
    /// them as they were.
    /// </summary>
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
		    uiButtonEquip.gameObject.SetActive(true);
		    uiSellButton.gameObject.SetActive(true);
		    uiButtonEquipClear.gameObject.SetActive(false);
            break;
	    case INFO_TYPE.EQUIP_CLEAR:
		    uiButtonEquip.gameObject.SetActive(false);
		    uiSellButton.gameObject.SetActive(true);
		    uiButtonEquipClear.gameObject.SetActive(true);
            break;
	    }
    }

    /// <summary>
    /// Order matters: _equipData must be assigned before SetOptionInfo, which reads the field
    /// rather than its argument.
    /// </summary>
    public void SetEquipData(EquipData data, INFO_TYPE type)
    {
	    _equipData = data;
		SetButtionType(type);
	    SetOptionInfo(data);

        // Items whose class is NONE get no level box, grade box or left buttons; SetOptionInfo
        // also stops early for them, so options and sockets stay hidden.
        levelBoxObj.SetActive(data.equipBaseTable.equipClass != CharacterClassType.NONE);
        gradeBoxObj.SetActive(data.equipBaseTable.equipClass != CharacterClassType.NONE);
        uiLeftBtnBoxObj.SetActive(data.equipBaseTable.equipClass != CharacterClassType.NONE);
        // The option info box starts hidden on every refresh even though its grid is repopulated
        // below.
        randomOptionObj.SetActive(false);
        
        // set random option
        StaticFunction.SetRandomOptionInfo(data, randomOptionGrid, randomOptionPrefab);

		// Only the first click delegate's first parameter is replaced, so those handlers receive
		// the item now shown rather than the one from an earlier call; buttons with no delegates
		// are left alone.
		if(uiLevelUpButton.onClick.Count > 0)
		{
			uiLevelUpButton.onClick[0].parameters[0]  = new EventDelegate.Parameter(data);
		}

		if (uiGradeButton.onClick.Count > 0)
		{
			uiGradeButton.onClick[0].parameters[0]  = new EventDelegate.Parameter(data);
		}

		if (uiSocketButton.onClick.Count > 0)
		{
			uiSocketButton.onClick[0].parameters[0]  = new EventDelegate.Parameter(data);
		}

        if (uiSellButton.onClick.Count > 0)
        {
            uiSellButton.onClick[0].parameters[0] = new EventDelegate.Parameter(data);
        }
        
        itemNameLabel.SetTextTag(data.GetNameStringID() + "(name)", data.GetNameString());
		uiEquipIcon.UpdateEquipData(data);

        // reset
        for (var i = 0; i < BASE_STAT_COUNT; i++) {
            baseStatLabel[i].gameObject.SetActive(false);
        }

        // Counts filled rows, so stats with a zero value leave no gap: if the first listed stat is
        // zero, the second stat goes into row 0.
        var enableCount = 0;

        for (var i = 0; i < _equipData.equipBaseTable.statType.addTypeList.Count; i++)
        {
            IntStatType intStatType;
            FloatStatType floatStatType;
            // Each listed stat type converts to either an int or a float stat; whichever is not
            // None decides the branch, and a type that maps to neither is skipped.
            StatTypeHelper.ConvertStatType(_equipData.equipBaseTable.statType.addTypeList[i], out intStatType, out floatStatType);

            if (intStatType != IntStatType.None)
            {
                var intStatValue = _equipData.GetIntStat(intStatType);
                if (intStatValue != 0) {
                    // The limit is checked only once a non-zero stat is found, so zero stats after
                    // the third shown one never stop the loop early.
                    if (enableCount == BASE_STAT_COUNT) break;
                    baseStatLabel[enableCount].SetTextByLocalizedString(BaseStat.GetStatTextID(intStatType));
					// N0 gives a whole number with group separators, for example 12345 shown as
					// "12,345" in a culture that groups with commas.
					baseStatValueLabel[enableCount].text = string.Format("{0:N0}", intStatValue);
                    baseStatLabel[enableCount].gameObject.SetActive(true);
                    var isRarity = _equipData.CheckRarity(intStatType);
                    // Rare stats are drawn white and others grey, on both the name and the value
                    // label.
                    baseStatValueLabel[enableCount].color = baseStatLabel[enableCount].color = (!isRarity ? Color.grey : Color.white);
                    if (enableCount != 0) baseStarOnSprite[enableCount].gameObject.SetActive(isRarity);
                    enableCount++;
                }
            }
            else if (floatStatType != FloatStatType.None)
            {
                var floatStatValue = _equipData.GetFloatStat(floatStatType);
                if (floatStatValue != 0.0f) {
                    if (enableCount == BASE_STAT_COUNT) break;
                    baseStatLabel[enableCount].SetTextByLocalizedString(BaseStat.GetStatTextID(floatStatType));
                    // Float stats are stored as fractions and shown as a percent with one decimal:
                    // 0.125 becomes "12.5%".
                    baseStatValueLabel[enableCount].text = string.Format("{0:0.0}%", floatStatValue * 100);
                    baseStatLabel[enableCount].gameObject.SetActive(true);
                    var isRarity = _equipData.CheckRarity(floatStatType);
                    baseStatValueLabel[enableCount].color = baseStatLabel[enableCount].color = (!isRarity ? Color.grey : Color.white);
                    if (enableCount != 0) baseStarOnSprite[enableCount].gameObject.SetActive(isRarity);
                    enableCount++;
                }
            }
        }

        // 소켓 생성 버튼
        if (data.gemOptions.Count == 0)
			uiSocketButton.gameObject.SetActive(false);
        else
			uiSocketButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides every option row, socket and the legendary box so a refresh never shows leftovers from
    /// the previous item.
    /// </summary>
    private void InitOptionInfo()
    {
        // The optionLabel getter in the loop condition runs first and fills _optionLabel before
        // the body reads the field directly.
        for (var i = 0; i < optionLabel.Length; ++i)
        {
            _optionLabel[i].gameObject.SetActive(false);
        }

        for (var i = 0; i < socketObject.Length; ++i)
        {
            socketObject[i].SetActive(false);
        }

        legendaryOptionObject.SetActive(false);
    }

    /// <summary>
    /// Runs InitOptionInfo before the class check, so items of class NONE end up with all option,
    /// socket and legendary widgets hidden.
    /// </summary>
    private void SetOptionInfo(EquipData data)
    {
        InitOptionInfo();

		if (data.equipBaseTable.equipClass == CharacterClassType.NONE)
            return;

		StaticFunction.LevelToString(levelLabel, _equipData);
		gradeLabel.SetText("[i]+{0}[/i]", equipData.grade);

		RefreshEquipOptionInfo(_equipData._equipOptions, _equipData.equipBaseTable.equipClass);
		RefreshGemOptionInfo(_equipData.gemOptions);
		RefreshLegendaryOptionInfo(_equipData._legendaryOption, _equipData.equipBaseTable.equipClass);

	}


    /// <summary>
    /// Entries with OptionId 0 are skipped and later entries move up, so the row index optionCount
    /// can lag behind the list index i.
    /// </summary>
    private void RefreshEquipOptionInfo(List<JsonEquipOptions> equipOptions, CharacterClassType classType)
    {
		var optionCount = 0;
		for (var i = 0; i < equipOptions.Count; ++i)
		{
			if (optionCount == OPTION_COUNT) break;
			if (equipOptions[i].OptionId == 0) continue;

			optionLabel[optionCount].SetTextTag("multiple combined: EquipOption", StaticFunction.GetOptionString(cachedString, equipOptions[i].OptionId, equipOptions[i].OptionValue, classType, equipOptions[i].Burning, equipOptions[i].BurningValue));
            // Rarity is looked up by the list index, not the row: for option ids [0, 5, 7] rows 0
            // and 1 show entries 1 and 2 and check rarity for 1 and 2.
            var isRarity = _equipData.CheckRarity(i);
            optionLabel[optionCount].color = (!isRarity ? Color.grey : Color.white);
            optionStarOnSprite[optionCount].gameObject.SetActive(isRarity);
			optionLabel[optionCount].gameObject.SetActive(true);
            // The awaken effect is shown only for options flagged Burning and hidden otherwise, so
            // it is reset on every filled row.
            optionAwankenEffectObject[optionCount].gameObject.SetActive(equipOptions[i].Burning);
        
            ++optionCount;
		}
    }


    private void RefreshGemOptionInfo(List<JsonEquipOptions> gemOptions)
    {
		var optionCount = 0;
        // Every socket up to the item's count is shown as empty first and filled only when a gem
        // is present. An empty socket does not advance optionCount; the sprite, label and socket
        // object are all set at i.
        for (var i = 0; i < _equipData.GetGemSocketCount() ; ++i)
        {
            if (optionCount == SOCKET_COUNT) break;
            socketObject[i].SetActive(true);
            socketJewelSprite[i].gameObject.SetActive(false);
            // Each socket starts with the empty-socket text; a present gem overwrites it through
            // SetStringData below.
            socketJewelLabel[i].SetTextByLocalizedString("Option_Socket");

            var socket = _equipData.GetGemSocket(i);
            if (socket == null) continue;
            
            // The jewel icon name is built from the gem's item id, so item id 3001 selects the
            // sprite "icon_socket_3001".
            socketJewelSprite[i].spriteName = string.Format("icon_socket_{0}", socket.itemId);
            socketJewelSprite[i].gameObject.SetActive(true);                 
            socket.SetStringData(socketJewelLabel[i], false);

			++optionCount;
		}
	}

	/// <summary>
	/// An OptionId of 0 means no legendary option; the box then stays hidden from InitOptionInfo.
	/// </summary>
	private void RefreshLegendaryOptionInfo(JsonEquipOptions legendaryOption, CharacterClassType classType)
	{
		if (legendaryOption.OptionId == 0) return;

		legendaryOptionLabel.SetTextTag("multiple combined: legendaryOption", StaticFunction.GetLegendaryOptionGroupString(legendaryOption.OptionId));
		legendaryOptionObject.SetActive(true);
	}

    /// <summary>
    /// Moves the popup to a fixed offset scaled by screen ratio: left by 176 in landscape, up by
    /// 292 in portrait.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape) {
            transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-176, 0);
        }
        else {
            transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 292);
        }
    }
}
