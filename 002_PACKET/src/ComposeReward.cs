/*
 * Drives a panel with a base item slot, an optional reward slot and a quantity slider, reused for
 * five jobs: composing materials, buying from three kinds of shop, and selling an item. Each
 * public entry point first calls Init with its mode. Init finds the child objects by path once,
 * points the slider's minus, plus and update callbacks at the matching count handler, and stores
 * the mode in _initType. The price, limit, bought-count and balance properties all branch on that
 * mode. The shop overloads set their data field before Init, because both the price icon and those
 * properties read it.
 */
using UnityEngine;
using System;

public class ComposeReward : MonoBehaviour {

	/// <summary>
	/// Chooses the data source and the slider handlers: Meterial composes, Etc_Sell sells, and the
	/// three shop members each read a different price source.
	/// </summary>
	enum Type {
		Meterial,
		Crystal_Shop,
		Etc_Sell,
        Period_Shop,
        Colosseum_Shop
	}

	/// <summary>
	/// Written at the end of Init and read by _buyPrice, _buyLimit, _buyCount and _haveAmount.
	/// </summary>
	Type _initType;

	UIEtcItemIcon _baseEtcItem;
	UIEtcItemIcon _rewardEtcItem;
	GameObject _baseEmptySlotObj;
	GameObject _rewardEmptySlotObj;
	GameObject _baseTitleBoxObj;
	GameObject _rewardTitleBoxObj;
	GameObject _emptyLabelObj;
	UILabel _baseNameLabel;
	UILabel _baseDescLabel;
	UILabel _rewardNameLabel;
	UILabel _goldCostLabel;
	public UILabel goldCostLabel { get { return _goldCostLabel; } set { _goldCostLabel = value; } }
	UILabel _titleLabel;
	UISprite _priceSprite;
	CrystalShopTable _crystalTable;
	UILabel _crystalCostLabel;
    PeriodShopData _periodShopData;
    ColosseumShopDataItem _colosseumShopData;
	/// <summary>
	/// The data field for the current shop mode must already be set. Any mode other than the two
	/// shop types falls through to _crystalTable.
	/// </summary>
	int _buyPrice { 
		get { 
			if (_initType == Type.Period_Shop)
				return _periodShopData.BuyPrice;
            if (_initType == Type.Colosseum_Shop)
                return _colosseumShopData.BuyPrice;
			return _crystalTable.buyPrice;
		}
	}
	
	/// <summary>
	/// A limit of 0 means no limit: UpdateShopItemSliderBox then caps the count by the balance
	/// alone.
	/// </summary>
	int _buyLimit { 
		get { 
			if (_initType == Type.Period_Shop)
				return _periodShopData.Buylimit;
            if (_initType == Type.Colosseum_Shop)
                return _colosseumShopData.Buylimit;
            return _crystalTable.Buylimit;
		}
	}
	
	/// <summary>
	/// How many units have already been bought; it is subtracted from _buyLimit to get the
	/// remaining count.
	/// </summary>
	int _buyCount { 
		get { 
			if (_initType == Type.Period_Shop)
				return _periodShopData.BuyCount;
            if (_initType == Type.Colosseum_Shop)
                return _colosseumShopData.BuyCount;
			return _crystalTable.BuyProductCnt;
		}
	}

	/// <summary>
	/// The player's balance in the currency of the current shop. For the period shop this is the
	/// size of the player's stack of the price item, or 0 if they hold none.
	/// </summary>
	int _haveAmount {
		get {
			if (_initType == Type.Period_Shop) {
				var item = GameManager.instance.playerData.GetEtcItemData(GameManager.instance.playerData.periodShopInfo.PriceItemId);
				if (item != null)
					return item.itemCount;
				return 0;
			}
            if (_initType == Type.Colosseum_Shop)
                return GameManager.instance.playerData.honorMedal;
			return GameManager.instance.playerData.crystal;
		}
	}

