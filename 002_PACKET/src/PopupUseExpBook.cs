/*
 * A popup that uses several experience books on the character class that the book targets, and
 * previews the result. Show copies the player's character into _tempCharacterdata and caps the
 * book count at the number needed to reach the level cap. Each slider change runs
 * onUpdateMakeCount, which recomputes the target level and exp on that copy. Update then animates
 * the shown exp toward the target through UpdateExp. OnOk sends the request. OnRecvUseTicket
 * applies the server data, then either reopens the popup with the remaining books or closes it,
 * and queues a level-up popup when the level rose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[PopupPrefab(PopupPrefabPath.M4_UI__PopupUI__PopupUseExpBook)]
public class PopupUseExpBook : BasePopup
{
	private UI_SliderBox _sliderBox;

	private UILabel _itemNameLabel;

	private UISprite _portraitSprite;

	private UILabel _characterLevel;

	private UISlider _expSlider;

	private UILabel _expLabel;

	private UILabel _minCount;

	private UILabel _maxCount;

	private UILabel _makeCount;

	/// <summary>
	/// Kept so the level-up popup can be queued after the response.
	/// </summary>
	private PopupCharacterLevelUp.ParamObject levelupPopupParam;

	private object _data;

	private int _etcItemId;

	private int _expBookValue;

	private CharacterClassType _classType;

	private CharacterData _tempCharacterdata;

	/// <summary>
	/// The level and realExp from the time of Show. The slider preview always starts again from
	/// these values.
	/// </summary>
	private int _initLevel;

	private int _initExp;

	/// <summary>
	/// _currentExp is the animated value. _currentLevel keeps the level from Show and is paired
	/// with that value on each frame.
	/// </summary>
	private int _currentLevel;

	private int _currentExp;

	/// <summary>
	/// The result of the current slider count, set by onUpdateMakeCount.
	/// </summary>
	private int _targetLevel;

	private int _targetExp;

	private int _remainExp;

	private bool _isStart;

	private bool _isEnd;

	public UILabel itemNameLabel
	{
		get
		{
			if (_itemNameLabel == null)
			{
				_itemNameLabel = transform.Find("Window/LabelMessage").GetComponent<UILabel>();
			}
			return _itemNameLabel;
		}
	}

	public UISprite portraitSprite
	{
		get
		{
			if (_portraitSprite == null)
			{
				_portraitSprite = transform.Find("Window/PortraitBox/Portrait").GetComponent<UISprite>();
			}
			return _portraitSprite;
		}
	}

	private void Awake()
	{
		if (_characterLevel == null)
		{
			_characterLevel = transform.Find("Window/Level").GetComponent<UILabel>();
		}
		if (_expSlider == null)
		{
			_expSlider = transform.Find("Window/GaugeBox").GetComponent<UISlider>();
		}
		if (_expLabel == null)
		{
			_expLabel = transform.Find("Window/Exp").GetComponent<UILabel>();
		}
		if (_minCount == null)
		{
			_minCount = transform.Find("Window/SliderBox/MinCount").GetComponent<UILabel>();
		}
		if (_maxCount == null)
		{
			_maxCount = transform.Find("Window/SliderBox/MaxCount").GetComponent<UILabel>();
		}
		if (_makeCount == null)
		{
			_makeCount = transform.Find("Window/SliderBox/MakeCount").GetComponent<UILabel>();
		}
		if (_sliderBox == null)
		{
			_sliderBox = transform.Find("Window/SliderBox").GetComponent<UI_SliderBox>();
		}
		// The slider box's callbacks are routed to this popup's handlers.
		_sliderBox.onMinusFunction = delegate
		{
			onMinusFunction();
		};
		_sliderBox.onPlusFunction = delegate
		{
			onPlusFunction();
		};
		_sliderBox.onUpdateMakeCount = delegate
		{
			onUpdateMakeCount();
		};
		_sliderBox.SetEmptyString("GameUI_Popup_Toast_NotEnoughMaterial");
	}

	public override void Init(object init)
	{
	}

	public override void Close()
	{
	}

	public void Show(object data)
	{
		// A null argument leaves the popup unchanged.
		if (data == null)
		{
			return;
		}
		_data = data;
		// Any argument that is not an ItemData leaves itemId at 0, so the popup is not activated.
		ItemData itemData = data as ItemData;
		int itemId = 0;
		if (itemData != null)
		{
			_etcItemId = (itemId = itemData.itemId);
			string[] itemStringData = TableManager.instance.GetTable<String2Table>().GetItemStringData(itemData.GetItemTable().nameStringID);
			itemNameLabel.SetText(itemStringData[0]);
			_classType = itemData.GetItemTable().useTypeTargetClass;
			_expBookValue = itemData.GetItemTable().useTypeValue;
			portraitSprite.spriteName = string.Format("portrait_{0}", _classType.ToString().ToLower());
			int bookCount = itemData.itemCount;
			CharacterData characterDataByClassType = GameManager.instance.playerData.GetCharacterDataByClassType(_classType);
			if (characterDataByClassType != null)
			{
				// The preview works on a copy, so the player's real CharacterData is not changed
				// until the server replies.
				_tempCharacterdata = new CharacterData();
				_tempCharacterdata.classType = characterDataByClassType.classType;
				_tempCharacterdata.promotionLevel = characterDataByClassType.promotionLevel;
				_tempCharacterdata.SetCheatLevelExp(characterDataByClassType.level, characterDataByClassType.realExp);
				StaticFunction.CharacterLevelToString(_characterLevel, _tempCharacterdata.level);
				_expLabel.text = string.Format("EXP {0:N0}", _tempCharacterdata.exp);
				// This guard avoids dividing by zero and shows an empty gauge.
				if (_tempCharacterdata.maxExp == 0)
				{
					_expSlider.value = 0f;
				}
				else
				{
					_expSlider.value = (float)_tempCharacterdata.exp / (float)_tempCharacterdata.maxExp;
				}
				// All three values start equal, so UpdateExp finds no gap until the slider moves.
				_initLevel = (_targetLevel = (_currentLevel = _tempCharacterdata.level));
				_initExp = (_targetExp = (_currentExp = _tempCharacterdata.realExp));
				PromotionData promotionData = TableManager.instance.GetTable<PromotionTable>().GetPromotionData(_tempCharacterdata.classType, _tempCharacterdata.promotionLevel);
				LvXpTable lvXp = TableManager.instance.GetTable<ItemTableList>().GetLvXp(promotionData.maxLevel);
				// The book count is capped at the number of books needed to reach the cap.
				// Example: sumCharacterExp 10000, realExp 9000 and 300 per book give expToCap 1000
				// and ceil(3.33) = 4. Owning 10 books allows 4, while owning 3 allows 3.
				int expToCap = lvXp.sumCharacterExp - _tempCharacterdata.realExp;
				if (bookCount > Mathf.CeilToInt((float)expToCap / (float)_expBookValue))
				{
					bookCount = Mathf.CeilToInt((float)expToCap / (float)_expBookValue);
				}
				// At the cap the count would be 0. It is forced to 1 so the slider has a range,
				// and CheckApply then blocks the use.
				if (bookCount == 0)
				{
					bookCount = 1;
				}
			}
			// Without a matching character, the book count passed here is the full item count.
			_sliderBox.UpdateSliderBox(bookCount, 1);
		}
		if (itemId != 0)
		{
			base.gameObject.SetActive(true);
		}
	}

	public void OnClosePopup()
	{
		PopupManager.instance.OnClickCancelButton();
	}

	public void OnOk()
	{
		if (CheckApply())
		{
			// Uses the slider's count. The UniqueID is 0 because books do not pick a reward.
			MetaNetworkManager.SendUseTicket(OnRecvUseTicket, _etcItemId, _sliderBox.GetMakeCount(), 0);
		}
	}

	/// <summary>
	/// Returns false when there is no character copy. It also returns false when the current count
	/// changes nothing, for example at the cap, and then shows a toast. It relies on
	/// onUpdateMakeCount having set the target.
	/// </summary>
	private bool CheckApply()
	{
		if (_tempCharacterdata == null)
		{
			return false;
		}
		if (_initLevel == _targetLevel && _initExp == _targetExp)
		{
			PromotionData promotionData = TableManager.instance.GetTable<PromotionTable>().GetPromotionData(_tempCharacterdata.classType, _tempCharacterdata.promotionLevel);
			// The toast text depends on whether the promotion's max level is 60.
			Overlay.instance.ActivateToastMessage((promotionData.maxLevel != 60) ? TableManager.instance.GetStringData("GameUI_Popup_Toast_CharacterExp_Max_02") : TableManager.instance.GetStringData("GameUI_Popup_Toast_CharacterExp_Max_01"));
			return false;
		}
		return true;
	}

	/// <summary>
	/// Applies the inventory, character, achievement, mission, event and job data from the
	/// response, then updates quests for the new level.
	/// </summary>
	public void OnRecvUseTicket(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		PktUseTicket pktUseTicket = (PktUseTicket)req;
		List<JsonItem> itemData = pktUseTicket.response.ItemData;
		for (int i = 0; i < itemData.Count; i++)
		{
			GameManager.instance.playerData.AddEtcItemData(new ItemData(itemData[i]));
			NavigatorManager.Instance.AddNewEtcItem(itemData[i].ItemID);
		}
		WindowEtcInventory window = WindowManager.instance.GetWindow<WindowEtcInventory>();
		window.UpdateInventory();
		CharacterData characterDataByClassType = GameManager.instance.playerData.GetCharacterDataByClassType(_classType);
		characterDataByClassType.LoadCharacterData(pktUseTicket.response.CharacterData, GameManager.instance.playerData);
		GameManager.instance.playerData.LoadPlayerData_AchievementData(pktUseTicket.response.AchievementData, false);
		GameManager.instance.playerData.LoadPlayerData_DailyMissionData(pktUseTicket.response.DailyMissionData);
		GameManager.instance.playerData.eventDataList = pktUseTicket.response.EventData;
		GameManager.instance.playerData.requestJobDataList = pktUseTicket.response.ReceivedJobData;
		if (VillageHud.instance != null)
		{
			VillageHud.instance.UpdateNavigatorIcon();
			VillageHud.instance.GetVillageHudUI().RefreshBanner();
		}
		TableManager.instance.GetTable<QuestTable>().UpdateQuestByCharacterLevelUp(characterDataByClassType.classType, characterDataByClassType.level);
		bool levelledUp = false;
		// The init and target levels are copied here because the Show call below resets them.
		int initLevel = _initLevel;
		int targetLevel = _targetLevel;
		if (_initLevel < _targetLevel)
		{
			levelledUp = true;
		}
		// If books remain, Show runs again on the new character state and _isStart is cleared to
		// stop the old animation. Otherwise the popup closes, and the empty toast appears only
		// when there was no level-up.
		ItemData etcItemData = GameManager.instance.playerData.GetEtcItemData(_etcItemId);
		if (etcItemData != null)
		{
			_isStart = false;
			Show(etcItemData);
		}
		else
		{
			OnClosePopup();
			if (!levelledUp)
			{
				Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_ExpBook_Empty");
			}
		}
		if (levelledUp)
		{
			levelupPopupParam = new PopupCharacterLevelUp.ParamObject(characterDataByClassType.classType, initLevel, targetLevel, characterDataByClassType.promotionLevel);
			// The level-up popup is queued through the manager, not shown directly.
			PopupManager.instance.Enqueue<PopupCharacterLevelUp>(levelupPopupParam);
		}
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
	}

	public void OnSetMax()
	{
		if (CheckApply())
		{
			_sliderBox.OnMax();
		}
	}

	/// <summary>
	/// Becomes true once UpdateExp reaches the target.
	/// </summary>
	public bool isEnd
	{
		get
		{
			return _isEnd;
		}
	}

	/// <summary>
	/// The minus and plus buttons only run the check, which may show the max-level toast.
	/// </summary>
	public void onMinusFunction()
	{
		CheckApply();
	}

	public void onPlusFunction()
	{
		CheckApply();
	}

	/// <summary>
	/// The copy is reset to the Show values before each change, so repeated slider moves do not add
	/// up. The exp added is clamped to the cap. Example: init 9000, sum 10000 and 4 × 300 = 1200 is
	/// cut to 1000. The target is then read from the copy and the animation starts.
	/// </summary>
	public void onUpdateMakeCount()
	{
		if (_tempCharacterdata == null)
		{
			return;
		}
		int addedExp = _sliderBox.GetMakeCount() * _expBookValue;
		_tempCharacterdata.SetCheatLevelExp(_initLevel, _initExp);
		PromotionData promotionData = TableManager.instance.GetTable<PromotionTable>().GetPromotionData(_tempCharacterdata.classType, _tempCharacterdata.promotionLevel);
		LvXpTable lvXp = TableManager.instance.GetTable<ItemTableList>().GetLvXp(promotionData.maxLevel);
		if (addedExp > lvXp.sumCharacterExp - _initExp)
		{
			addedExp = lvXp.sumCharacterExp - _initExp;
		}
		_tempCharacterdata.AddCharacterExp(addedExp);
		_targetLevel = _tempCharacterdata.level;
		_targetExp = _tempCharacterdata.realExp;
		_isStart = true;
	}

	private void Update()
	{
		if (_isStart)
		{
			UpdateExp();
		}
	}

	public void UpdateExp()
	{
		// When the animation reaches the target, it stops and isEnd is set.
		if (_targetExp == _currentExp)
		{
			_isStart = false;
			_isEnd = true;
			return;
		}
		int expGap = _targetExp - _currentExp;
		// The step is about 1.3 × gap per second, so it shrinks as the gap closes. Example: a gap
		// of 1000 at deltaTime 0.016 gives 20. Once the step truncates to 0, the whole remaining
		// gap is applied at once, so the loop always ends. A negative gap, from lowering the
		// slider, moves down the same way.
		int step = (int)((float)expGap * Time.deltaTime * 1.3f);
		if (step == 0)
		{
			step = expGap;
		}
		_currentExp += step;
		_tempCharacterdata.SetCheatLevelExp(_currentLevel, _currentExp);
		// The level shown is read back from the copy after this call and is not computed here.
		_tempCharacterdata.AddCharacterExp(0);
		StaticFunction.CharacterLevelToString(_characterLevel, _tempCharacterdata.level);
		if (_tempCharacterdata.level > _initLevel)
		{
			// NGUI colour tags turn the level label green when the preview is above the starting
			// level.
			_characterLevel.text = $"[00FF00]{_characterLevel.text}[-]";
		}
		_expLabel.text = string.Format("EXP {0:N0}", _tempCharacterdata.exp);
		if (_tempCharacterdata.maxExp == 0)
		{
			_expSlider.value = 0f;
		}
		else
		{
			_expSlider.value = (float)_tempCharacterdata.exp / (float)_tempCharacterdata.maxExp;
		}
	}

	public int GetMakeCount()
	{
		return _sliderBox.GetMakeCount();
	}
}
