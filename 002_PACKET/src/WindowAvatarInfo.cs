/*
 * Shows details of one avatar costume item: its fixed options, its set name and set options, and
 * which set parts the owning character wears. Awake caches labels and sprites by hierarchy path.
 * Init stores the avatar and character data, refreshes the option display, and creates the item
 * card once before updating it. RefreshAvatarOptionInfo hides every option row and symbol, then
 * re-enables only the ones the data fills. When the object is disabled, the card's renderer is
 * destroyed and the one-shot close callback runs.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowAvatarInfo)]
public class WindowAvatarInfo : BaseSubWindow
{
	/// <summary>
	/// These counts must match the prefab's children: FixOption1 to 3, Option1 to 4, and five part
	/// symbols.
	/// </summary>
	public const int FIXOPTION_COUNT = 3;
	public const int SETOPTION_COUNT = 4;
	public const int SETSYMBOL_COUNT = 5;
	
	// 캐릭터 코스튬 데이터
	CharacterData _characterData = null;

	// 장비 데이터
	AvatarData _avatarData = null;

	// 캐릭터 변경 후 이전 코스튬 진열 장 상태로 돌아가기 위한 콜백
    public System.Action onCloseAction { get; set; }

	// 코스튬 잠금 버튼
	private UISprite _buttonLockOnSprite;
	private UISprite _buttonLockOffSprite;

	// 고정 옵션
	private UILabel[] _fixOptionLabel;
	
	// 세트 옵션
	private UILabel _setNameLabel;
	private UILabel[] _setOptionLabel;
	private UILabel[] _setOptionSetLabel;
	
	// 특정 부위
	private UISprite[] _setSymbolSpriteOn;
	private UISprite[] _setSymbolSpriteOff;

	// 아이템 UI
	private UIAvatarCard _avatarCard = null;

	void Awake()
	{
		if (_buttonLockOnSprite == null)
		{
			_buttonLockOnSprite = transform.Find("ItemInfoBox/ButtonLock/Icon_ON").GetComponent<UISprite>();
		}

		if (_buttonLockOffSprite == null)
		{
			_buttonLockOffSprite = transform.Find("ItemInfoBox/ButtonLock/Icon_Off").GetComponent<UISprite>();
		}

		_fixOptionLabel = new UILabel[FIXOPTION_COUNT];
		for (int n = 0; n < FIXOPTION_COUNT; ++n)
		{
			cachedString.Remove(0, cachedString.Length);
			// Paths are 1-based while the array is 0-based, so index 0 reads FixOption1.
			cachedString.AppendFormat("ItemInfoBox/OptionBox/FixOption{0}",n+1);
			_fixOptionLabel[n] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
		}

		_setNameLabel = transform.Find("ItemInfoBox/SetOptionBox/SetName").GetComponent<UILabel>();
		_setOptionLabel = new UILabel[SETOPTION_COUNT];
		for (int n = 0; n < SETOPTION_COUNT; ++n)
		{
			cachedString.Remove(0, cachedString.Length);
			cachedString.AppendFormat("ItemInfoBox/SetOptionBox/Option{0}", n+1);
			_setOptionLabel[n] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
		}

		_setOptionSetLabel = new UILabel[SETOPTION_COUNT];
		for (int n = 0; n < SETOPTION_COUNT; ++n)
		{
			cachedString.Remove(0, cachedString.Length);
			cachedString.AppendFormat("ItemInfoBox/SetOptionBox/Option{0}/Value", n+1);
			_setOptionSetLabel[n] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
		}

		_setSymbolSpriteOn = new UISprite[SETSYMBOL_COUNT];
		// The symbol order Hat, Dress, DecoWeapon, Wing, Tail must match CharacterAvatarParts
		// values 1 to 5, since the refresh checks part n + 1 for index n.
		_setSymbolSpriteOn[0] = transform.Find("ItemInfoBox/SetOptionBox/SymbolBox/Hat/On").GetComponent<UISprite>();
		_setSymbolSpriteOn[1] = transform.Find("ItemInfoBox/SetOptionBox/SymbolBox/Dress/On").GetComponent<UISprite>();
		_setSymbolSpriteOn[2] = transform.Find("ItemInfoBox/SetOptionBox/SymbolBox/DecoWeapon/On").GetComponent<UISprite>();
		_setSymbolSpriteOn[3] = transform.Find("ItemInfoBox/SetOptionBox/SymbolBox/Wing/On").GetComponent<UISprite>();
		_setSymbolSpriteOn[4] = transform.Find("ItemInfoBox/SetOptionBox/SymbolBox/Tail/On").GetComponent<UISprite>();
		
		_setSymbolSpriteOff = new UISprite[SETSYMBOL_COUNT];
		_setSymbolSpriteOff[0] = transform.Find("ItemInfoBox/SetOptionBox/SymbolBox/Hat/Off").GetComponent<UISprite>();
		_setSymbolSpriteOff[1] = transform.Find("ItemInfoBox/SetOptionBox/SymbolBox/Dress/Off").GetComponent<UISprite>();
		_setSymbolSpriteOff[2] = transform.Find("ItemInfoBox/SetOptionBox/SymbolBox/DecoWeapon/Off").GetComponent<UISprite>();
		_setSymbolSpriteOff[3] = transform.Find("ItemInfoBox/SetOptionBox/SymbolBox/Wing/Off").GetComponent<UISprite>();
		_setSymbolSpriteOff[4] = transform.Find("ItemInfoBox/SetOptionBox/SymbolBox/Tail/Off").GetComponent<UISprite>();
	}

	void OnDisable()
	{
		if (_avatarCard != null)
		{
			_avatarCard.DestroyItemUiRenderer();
		}

		// The callback is taken and cleared before it runs, so it fires once per assignment, and a
		// callback that assigns a new one does not have it wiped.
		System.Action callback = onCloseAction;
		onCloseAction = null;
		if (null != callback)
		{
			callback();
		}
	}

	/// <summary>
	/// A shared builder for hierarchy paths and option text; as a field initializer it exists
	/// before Awake uses it, and each use empties it first.
	/// </summary>
	private StringBuilder cachedString = new StringBuilder();
	
	/// <summary>
	/// This empty override does not call the base, so Close on this window does nothing.
	/// </summary>
	public override void Close()
	{

	}

	public void Init(AvatarData avatarData, CharacterData characterData)
	{
		_avatarData = avatarData;
		_characterData = characterData;

		// avatarData must be non-null and carry an avatar table, because its equip class is read
		// here; characterData may be null.
		RefreshAvatarOptionInfo(_avatarData, _avatarData.avatarTable.equipClass);

		// The card is created only once per window and reused by later Init calls.
		if (_avatarCard == null)
		{
			GameObject itemCardPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/AvatarCard", "None");
			if (itemCardPrefab != null)
			{
				Transform cardParent = transform.Find("ItemInfoBox/ItemCard");
				if (cardParent != null)
				{
					GameObject cardObj = NGUITools.AddChild(cardParent.gameObject, itemCardPrefab);

					if (cardObj != null)
					{
						_avatarCard = cardObj.GetComponent<UIAvatarCard>();
					}
				}
			}
		}

		_avatarCard.UpdateAvatarData(_avatarData);
	}
	
	private void RefreshAvatarOptionInfo(AvatarData avatarData, CharacterClassType classType)
	{
		List<JsonEquipOptions> fixedOptions = avatarData._equipOptions;
		// 고정 옵션
		for (int index = 0; index < _fixOptionLabel.Length; ++index)
		{
			_fixOptionLabel[index].gameObject.SetActive(false);
		}

		// 세트 아이템
		_setNameLabel.text = TableManager.instance.GetStringData("GameUI_WindowAvatarInfo_NotSetOption");

		// 세트 옵션
		for (int n = 0; n < _setOptionLabel.Length; ++n)
		{
			_setOptionLabel[n].gameObject.SetActive(false);
		}

		// 세트 개수
		for (int n = 0; n < _setOptionSetLabel.Length; ++n)
		{
			_setOptionSetLabel[n].gameObject.SetActive(false);
		}

		// 세트 심볼
		for (int n = 0; n < _setSymbolSpriteOn.Length; ++n)
		{
			_setSymbolSpriteOn[n].gameObject.SetActive(false);
		}

		for (int n = 0; n < _setSymbolSpriteOff.Length; ++n)
		{
			_setSymbolSpriteOff[n].gameObject.SetActive(false);
		}

		// This counts the labels actually filled, so entries with OptionId 0 leave no gaps, e.g.
		// ids 5, 0, 7, 9, 2 fill the three rows with 5, 7 and 9 and drop 2.
		int fixedOptionCount = 0;

		// 고정 옵션
		for (int n = 0; n < fixedOptions.Count; ++n)
		{
			if (fixedOptionCount == FIXOPTION_COUNT)
			{
				break;
			}

			if (fixedOptions[n].OptionId == 0)
			{
				continue;
			}
			
			_fixOptionLabel[fixedOptionCount].SetTextTag("multiple combined: fixOption", StaticFunction.GetOptionString(cachedString, fixedOptions[n].OptionId,
				fixedOptions[n].OptionValue, classType, false));
			_fixOptionLabel[fixedOptionCount].gameObject.SetActive(true);

			fixedOptionCount++;
		}

		// 세트 파츠의 경우 세트 옵션 테이블에 몇 개 장착하였는지 확인한다.
		Dictionary<string, List<CharacterAvatarParts>> avatarSetItemDictionary = null;
		if (_characterData != null)
		{
			avatarSetItemDictionary = _characterData.avatarSetItemDictionary;
			// The character's class replaces the passed class type for the set options below; the
			// fixed options above already used the avatar table's equip class.
			classType = _characterData.classType;
		}
		else if (avatarData._characterGUID.IsValid())
		{
			// Without character data, the owner is looked up by the avatar's character GUID; if no
			// owner is found, no set parts count as equipped.
			CharacterData characterData = GameManager.instance.playerData.GetCharacterData(avatarData._characterGUID);
			if (characterData != null)
			{
				avatarSetItemDictionary = characterData.avatarSetItemDictionary;
				classType = characterData.classType;
			}
		}
		
		// 세트 옵션
		if (!string.IsNullOrEmpty(avatarData.avatarTable.setOptionType))
		{
			SetOptionData data = TableManager.instance.GetTable<SetOptionTable>().GetSetOptionData(avatarData.avatarTable.setOptionType);
			if (data != null)
			{
				_setNameLabel.text = TableManager.instance.GetStringData(data.setOptionNameStringId);

				int equipCount = 0;
				if (avatarSetItemDictionary != null && avatarSetItemDictionary.ContainsKey(avatarData.avatarTable.setOptionType))
				{
					// This is the number of parts of this set that the character wears.
					equipCount = avatarSetItemDictionary[avatarData.avatarTable.setOptionType].Count;
				}

				// 세트 옵션
				for (int n = 0; n < data.setOptionIdList.Count; ++n)
				{
					// A skipped id keeps its index, so that row stays hidden and later rows keep
					// their positions.
					if (data.setOptionIdList[n] == 0)
					{
						continue;
					}

					ItemOptionTable itemTable = TableManager.instance.GetTable<ItemTableList>().GetItemOption(data.setOptionIdList[n]);

					if (itemTable == null)
					{
						continue;
					}

					// The value shown is the table's minValue, parsed with the invariant culture
					// so that a decimal point reads the same under any device locale.
					_setOptionLabel[n].SetTextTag("multiple combined: setOption",
						StaticFunction.GetOptionString(cachedString, data.setOptionIdList[n], float.Parse(itemTable.minValue, System.Globalization.CultureInfo.InvariantCulture), classType, false));
					// Row n needs n + 2 equipped parts; with equipCount 3, rows 0 and 1 are white
					// and rows 2 and 3 are grey.
					Color color = equipCount < (n + 2) ? new Color(0.5f, 0.5f, 0.5f) : Color.white;
					_setOptionLabel[n].color = color;
					_setOptionSetLabel[n].color = color;
					_setOptionLabel[n].gameObject.SetActive(true);
					_setOptionSetLabel[n].gameObject.SetActive(true);
				}

				// 세트 심볼
				for (int n = 0; n < _setSymbolSpriteOn.Length; ++n)
				{
					bool isEquipped = false;
					if (avatarSetItemDictionary != null && avatarSetItemDictionary.ContainsKey(avatarData.avatarTable.setOptionType) &&
					    avatarSetItemDictionary[avatarData.avatarTable.setOptionType].Contains((CharacterAvatarParts)(n + 1)))
					{
						isEquipped = true;
					}

					// Each part shows either its on or its off sprite; when the item has no set or
					// no set data, both stay hidden from the reset above.
					_setSymbolSpriteOn[n].gameObject.SetActive(isEquipped);
					_setSymbolSpriteOff[n].gameObject.SetActive(!isEquipped);
				}
			}
		}
	}
}