	UILabel _minCount;
	UILabel _maxCount;
	UILabel _makeCount;
	UI_SliderBox _sliderBox;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void Awake() {

	}

	public ItemData GetBaseEtcItemData() {
		return _baseEtcItem.GetItemData();
	}

	/// <summary>
	/// Each reference is looked up only while it is still null, so repeated calls are cheap and the
	/// icons are created once. BaseItem/Slot, BaseItem/TitleBox, its ItemName and the SliderBox
	/// children must exist. The other paths are optional and stay null when absent.
	/// </summary>
	void Init(Type type = Type.Crystal_Shop) {
		if (_baseEtcItem == null) {

			// Clears whatever already sits under the slot, then adds one icon with an empty
			// ItemData. Its count label is hidden because the panel writes its own counts.
			NGUITools.DestroyChildren(transform.Find("BaseItem/Slot"));
			var etc = StaticFunction.AddEtcIcon(transform.Find("BaseItem/Slot").gameObject, new ItemData(), IconDisplayType.RARITY);
			_baseEtcItem = etc.GetComponent<UIEtcItemIcon>();
			_baseEtcItem.GetItemCountLabel().gameObject.SetActive(false);
		}
		if (_rewardEtcItem == null) {
			var obj = transform.Find("RewardItem/Slot");
			if(obj != null){
				NGUITools.DestroyChildren(transform.Find("RewardItem/Slot"));
				var etc = StaticFunction.AddEtcIcon(transform.Find("RewardItem/Slot").gameObject, new ItemData(), IconDisplayType.RARITY);
				_rewardEtcItem = etc.GetComponent<UIEtcItemIcon>();
				_rewardEtcItem.GetItemCountLabel().gameObject.SetActive(false);
			}
		}
		if (_baseEmptySlotObj == null) {
			var obj = transform.Find("BaseItem/EmptySlot");
			if (obj != null) {
				_baseEmptySlotObj = obj.gameObject;
			} 
		}
		if (_rewardEmptySlotObj == null) {
			var obj = transform.Find("RewardItem/EmptySlot");
			if (obj != null) {
				_rewardEmptySlotObj = obj.gameObject;
			} 
		}
		if (_baseTitleBoxObj == null) {
			_baseTitleBoxObj = transform.Find("BaseItem/TitleBox").gameObject;
		}
		if (_rewardTitleBoxObj == null) {
			var obj = transform.Find("RewardItem/TitleBox");
			if (obj != null) {
				_rewardTitleBoxObj = obj.gameObject;
			}
		}
		if (_emptyLabelObj == null) {
			var obj = transform.Find("EmptyTitleLabel");
			if (obj != null) {
				_emptyLabelObj = obj.gameObject;
			}
		}
		if (_baseNameLabel == null) {
			_baseNameLabel = transform.Find("BaseItem/TitleBox/ItemName").GetComponent<UILabel>();
		}
		if (_baseDescLabel == null) {
			var obj = transform.Find("LabelDesc");
			if(obj)
				_baseDescLabel = transform.Find("LabelDesc").GetComponent<UILabel>();
		}
	
		if (_rewardNameLabel == null) {
			var obj = transform.Find("RewardItem/TitleBox/ItemName");
			if(obj)
				_rewardNameLabel = transform.Find("RewardItem/TitleBox/ItemName").GetComponent<UILabel>();
		}

		if (_crystalCostLabel == null) {
			var obj = transform.Find("CrystalBG/Label");
			if(obj){
				_crystalCostLabel = transform.Find("CrystalBG/Label").GetComponent<UILabel>();
			}
		}
		if (_titleLabel == null) {
			var obj = transform.Find("LabelTitleBox/LabelTitle");
			if(obj){
				_titleLabel = transform.Find("LabelTitleBox/LabelTitle").GetComponent<UILabel>();
			}
		}

		if (_priceSprite == null) {
			var obj = transform.Find("CrystalBG/icon");
			if(obj){
				_priceSprite = transform.Find("CrystalBG/icon").GetComponent<UISprite>();
                // The icon follows whichever shop data is already set. It is chosen only on the
                // first Init that finds the sprite.
                if(_periodShopData != null)
                    _priceSprite.spriteName = "icon_perioditem";
                else if(_colosseumShopData != null)
                    _priceSprite.spriteName = "icon_pvpcoin";
                else
                    _priceSprite.spriteName = UIHelper.instance.GetRewardEtcTypeSpriteIconName_DailyMission((int)UIHelper.DailyMissionEtcRewardType.CRYSTAL);
			}
		}
		if (_minCount == null) {
			_minCount = transform.Find("SliderBox/MinCount").GetComponent<UILabel>();
		}
		if (_maxCount == null) {
			_maxCount = transform.Find("SliderBox/MaxCount").GetComponent<UILabel>();
		}
		if (_makeCount == null) {
			_makeCount = transform.Find("SliderBox/MakeCount").GetComponent<UILabel>();
		}
		if (_sliderBox == null) {
			_sliderBox = transform.Find("SliderBox").GetComponent<UI_SliderBox>();
		}

		// Replaces the slider callbacks on every call, so the latest mode's handler wins. Only the
		// three shop modes assign onUpdateMakeCount.
		switch (type) {
		case Type.Crystal_Shop:
			_sliderBox.onMinusFunction = delegate() {
				UpdateShopItemCount();
			};
			_sliderBox.onPlusFunction = delegate() {
				UpdateShopItemCount();
			};
			_sliderBox.onUpdateMakeCount = delegate() {
				UpdateShopItemCount();
			};
			// Each mode hands the slider its own string key.
			_sliderBox.SetEmptyString("GameUI_Popup_Toast_NotEnoughCrystal");
			break;
		case Type.Period_Shop:
			_sliderBox.onMinusFunction = delegate() {
				UpdateShopItemCount();
			};
			_sliderBox.onPlusFunction = delegate() {
				UpdateShopItemCount();
			};
			_sliderBox.onUpdateMakeCount = delegate() {
				UpdateShopItemCount();
			};
			_sliderBox.SetEmptyString("GameUI_Popup_YesNo_PeriodShop_NotEnoughItem");
			break;
        case Type.Colosseum_Shop:
            _sliderBox.onMinusFunction = delegate() {
                UpdateShopItemCount();
            };
            _sliderBox.onPlusFunction = delegate() {
                UpdateShopItemCount();
            };
            _sliderBox.onUpdateMakeCount = delegate() {
                UpdateShopItemCount();
            };
            _sliderBox.SetEmptyString("GameUI_Popup_YesNo_ColosseumShop_NotEnoughHornor");
            break;
		case Type.Meterial:
			_sliderBox.onMinusFunction = delegate() {
				UpdateCount();
			};
			_sliderBox.onPlusFunction = delegate() {
				UpdateCount();
			};
			_sliderBox.SetEmptyString("GameUI_Popup_Toast_NotEnoughMaterial");
			break;
		case Type.Etc_Sell:
			_sliderBox.onMinusFunction = delegate() {
				UpdateSellCount();
			};
			_sliderBox.onPlusFunction = delegate() {
				UpdateSellCount();
			};
			_sliderBox.SetEmptyString("GameUI_Popup_Toast_NotEnoughMaterial");
			break;
		}
		_initType = type;
	}

