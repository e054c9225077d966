/*
 * Fills one equipment detail panel from an EquipData. SetOptionInfo stores the item and points the
 * action buttons' click parameter at it. It then refreshes the name, level, grade, up to three
 * main options, up to four gem sockets, the fixed legendary option and the random option list.
 * Every widget is found by a child path on first access and cached, so the prefab hierarchy must
 * match those paths. The array getters build their paths in the shared cachedString builder, which
 * GetOptionString also receives, and the Refresh helpers read _equipData, so they depend on
 * SetOptionInfo having stored it.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class InventoryDiffItem : MonoBehaviour
{
    /// <summary>
    /// These counts size the widget arrays and must match the numbered children in the prefab.
    /// Raising one without adding the child makes the lookup at that index throw.
    /// </summary>
    public const int BASE_STAT_COUNT = 3;
    public const int OPTION_COUNT = 3;
    public const int SOCKET_COUNT = 4;

    private EquipData _equipData;
    /// <summary>
    /// Read-only view of the item last passed to SetOptionInfo; it is null until then.
    /// </summary>
    public EquipData equipData
    {
        get { return _equipData; }
    }

    private UILabel _itemNameLabel;
    public UILabel itemNameLabel
    {
        get
        {
            // Like most getters here, this throws if the child path is missing, because Find
            // returns null before GetComponent is called.
            if (_itemNameLabel == null)
                _itemNameLabel = transform.Find("ItemName").GetComponent<UILabel>();
            return _itemNameLabel;
        }
    }

    private UILabel _levelLabel;
    public UILabel levelLabel
    {
        get
        {
            if (_levelLabel == null)
                _levelLabel = transform.Find("LevelBox/Level").GetComponent<UILabel>();
            return _levelLabel;
        }
    }

    private UILabel _gradeLabel;
    public UILabel gradeLabel
    {
        get
        {
            if (_gradeLabel == null)
                _gradeLabel = transform.Find("GradeBox/Grade").GetComponent<UILabel>();
            return _gradeLabel;
        }
    }

    private UILabel[] _baseStatLabel;
    public UILabel[] baseStatLabel
    {
        get
        {
            // Builds StatusBox/Stat01 to StatusBox/Stat03 from i + 1. The fixed leading zero in
            // the format keeps the names right only for counts up to nine.
            if (_baseStatLabel == null)
            {
                _baseStatLabel = new UILabel[BASE_STAT_COUNT];
                for (int i = 0; i < BASE_STAT_COUNT; ++i)
                {
                    // Clearing the shared builder before each use keeps text left from an earlier
                    // path or option string out of the new path.
                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("StatusBox/Stat0{0}", i + 1);
                    _baseStatLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
                }
            }
            return _baseStatLabel;
        }
    }

    private UILabel[] _baseStatValueLabel;
    public UILabel[] baseStatValueLabel
    {
        get
        {
            if (_baseStatValueLabel == null)
            {
                _baseStatValueLabel = new UILabel[BASE_STAT_COUNT];
                for(int i = 0; i < BASE_STAT_COUNT; ++i)
                {
                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("StatusBox/Stat0{0}/Value", i + 1);
                    _baseStatValueLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
                }
            }
            return _baseStatValueLabel;
        }
    }

    private UISprite[] _baseStarOnSprite;
    public UISprite[] baseStarOnSprite
    {
        get
        {
            if (_baseStarOnSprite == null)
            {
                _baseStarOnSprite = new UISprite[BASE_STAT_COUNT];
                for (int i = 0; i < BASE_STAT_COUNT; ++i)
                {
                    // Slot 0 is skipped, so element 0 stays null and only Stat02 and Stat03 get a
                    // star sprite; indexing this array at 0 yields null.
                    if (i == 0)
                        continue;

                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("StatusBox/Stat0{0}/StarBox/On", i + 1);
                    _baseStarOnSprite[i] = transform.Find(cachedString.ToString()).GetComponent<UISprite>();
                }
            }
            return _baseStarOnSprite;
        }
    }

    private UILabel[] _optionLabel;
    public UILabel[] optionLabel
    {
        get
        {
            if (_optionLabel == null)
            {
                // Labels Option1 to Option3. The star sprites and awaken effects below use the
                // same numbering as children of each label.
                _optionLabel = new UILabel[OPTION_COUNT];
                for (int i = 0; i < OPTION_COUNT; ++i)
                {
                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("StatusBox/Option{0}", i + 1);
                    _optionLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
                }
            }
            return _optionLabel;
        }
    }

    private UISprite[] _optionStarOnSprite;
    public UISprite[] optionStarOnSprite
    {
        get
        {
            if (_optionStarOnSprite == null)
            {
                _optionStarOnSprite = new UISprite[OPTION_COUNT];
                for (int i = 0; i < OPTION_COUNT; ++i)
                {
                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("StatusBox/Option{0}/StarBox/On", i + 1);
                    _optionStarOnSprite[i] = transform.Find(cachedString.ToString()).GetComponent<UISprite>();
                }
            }
            return _optionStarOnSprite;
        }
    }

    private GameObject[] _optionAwankenEffectObject;
    /// <summary>
    /// Holds GameObjects rather than components, and each one is toggled per row from the option's
    /// Burning flag.
    /// </summary>
    public GameObject[] optionAwankenEffectObject
    {
        get
        {
            if (_optionAwankenEffectObject == null)
            {
                _optionAwankenEffectObject = new GameObject[OPTION_COUNT];
                for (int i = 0; i < OPTION_COUNT; ++i)
                {
                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("StatusBox/Option{0}/AwakenEffect", i + 1);
                    _optionAwankenEffectObject[i] = transform.Find(cachedString.ToString()).gameObject;
                }
            }
            return _optionAwankenEffectObject;
        }
    }

    private GameObject[] _socketObject;
    /// <summary>
    /// Socket rows are whole GameObjects so that RefreshGemOptionInfo can hide an entire slot with
    /// one call.
    /// </summary>
    public GameObject[] socketObject
    {
        get
        {
            if (_socketObject == null)
            {
                _socketObject = new GameObject[SOCKET_COUNT];
                for (int i = 0; i < SOCKET_COUNT; ++i)
                {
                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("StatusBox/Socket{0}", i + 1);
                    _socketObject[i] = transform.Find(cachedString.ToString()).gameObject;
                }
            }
            return _socketObject;
        }
    }

    private UISprite[] _socketJewelSprite;
    public UISprite[] socketJewelSprite
    {
        get
        {
            if (_socketJewelSprite == null)
            {
                _socketJewelSprite = new UISprite[SOCKET_COUNT];
                for (int i = 0; i < SOCKET_COUNT; ++i)
                {
                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("StatusBox/Socket{0}/IconJewel", i + 1);
                    _socketJewelSprite[i] = transform.Find(cachedString.ToString()).GetComponent<UISprite>();
                }
            }
            return _socketJewelSprite;
        }
    }

    private UILabel[] _socketJewelLabel;
    public UILabel[] socketJewelLabel
    {
        get
        {
            if (_socketJewelLabel == null)
            {
                _socketJewelLabel = new UILabel[SOCKET_COUNT];
                for (int i = 0; i < SOCKET_COUNT; ++i)
                {
                    cachedString.Remove(0, cachedString.Length);
                    cachedString.AppendFormat("StatusBox/Socket{0}/LabelOption", i + 1);
                    _socketJewelLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
                }
            }
            return _socketJewelLabel;
        }
    }
    
    private GameObject _legendaryOptionObject;
    public GameObject legendaryOptionObject
    {
        get
        {
            // FixOptionBox is the container that RefreshLegendaryOptionInfo hides or shows as a
            // whole.
            if (_legendaryOptionObject == null)
                _legendaryOptionObject = transform.Find("FixOptionBox").gameObject;
            return _legendaryOptionObject;
        }
    }

    private UILabel _legendaryOptionLabel;
    public UILabel legendaryOptionLabel
    {
        get
        {
            if (_legendaryOptionLabel == null)
                _legendaryOptionLabel = transform.Find("FixOptionBox/BackGround/LabelOptionName").GetComponent<UILabel>();
            return _legendaryOptionLabel;
        }
    }

    private UIButton _uiLevelUpButton;
    public UIButton uiLevelUpButton
    {
        get
        {
            if (_uiLevelUpButton == null)
                _uiLevelUpButton = transform.Find("LeftBtnBox/BtnLevelUp").GetComponent<UIButton>();
            return _uiLevelUpButton;
        }
    }

    private UIButton _uiGradeButton;
    public UIButton uiGradeButton
    {
        get
        {
            if (_uiGradeButton == null)
                _uiGradeButton = transform.Find("LeftBtnBox/BtnGradeUp").GetComponent<UIButton>();
            return _uiGradeButton;
        }
    }

    private UIButton _uiSocketButton;
    public UIButton uiSocketButton
    {
        get
        {
            if (_uiSocketButton == null)
                _uiSocketButton = transform.Find("LeftBtnBox/BtnSocketUp").GetComponent<UIButton>();
            return _uiSocketButton;
        }
    }

    private UIButton _uiSellButton;
    public UIButton uiSellButton
    {
        get
        {
            if (_uiSellButton == null)
            {
                // Unlike the other getters, this one tolerates a missing BtnSell child and returns
                // null. SetOptionInfo checks for that null before touching the button, and while
                // it stays null the Find is repeated on every access.
                var tr = transform.Find("BottomBtnBox/BtnSell");
                if (tr != null)
                    _uiSellButton = tr.GetComponent<UIButton>();
            }
            return _uiSellButton;
        }
    }

    private UIButton _uiEquipButton;
    public UIButton uiEquipButton
    {
        get
        {
            if (_uiEquipButton == null)
                _uiEquipButton = transform.Find("BottomBtnBox/BtnEquip").GetComponent<UIButton>();
            return _uiEquipButton;
        }
    }

    private UIButton _uiEquipClearButton;
    public UIButton uiEquipClearButton
    {
        get
        {
            if (_uiEquipClearButton == null)
                _uiEquipClearButton = transform.Find("BottomBtnBox/BtnEquipClear").GetComponent<UIButton>();
            return _uiEquipClearButton;
        }
    }

	UIEquipIcon _uiEquipIcon;
    public UIEquipIcon uiEquipIcon
    {
        get
        {
            if (_uiEquipIcon == null)
                _uiEquipIcon = transform.Find("ItemBox/EquipIcon").GetComponent<UIEquipIcon>();
            return _uiEquipIcon;
        }
    }

    private GameObject _randomOptionObj;
    public GameObject randomOptionObj
    {
        get
        {
            // OptionInfoBox holds the random option grid and is hidden by SetOptionInfo on every
            // refresh.
            if (_randomOptionObj == null)
                _randomOptionObj = transform.Find("OptionInfoBox").gameObject;
            return _randomOptionObj;
        }
    }

    private UIGrid _randomOptionGrid;
    public UIGrid randomOptionGrid
    {
        get
        {
            if (_randomOptionGrid == null)
                _randomOptionGrid = transform.Find("OptionInfoBox/OptionListBox").GetComponent<UIGrid>();
            return _randomOptionGrid;
        }
    }

    private GameObject _randomOptionPrefab;
    public GameObject randomOptionPrefab
    {
        get
        {
            // Loaded once per component through jRes, then passed to
            // StaticFunction.SetRandomOptionInfo together with the grid.
            if (_randomOptionPrefab == null)
                _randomOptionPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/RandomOption", "None");
            return _randomOptionPrefab;
        }
    }

    private UIButton _optionInfoButton;
    public UIButton optionInfoButton
    {
        get
        {
            if (_optionInfoButton == null)
                _optionInfoButton = transform.Find("BtnOptionInfo/Icon").GetComponent<UIButton>();
            return _optionInfoButton;
        }
    }

    // 스트링 하나로 합쳐서 UILabel에 뿌릴 때 사용하는 스트링 캐시
    private StringBuilder cachedString = new StringBuilder();
    
    public void SetOptionInfo(EquipData data)
    {
        // Stored first, because the button parameters and Refresh helpers below read _equipData
        // rather than data.
        _equipData = data;

        // The first parameter of each button's first click delegate is replaced, so a later click
        // passes this item. Buttons with no delegate wired are left alone, and a wired delegate
        // must already have a parameter slot.
        if (uiLevelUpButton.onClick.Count != 0)
            uiLevelUpButton.onClick[0].parameters[0] = new EventDelegate.Parameter(_equipData);
        
        if (uiGradeButton.onClick.Count != 0)
            uiGradeButton.onClick[0].parameters[0] = new EventDelegate.Parameter(_equipData);
        
        if (uiSocketButton.onClick.Count != 0)
            uiSocketButton.onClick[0].parameters[0] = new EventDelegate.Parameter(_equipData);
        
        if (uiSellButton != null && uiSellButton.onClick.Count != 0)
            uiSellButton.onClick[0].parameters[0] = new EventDelegate.Parameter(_equipData);

		// The icon is refreshed from the full item, in the RARITY display mode, before any labels
		// are written.
		uiEquipIcon.UpdateEquipData(data, IconDisplayType.RARITY);

        // The socket button's visibility follows gemOptions.Count, while the socket rows below
        // follow GetGemSocketCount.
        if (data.gemOptions.Count == 0)
            uiSocketButton.gameObject.SetActive(false);
        else
            uiSocketButton.gameObject.SetActive(true);
        
        itemNameLabel.SetTextTag(data.GetNameStringID() + "(name)", data.GetNameString());
        // Level text is written from _equipData, which after the assignment above is the same
        // object as data.
        StaticFunction.LevelToString(levelLabel, _equipData);
        gradeLabel.SetText("[i]+{0}[/i]", equipData.grade);

        // 정보창 옵션
        RefreshEquipOptionInfo(_equipData._equipOptions, _equipData.equipBaseTable.equipClass);
        // 장착창 옵션
        RefreshGemOptionInfo(_equipData.gemOptions);
        // 전설등급 고정 옵션
        RefreshLegendaryOptionInfo(_equipData._legendaryOption, _equipData.equipBaseTable.equipClass);

        // The option info box is hidden on each call before its grid is refilled.
        randomOptionObj.SetActive(false);
        // Filling the grid is delegated to StaticFunction with this item, the grid and the loaded
        // prefab.
        StaticFunction.SetRandomOptionInfo(data, randomOptionGrid, randomOptionPrefab);
    }

    /// <summary>
    /// 정보창 옵션 갱신
    /// </summary>
    private void RefreshEquipOptionInfo(List<JsonEquipOptions> equipOptions, CharacterClassType classType)
    {
        // 라벨 다 끄고 시작
        for (int i = 0; i < optionLabel.Length; ++i)
            _optionLabel[i].gameObject.SetActive(false);

        // index counts rows shown while i walks the source list, so zero ids leave no gap.
        // Example: ids [0, 12, 0, 7, 9, 4] fill rows 0, 1 and 2 from i = 1, 3 and 4. The loop then
        // stops at i = 5 with index 3, so id 4 is not shown.
        int index = 0;
        for (int i = 0; i < equipOptions.Count; ++i)
        {
            if (index == OPTION_COUNT) // 주옵션 3개까지만 출력
                break;
            if (equipOptions[i].OptionId == 0) // 0은 스킵
                continue;

            // GetOptionString receives the shared cachedString along with the id, value, class
            // type and both Burning fields of the option.
            optionLabel[index].SetTextTag("multiple combined: EquipOption"
                , StaticFunction.GetOptionString(cachedString, equipOptions[i].OptionId, equipOptions[i].OptionValue, classType, equipOptions[i].Burning, equipOptions[i].BurningValue));
            // CheckRarity takes the source index i, not the row index, so a skipped zero entry
            // still shifts the position checked. Active options are white with their star on; the
            // others are grey without a star.
            var isOptionActive = _equipData.CheckRarity(i);
            optionLabel[index].color = isOptionActive ? Color.white : Color.grey;
            // The star and awaken effect sit under the option label, so the clearing loop above
            // needs no separate reset for them: hiding the label hides them too.
            optionStarOnSprite[index].gameObject.SetActive(isOptionActive);
            optionLabel[index].gameObject.SetActive(true);
            // The awaken effect follows the option's Burning flag alone, regardless of the rarity
            // check.
            optionAwankenEffectObject[index].gameObject.SetActive(equipOptions[i].Burning);
            ++index;
        }
    }

    /// <summary>
    /// 장착창 옵션 갱신
    /// </summary>
    private void RefreshGemOptionInfo(List<JsonEquipOptions> gemOptions)
    {
        // 일단 전부 다 끄고 시작
        for (int i = 0; i < socketObject.Length; ++i)
            socketObject[i].SetActive(false);

        // index counts only filled sockets, while slot i is shown for every socket, so empty
        // sockets still display the default Option_Socket text.
        int index = 0;

        // 한번에 보여줄 수 있는 옵션은 최대 4개다!
        for (int i = 0; i < _equipData.GetGemSocketCount(); ++i)
        {
            if (index == SOCKET_COUNT)
                break;

            // Visibility, default text, jewel icon and jewel text all use slot i.
            socketObject[i].SetActive(true);
            socketJewelSprite[i].gameObject.SetActive(false);
            socketJewelLabel[i].SetTextByLocalizedString("Option_Socket");

            // An empty socket keeps the default text and hidden icon set just above and does not
            // advance index.
            ItemOptionTable socket = _equipData.GetGemSocket(i);
            if (socket == null)
                continue;

            // The icon name comes from the jewel's itemId, so itemId 3001 gives icon_socket_3001.
            // _socketJewelSprite is used directly because the getter call above has already filled
            // it.
            _socketJewelSprite[i].spriteName = string.Format("icon_socket_{0}", socket.itemId);
            _socketJewelSprite[i].gameObject.SetActive(true);
            socket.SetStringData(_socketJewelLabel[i]);

            ++index;
        }
    }

    /// <summary>
    /// 전설등급 고정 옵션 갱신
    /// </summary>
    private void RefreshLegendaryOptionInfo(JsonEquipOptions legendaryOption, CharacterClassType classType)
    {
        // 일단 비활성화!
        legendaryOptionObject.SetActive(false);

        // 전설 등급 고정 옵션 (전설/신화가 아닐 때)
        if (legendaryOption.OptionId == 0)
            return;

        // The label text is the option group string looked up by OptionId alone.
        legendaryOptionLabel.SetTextTag("multiple combined: legendaryOption", StaticFunction.GetLegendaryOptionGroupString(legendaryOption.OptionId));

        // 활성화!
        legendaryOptionObject.SetActive(true);
    }
}