	/// <summary>
	/// Switches between the empty placeholders and the filled view, and resets the gold label to
	/// "0" either way. It returns isEmpty so the caller can stop early. The reward and empty
	/// objects are used without null checks here.
	/// </summary>
	bool SetEmptySlot(bool isEmpty) {
		_goldCostLabel.text = "0";
		if (isEmpty) {
			_baseEmptySlotObj.SetActive(true);
			_rewardEmptySlotObj.SetActive(true);
			_baseTitleBoxObj.SetActive(false);
			_rewardTitleBoxObj.SetActive(false);
			_rewardEtcItem.gameObject.SetActive(false);
			_baseEtcItem.gameObject.SetActive(false);
			_emptyLabelObj.SetActive(true);
			_sliderBox.gameObject.SetActive(false);
			return true;
		} else {
			_baseEmptySlotObj.SetActive(false);
			_rewardEmptySlotObj.SetActive(false);
			_baseTitleBoxObj.SetActive(true);
			_rewardTitleBoxObj.SetActive(true);
			_rewardEtcItem.gameObject.SetActive(true);
			_baseEtcItem.gameObject.SetActive(true);
			_emptyLabelObj.SetActive(false);
			_sliderBox.gameObject.SetActive(true);
			return false;
		}
	}

	/// <summary>
	/// Composition view. If the player holds 7 of an item whose recipe needs 3, isEnought is true
	/// and the slider maximum becomes 7 / 3 = 2.
	/// </summary>
	public void UpdateItem(int itemId) {
		Init(Type.Meterial);

		if (SetEmptySlot(itemId <= 0))
			return;

		bool isEnought = false;
		// If the player owns none of the item, it is shown with a count of 0 instead of null.
		var data = GameManager.instance.playerData.GetEtcItemData(itemId);
		if (data == null)
			data = new ItemData(itemId, 0);
		var composeTable = TableManager.instance.GetTable<ItemTableList>().GetComposeTable(itemId);
		_baseEtcItem.UpdateItemData(data);
		// Shows owned against needed for a single compose.
		_baseEtcItem.SetitemDoubleCount(data.itemCount, composeTable.materialItemCount, true);
		isEnought = data.itemCount >= composeTable.materialItemCount;
		var etcItem = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(itemId);
		var stringTable = TableManager.instance.GetTable<String2Table>().GetItemStringData(etcItem.nameStringID);
		_baseNameLabel.SetTextTag(etcItem.nameStringID + "(name)", stringTable[0]);

		// Only these three use types set a title. For any other type the title keeps its previous
		// text.
		switch (etcItem.useType) {
			case EtcItemUseType.Jewel:
				_titleLabel.SetTextByLocalizedString("GameUI_WindowCompose_JewelMix");
				break;
			case EtcItemUseType.Mether:
				_titleLabel.SetTextByLocalizedString("GameUI_WindowCompose_MetherMix");
				break;
			case EtcItemUseType.Dranium:
				_titleLabel.SetTextByLocalizedString("GameUI_WindowCompose_DraniumMix");
				break;
		}
		if(_rewardEtcItem)
			_rewardEtcItem.gameObject.SetActive(false);
		if(_rewardNameLabel)
			_rewardNameLabel.text = string.Empty;

		UpdateSliderBox(composeTable.materialItemCount);

		// 보석류가 아닐때만 몇개 만들수 있는지 표시
		var tierType = itemId % 10;
		if (tierType < 5) {

			data = GameManager.instance.playerData.GetEtcItemData(composeTable.resultItemID);
			if (data == null)
				data = new ItemData(composeTable.resultItemID, 0);
			
			if(_rewardEtcItem)
				_rewardEtcItem.UpdateItemData(data);

			// 나올 모래의 개수 표시
			if (isEnought) {
				if(_rewardEtcItem)
					_rewardEtcItem.SetSingleItemCount(_sliderBox.GetMakeCount(),"[ff4242]", true);
				if(_goldCostLabel)
					_goldCostLabel.text = string.Format("{0:N0}", composeTable.goldCost);
			} else {
				if(_rewardEtcItem)
					_rewardEtcItem.SetSingleItemCount(0,"[ff4242]", false);
				if(_goldCostLabel)
					_goldCostLabel.text = "0";
			}
			if(_rewardEtcItem)
				_rewardEtcItem.gameObject.SetActive(true);
			
			etcItem = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(composeTable.resultItemID);
			stringTable = TableManager.instance.GetTable<String2Table>().GetItemStringData(etcItem.nameStringID);
			if(_rewardNameLabel)
				_rewardNameLabel.SetTextTag(etcItem.nameStringID + "(name)", stringTable[0]);
		}
	}

    /// <summary>
    /// Sets the data before Init so the icon and the price properties read this entry.
    /// </summary>
    public void UpdateShopItem(ColosseumShopDataItem data) {
        _colosseumShopData = data;
        Init(Type.Colosseum_Shop);
        UpdateShopItem(_colosseumShopData.RewardID);
    }

	public void UpdateShopItem(PeriodShopData data) {
		_periodShopData = data;
		Init(Type.Period_Shop);
		UpdateShopItem(_periodShopData.RewardID);
	}

	/// <summary>
	/// Crystal shop entry point, following the same order as the other overloads: data, then Init,
	/// then the shared display.
	/// </summary>
	public void UpdateShopItem(CrystalShopTable crystalTable) {
		_crystalTable = crystalTable;
		Init(Type.Crystal_Shop);

		// ItemId is stored as text; int.Parse throws if it is not a whole number.
		int itemId = int.Parse(crystalTable.ItemId);
		

		UpdateShopItem(itemId);
	}

	/// <summary>
	/// The shop item is shown with a count of 0 and both count labels hidden. The name and
	/// description come from the string table at indexes 0 and 1. This path uses _baseDescLabel
	/// without a check, so LabelDesc must exist in shop panels.
	/// </summary>
	void UpdateShopItem(int itemId) {
		// item 그림 보여주는 부분.
		
		ItemData itemData = new ItemData(itemId, 0);

	
		_baseEtcItem.UpdateItemData(itemData);
		_baseEtcItem.GetItemCountLabel().gameObject.SetActive(false);
		_baseEtcItem.itemDoubleCountLabel.gameObject.SetActive(false);
		EtcItemTable etcItemTable = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(itemId);
		string[] stringTable = TableManager.instance.GetTable<String2Table>().GetItemStringData(etcItemTable.nameStringID);
		_baseNameLabel.SetTextTag(etcItemTable.nameStringID + "(name)", stringTable[0]);
		_baseDescLabel.SetTextTag(etcItemTable.nameStringID + "(desc)", stringTable[1]);
		if(_rewardEtcItem)
			_rewardEtcItem.gameObject.SetActive(false);
		if(_rewardNameLabel)
			_rewardNameLabel.text = string.Empty;
		
		UpdateShopItemSliderBox();
	}

	/// <summary>
	/// Sell view. A selected count of 0 becomes 1, so the gold label and the slider start at one
	/// unit. With a sell price of 50, the label reads "50".
	/// </summary>
	public void UpdateSellItem(ItemData data) {
		Init(Type.Etc_Sell);

		_baseEtcItem.UpdateItemData(data);
		_baseEtcItem.GetItemCountLabel().gameObject.SetActive(false);
		_baseEtcItem.itemDoubleCountLabel.gameObject.SetActive(false);
		EtcItemTable etcItemTable = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(data.itemId);
		string[] stringTable = TableManager.instance.GetTable<String2Table>().GetItemStringData(etcItemTable.nameStringID);
		_baseNameLabel.SetTextTag(etcItemTable.nameStringID + "(name)", stringTable[0]);
		_baseDescLabel.SetTextTag(etcItemTable.nameStringID + "(desc)", stringTable[1]);
		if(_rewardEtcItem)
			_rewardEtcItem.gameObject.SetActive(false);
		if(_rewardNameLabel)
			_rewardNameLabel.text = string.Empty;
		if (_baseEtcItem.GetItemData().itemSelectedCount == 0)
			_baseEtcItem.GetItemData().itemSelectedCount = 1;

		if(_goldCostLabel)
			_goldCostLabel.text = string.Format("{0:N0}", _baseEtcItem.GetItemData().GetItemTable().sellPrice_Gold * _baseEtcItem.GetItemData().itemSelectedCount);
		// Passes the owned count and the selected count, the same argument order the other slider
		// setups use for their computed count and a start of 1.
		_sliderBox.UpdateSliderBox(data.itemCount, _baseEtcItem.GetItemData().itemSelectedCount);
	}

	/// <summary>
	/// Writes the slider count back into the ItemData so the choice stays with the item. With a
	/// price of 50 and a count of 4, the label reads "200"; N0 adds group separators.
	/// </summary>
	public void UpdateSellCount() {
		_baseEtcItem.GetItemData().itemSelectedCount = _sliderBox.GetMakeCount();
		if(_rewardEtcItem)
			_rewardEtcItem.SetSingleItemCount(_sliderBox.GetMakeCount(),"[ff4242]", true);
		if(_goldCostLabel)
			_goldCostLabel.text = string.Format("{0:N0}", _baseEtcItem.GetItemData().GetItemTable().sellPrice_Gold * _sliderBox.GetMakeCount());
	}

	public void OnSetMax() {
		_sliderBox.OnMax();
	}

	/// <summary>
	/// Looks up the recipe again from the base item's id. With a need of 3 and a make count of 2,
	/// the icon shows owned against 6 and the gold is goldCost × 2.
	/// </summary>
	public void UpdateCount() {
		var table = TableManager.instance.GetTable<ItemTableList>().GetComposeTable(_baseEtcItem.GetItemData().itemId);
		_baseEtcItem.SetitemDoubleCount(_baseEtcItem.GetItemData().itemCount, table.materialItemCount * _sliderBox.GetMakeCount(), true);
		if(_rewardEtcItem)
			_rewardEtcItem.SetSingleItemCount(_sliderBox.GetMakeCount(),"[ff4242]", true);
		if(_goldCostLabel)
			_goldCostLabel.text = string.Format("{0:N0}", table.goldCost * _sliderBox.GetMakeCount());
	}

	/// <summary>
	/// Integer division rounds down: owning 7 with a need of 3 allows 2. A player without the item
	/// gets 0.
	/// </summary>
	public void UpdateSliderBox(int needCount) {
		var data = _baseEtcItem.GetItemData();
		var getData = GameManager.instance.playerData.GetEtcItemData(data.itemId);
		int count = 0;
		if (getData != null) {
			count = getData.itemCount / needCount;
		}

		_sliderBox.UpdateSliderBox(count, 1);
	}

	/// <summary>
	/// If the balance covers one unit, the label shows the total for the chosen count against the
	/// balance: a price of 30, count 3 and balance 100 give "90/100". Otherwise it shows the single
	/// price, such as "30/20".
	/// </summary>
	public void UpdateShopItemCount() {
		if(_rewardEtcItem)
			_rewardEtcItem.SetSingleItemCount(_sliderBox.GetMakeCount(),"[ff4242]", true);
		if(_crystalCostLabel) {
			// 비용 표시
			var crystal = _haveAmount;
			var price = _buyPrice;
			if (crystal >= price) {
				_crystalCostLabel.text = string.Format("{0}/{1}", price * _sliderBox.GetMakeCount(), crystal.ToString());
			} else {
				_crystalCostLabel.text = string.Format("{0}/{1}", price, crystal.ToString());
			}
		} 
	}

	/// <summary>
	/// With no limit, the count is balance / price, so 100 / 30 = 3. With a limit, it is the
	/// remaining purchases, so 5 − 2 = 3, whatever the balance.
	/// </summary>
	public void UpdateShopItemSliderBox() {
		var crystal = _haveAmount;
		var price = _buyPrice;
		var buyLimit = _buyLimit;

		int count = 0;
		if (buyLimit == 0) {
			count = crystal / price;
		} else {
			count = buyLimit - _buyCount;
		}

		_sliderBox.UpdateSliderBox(count, 1);
	}

	/// <summary>
	/// Lets callers read the chosen quantity without reaching into the slider.
	/// </summary>
	public int GetMakeCount() {
		return _sliderBox.GetMakeCount();
	}
}
