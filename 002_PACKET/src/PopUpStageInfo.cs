/*
 * Drives a stage-info popup: it fills the title, the elemental icon, three goal rows with clear
 * checks, the key cost, three booster buttons and a reward grid from a QuestInfo. Child widgets
 * are found by path under this transform and cached on first read. SetStageInfo must run first,
 * because it stores the QuestInfo that the hard-mode toggle handler later reads and changes. In
 * hard mode, each row's toggle switches a stage effect on or off, and the number of active effects
 * becomes the reward multiplier passed to StaticFunction.SetRewardItem. Booster buttons call
 * SelectBoostItem to flip their selection, and the two GetSelect methods read the selected
 * boosters back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopUpStageInfo : MonoBehaviour
{
    private RandomRewardTable _randomRewardTable;
    public RandomRewardTable randomRewardTable
    {
        get
        {
            if (_randomRewardTable == null)
            {
                _randomRewardTable = TableManager.instance.GetTable<RandomRewardTable>();
            }
            return _randomRewardTable;
        }
    }

	/// <summary>
	/// EXP, GOLD and ITEM (0 to 2) are used both as indexes into boosterItem and as keys for
	/// GetBoostItemID; MAX (3) is only the loop bound when collecting selections.
	/// </summary>
	public  enum BoostItem
	{
		EXP, 
		GOLD, 
		ITEM,
		MAX,
	}
	

	private BoosterItem[] _boosterItem;
	/// <summary>
	/// One list is reused and returned by GetSelectBoostItemGuidList, so each call clears and
	/// refills the same instance a caller may still hold.
	/// </summary>
	private List< ItemKeyType> _selectBoostItemList = new List< ItemKeyType>();
	/// <summary>
	/// If BoosterBox is missing, this returns null without caching, so the next read searches
	/// again. A missing button child throws on .gameObject. Slot order is EXP, GOLD, ITEM to match
	/// the BoostItem values.
	/// </summary>
	public BoosterItem[] boosterItem
	{
		get{
			if( _boosterItem == null)
			{
				Transform trans = transform.Find( "BoosterBox");
				if( trans == null)
					return null;

				_boosterItem = new BoosterItem[3];

				for( int i = 0; i < 3; i ++)
				{
					if( i == 0)
					{
						_boosterItem [i] = trans.transform.Find( "BtnBoosterExp").gameObject.GetComponent<BoosterItem> ();
						// Only a newly added BoosterItem gets its click handler wired here; a
						// component already on the button keeps whatever wiring it has.
						if( _boosterItem[ i] == null)
						{
							_boosterItem[ i] = trans.transform.Find( "BtnBoosterExp").gameObject.AddComponent<BoosterItem> ();
							// The delegate is bound to SelectBoostItem by name. Its first
							// parameter is then set to the enum, so a click passes BoostItem.EXP.
							// If onClick already had entries, that parameter is written on the
							// existing first delegate.
							if( _boosterItem [i].button.onClick == null)
								_boosterItem [i].button.onClick = new List<EventDelegate> ();
							
							if( _boosterItem [i].button.onClick.Count == 0)
								_boosterItem [i].button.onClick.Add (new EventDelegate (this, "SelectBoostItem"));
							
							_boosterItem [i].button.onClick [0].parameters [0].value = BoostItem.EXP;
						}

					}
					else if( i == 1)
					{
						_boosterItem [i] = trans.transform.Find( "BtnBoosterGold").gameObject.GetComponent<BoosterItem> ();
						if( _boosterItem[ i] == null)
						{
							_boosterItem[ i] = trans.transform.Find( "BtnBoosterGold").gameObject.AddComponent<BoosterItem> ();
							if( _boosterItem [i].button.onClick == null)
								_boosterItem [i].button.onClick = new List<EventDelegate> ();
							
							if( _boosterItem [i].button.onClick.Count == 0)
								_boosterItem [i].button.onClick.Add (new EventDelegate (this, "SelectBoostItem"));
							
							_boosterItem [i].button.onClick [0].parameters [0].value = BoostItem.GOLD;
						}
					}
					else if( i == 2)
					{
						_boosterItem [i] = trans.transform.Find( "BtnBoosterItem").gameObject.GetComponent<BoosterItem> ();
						if( _boosterItem[ i] == null)
						{
							_boosterItem[ i] = trans.transform.Find( "BtnBoosterItem").gameObject.AddComponent<BoosterItem> ();
							if( _boosterItem [i].button.onClick == null)
								_boosterItem [i].button.onClick = new List<EventDelegate> ();
							
							if( _boosterItem [i].button.onClick.Count == 0)
								_boosterItem [i].button.onClick.Add (new EventDelegate (this, "SelectBoostItem"));
							
							_boosterItem [i].button.onClick [0].parameters [0].value = BoostItem.ITEM;
						}
					}
				}
			}
			return _boosterItem;
		}
	}
	/// <summary>
	/// Any value other than EXP, GOLD or ITEM, such as MAX, falls through to 0.
	/// </summary>
	int GetBoostItemID( BoostItem item)
	{
		switch( item)
		{
		case BoostItem.EXP:
				return 11005;
		case BoostItem.GOLD:
			return 11006;
		case BoostItem.ITEM:
			return 11007;
		}

		return 0;
	}

    private UILabel _stageTitle;
    /// <summary>
    /// When the path is missing, this returns null and caches nothing; the other single-widget
    /// getters below follow the same pattern.
    /// </summary>
    public UILabel stageTitle
    {
        get
        {
            if (_stageTitle == null)
            {
                Transform Trans = transform.Find("StageTitle");
                if (Trans == null)
                {
                    return null;
                }
                _stageTitle = Trans.GetComponent<UILabel>();
            }
            return _stageTitle;
        }
    }
    private UISprite _stageElementalSprite;
    public UISprite stageElementalSprite
    {
        get
        {
            if (_stageElementalSprite == null)
            {
                Transform Trans = transform.Find("StageTitle/Sprite");
                if (Trans == null)
                {
                    return null;
                }
                _stageElementalSprite = Trans.GetComponent<UISprite>();
            }
            return _stageElementalSprite;
        }
    }
    /// <summary>
    /// Both sets of check icons are cached. The returned set follows the current category on every call.
    /// </summary>
    private GameObject[] _starObjList;
    private GameObject[] _hardStarObjList;
    /// <summary>
    /// A missing CheckIcon path throws here, because .gameObject is read on a null Find result.
    /// Index i matches row Info(i+1).
    /// </summary>
    public GameObject[] starObjList
    {
        get
        {
            if (_starObjList == null)
            {
                _starObjList = new GameObject[3];
				_starObjList[0] = transform.Find("StarIconBox/Info/Info1/CheckIcon").gameObject;
				_starObjList[1] = transform.Find("StarIconBox/Info/Info2/CheckIcon").gameObject;
				_starObjList[2] = transform.Find("StarIconBox/Info/Info3/CheckIcon").gameObject;
            }

			if (_hardStarObjList == null)
			{
				_hardStarObjList = new GameObject[3];
				_hardStarObjList[0] = transform.Find("StarIconBox/HardInfo/Info1/CheckIcon").gameObject;
				_hardStarObjList[1] = transform.Find("StarIconBox/HardInfo/Info2/CheckIcon").gameObject;
				_hardStarObjList[2] = transform.Find("StarIconBox/HardInfo/Info3/CheckIcon").gameObject;
			}
			if (QuestManager.instance.currentQuestCategory == QuestCategory.HARD)
			{
				return _hardStarObjList;
			}
            return _starObjList;
        }
    }
    private UILabel[] _stageGoalLableList;

    private UILabel[] _hardStageGoalLableList;
    /// <summary>
    /// The labels sit on the same InfoN nodes whose CheckIcon children fill starObjList, so index i
    /// refers to one row in both arrays.
    /// </summary>
    public UILabel[] stageGoalLableList
    {
        get
        {
            if (_stageGoalLableList == null)
            {
                _stageGoalLableList = new UILabel[3];
                _stageGoalLableList[0] = transform.Find("StarIconBox/Info/Info1").GetComponent<UILabel>();
                _stageGoalLableList[1] = transform.Find("StarIconBox/Info/Info2").GetComponent<UILabel>();
                _stageGoalLableList[2] = transform.Find("StarIconBox/Info/Info3").GetComponent<UILabel>();
            }

			if (_hardStageGoalLableList == null)
			{
				_hardStageGoalLableList = new UILabel[3];
				_hardStageGoalLableList[0] = transform.Find("StarIconBox/HardInfo/Info1").GetComponent<UILabel>();
				_hardStageGoalLableList[1] = transform.Find("StarIconBox/HardInfo/Info2").GetComponent<UILabel>();
				_hardStageGoalLableList[2] = transform.Find("StarIconBox/HardInfo/Info3").GetComponent<UILabel>();
			}
			if (QuestManager.instance.currentQuestCategory == QuestCategory.HARD)
			{
				return _hardStageGoalLableList;
			}
            return _stageGoalLableList;
        }
    }
    private UIButton _startBtn;
    public UIButton startBtn
    {
        get
        {
            if (_startBtn == null)
            {
                Transform Trans = transform.Find("ButtonStart/GameStart");
                if (Trans == null)
                {
                    return null;
                }
                _startBtn = Trans.GetComponent<UIButton>();
            }
            return _startBtn;
        }
    }
    private UIButton _closeBtn;
    public UIButton closeBtn
    {
        get
        {
            if (_closeBtn == null)
            {
                Transform Trans = transform.Find("ButtonClose/BackGround");
                if (Trans == null)
                {
                    return null;
                }
                _closeBtn = Trans.GetComponent<UIButton>();
            }
            return _closeBtn;
        }
    }
    private UILabel _keyCountLabel;
    public UILabel keyCountLabel
    {
        get
        {
            if (_keyCountLabel == null)
            {
                Transform Trans = transform.Find("ButtonStart/KeyCount");
                if (Trans == null)
                {
                    return null;
                }
                _keyCountLabel = Trans.GetComponent<UILabel>();
            }
            return _keyCountLabel;
        }
    }
    private UIGrid _rewardGrid;
    public UIGrid rewardGrid
    {
        get
        {
            if (_rewardGrid == null)
            {
                Transform Trans = transform.Find("RewardInfo/Scroll View/Grid");
                if (Trans == null)
                {
                    return null;
                }
                _rewardGrid = Trans.GetComponent<UIGrid>();
            }
            return _rewardGrid;
        }
    }
    private UIScrollView _rewardScrollView;
    public UIScrollView rewardScrollView
    {
        get
        {
            if (_rewardScrollView == null)
            {
                Transform Trans = transform.Find("RewardInfo/Scroll View");
                if (Trans == null)
                {
                    return null;
                }
                _rewardScrollView = Trans.GetComponent<UIScrollView>();
            }
            return _rewardScrollView;
        }
    }


	private GameObject _hardObj;
	public GameObject hardObj
	{
		get
		{
			if (_hardObj == null)
			{
				Transform Trans = transform.Find("HardObj");
				if (Trans == null)
				{
					return null;
				}
				_hardObj = Trans.gameObject;
			}
			return _hardObj;
		}
	}

	/// <summary>
	/// The hard panel's toggles are cached whatever the category at first access, so a popup
	/// reused from a normal stage for a hard one finds them.
	/// </summary>
	private UIToggle[] _hardModeEffectList;
	/// <summary>
	/// These toggles share the HardInfo/InfoN nodes with the hard goal labels and hardModeIconList,
	/// so index i is one effect row across all three arrays.
	/// </summary>
	public UIToggle[] hardModeEffectList
	{
		get
		{
			if (_hardModeEffectList == null)
			{
				_hardModeEffectList = new UIToggle[3];
				_hardModeEffectList[0] = transform.Find("StarIconBox/HardInfo/Info1").GetComponent<UIToggle>();
				_hardModeEffectList[1] = transform.Find("StarIconBox/HardInfo/Info2").GetComponent<UIToggle>();
				_hardModeEffectList[2] = transform.Find("StarIconBox/HardInfo/Info3").GetComponent<UIToggle>();
			}
			return _hardModeEffectList;
		}
	}
	/// <summary>
	/// The icon tint marks state: A3A3A3FF when the row's effect is off and FFFFFFFF when it is on,
	/// as set in OnHardModeEffectClick and SetStageInfo.
	/// </summary>
	private UISprite[] _hardModeIconList;
	public UISprite[] hardModeIconList
	{
		get
		{
			if (_hardModeIconList == null)
			{
				_hardModeIconList = new UISprite[3];
				_hardModeIconList[0] = transform.Find("StarIconBox/HardInfo/Info1/StageBuff/Icon").GetComponent<UISprite>();
				_hardModeIconList[1] = transform.Find("StarIconBox/HardInfo/Info2/StageBuff/Icon").GetComponent<UISprite>();
				_hardModeIconList[2] = transform.Find("StarIconBox/HardInfo/Info3/StageBuff/Icon").GetComponent<UISprite>();
			}
			return _hardModeIconList;
		}
	}

    /// <summary>
    /// Set by SetStageInfo. OnHardModeEffectClick writes its hardModeEffectTypeList select values,
    /// so a click before SetStageInfo would dereference null.
    /// </summary>
    private QuestInfo currentQuestInfo;
    /// <summary>
    /// newIndex is the highest row left active: index when a row turns on, index-1 when it turns
    /// off. Turning row 0 off gives -1 and returns with colliders unchanged. With row 0 fixed on
    /// after SetStageInfo, the traced sequence keeps the active rows contiguous from row 0. At
    /// newIndex 0 only row 1 can be clicked; at 1, rows 1 and 2 can; at 2, only row 2 can.
    /// </summary>
    private void SetHardModeEffectButton(int index, bool value)
    {
        int newIndex = value == true ? index : index - 1;

        if (newIndex < 0 || newIndex >= hardModeEffectList.Length)
        {
            return;
        }

        if (newIndex == 0)
        {
            hardModeEffectList[0].GetComponent<BoxCollider>().enabled = false;
            hardModeEffectList[1].GetComponent<BoxCollider>().enabled = true;
            hardModeEffectList[2].GetComponent<BoxCollider>().enabled = false;
        }
        else if (newIndex == 1)
        {
            hardModeEffectList[0].GetComponent<BoxCollider>().enabled = false;
            hardModeEffectList[1].GetComponent<BoxCollider>().enabled = true;
            hardModeEffectList[2].GetComponent<BoxCollider>().enabled = true;
        }
        else if (newIndex == 2)
        {
            hardModeEffectList[0].GetComponent<BoxCollider>().enabled = false;
            hardModeEffectList[1].GetComponent<BoxCollider>().enabled = false;
            hardModeEffectList[2].GetComponent<BoxCollider>().enabled = true;
        }
    }
    /// <summary>
    /// Handles a click on a hard-mode effect row, using the clicked toggle's current value as the
    /// new state. It updates the row's icon, its select value in currentQuestInfo, and its Select
    /// and FX objects. It then recounts active effects and redraws the rewards.
    /// </summary>
    public void OnHardModeEffectClick(GameObject obj)
    {
        int selectIndex = 0;

        bool value = obj.transform.GetComponent<UIToggle>().value;

        bool isHardModeSelected = false;
        for (int i = 0; i < hardModeEffectList.Length; ++i)
        {
            if (hardModeEffectList[i].value == true)
            {
                isHardModeSelected = true;
                break;
            }
        }

        // If no toggle is on, the clicked one is forced back on and the method returns before any
        // state or reward changes, so at least one effect always stays selected.
        if (isHardModeSelected == false)
        {
            obj.transform.GetComponent<UIToggle>().value = true;
            value = true;
            return;
        }

        // Names other than Info1 to Info3 leave selectIndex at 0.
        switch (obj.name)
        {
            case "Info1":
                {
                    selectIndex = 0;
                }
                break;
            case "Info2":
                {
                    selectIndex = 1;
                }
                break;
            case "Info3":
                {
					selectIndex = 2;
                }
                break;
        }

        this.hardModeIconList[selectIndex].color = value == false ? ColorExtensions.SetFromHex(new Color(), "A3A3A3FF") : ColorExtensions.SetFromHex(new Color(), "FFFFFFFF");

        this.currentQuestInfo.hardModeEffectTypeList[selectIndex].select = value == false ? (int)StatusEffectDataInfo.Select.NonActive : (int)StatusEffectDataInfo.Select.Active;

        transform.Find(string.Format("StarIconBox/HardInfo/Info{0}/StageBuff/Select", selectIndex + 1)).gameObject.SetActive(value);
        transform.Find(string.Format("StarIconBox/HardInfo/Info{0}/StageBuff/Select/FX_UI_HardStageBuff", selectIndex + 1)).gameObject.SetActive(value);
        // The multiplier counts effects whose select is above 0. For example, rows 0 and 1 active
        // give 2.
        int rewardMultip = 0;

        for (int i = 0; i < this.currentQuestInfo.hardModeEffectTypeList.Count; ++i)
        {
            if (this.currentQuestInfo.hardModeEffectTypeList[i].select > 0)
            {
                ++rewardMultip;
            }
        }

        // Colliders are updated after the selection is recorded, so the next clickable rows follow
        // the new state.
        this.SetHardModeEffectButton(selectIndex, value);

		StaticFunction.SetRewardItem (rewardGrid, this.currentQuestInfo, this.currentQuestInfo.difficultyLevel, rewardMultip);
    }

    /// <summary>
    /// Must be called before OnHardModeEffectClick, since it stores data as currentQuestInfo. The
    /// elemental sprite name is icon_elemental_ followed by the lowercased enum name.
    /// </summary>
    public void SetStageInfo(QuestInfo data)
    {
        currentQuestInfo = data;

        stageTitle.SetTextByLocalizedString(data.questNameID);
        stageElementalSprite.spriteName = string.Format("icon_elemental_{0}", data.elementalType.ToString().ToLower());

		// Starts at 1, which matches hard mode opening with only row 0 active; normal mode also
		// uses 1.
		int rewardMultip = 1;

        // The category check here must agree with the one inside starObjList and
        // stageGoalLableList, which return the hard arrays for the same condition.
        if (QuestManager.instance.currentQuestCategory == QuestCategory.HARD)
        {
            transform.Find("StarIconBox/Info").gameObject.SetActive(false);
            transform.Find("StarIconBox/HardInfo").gameObject.SetActive(true);

            // The arrays hold three rows, so more than three clear-rank entries would index past
            // their end. hardModeEffectTypeList is indexed by the same i.
            for (int i = 0; i < data.questClearRankList.Count; ++i)
            {
                this.starObjList[i].SetActive(data.questClearRankList[i].clear > 0 ? true : false);

                var statustab = TableManager.instance.GetTable<StatusEffectTable>();
                StatusEffectDataInfo info = statustab.GetStatusEffectData(this.currentQuestInfo.hardModeEffectTypeList[i].type);
                if (info != null)
                {
                    // The description is wrapped in an NGUI color tag, [2d2620]text[-], before it
                    // is set on the row label.
                    this.stageGoalLableList[i].SetTextTag(info.descriptionStringId, string.Format("[2d2620]{0}[-]", TableManager.instance.GetStringData(info.descriptionStringId)));
                    this.hardModeIconList[i].spriteName = info.iconSpriteName;
                }
                // Each hard stage opens with only the first effect active and the rest off. The
                // quest info's select values are overwritten to match, so earlier choices are
                // discarded.
                if (i == 0)
                { 
                    this.hardModeIconList[i].color = ColorExtensions.SetFromHex(new Color(), "FFFFFFFF");

                    this.hardModeEffectList[i].value = true;

                    this.currentQuestInfo.hardModeEffectTypeList[i].select = (int)StatusEffectDataInfo.Select.Active;

                    transform.Find(string.Format("StarIconBox/HardInfo/Info{0}/StageBuff/Select", i + 1)).gameObject.SetActive(true);
                    transform.Find(string.Format("StarIconBox/HardInfo/Info{0}/StageBuff/Select/FX_UI_HardStageBuff", i + 1)).gameObject.SetActive(true);
                }
                else
                {
                    this.hardModeIconList[i].color = ColorExtensions.SetFromHex(new Color(), "A3A3A3FF");

                    this.hardModeEffectList[i].value = false;

                    this.currentQuestInfo.hardModeEffectTypeList[i].select = (int)StatusEffectDataInfo.Select.NonActive;

                    transform.Find(string.Format("StarIconBox/HardInfo/Info{0}/StageBuff/Select", i + 1)).gameObject.SetActive(false);
                    transform.Find(string.Format("StarIconBox/HardInfo/Info{0}/StageBuff/Select/FX_UI_HardStageBuff", i + 1)).gameObject.SetActive(false);
                }
            }

            // Index 0 with value true gives newIndex 0, which leaves only row 1 clickable for the
            // first choice.
            this.SetHardModeEffectButton(0, true);

            this.hardObj.SetActive(true);
        }
        else
        {
            transform.Find("StarIconBox/Info").gameObject.SetActive(true);
            transform.Find("StarIconBox/HardInfo").gameObject.SetActive(false);

            for (int i = 0; i < data.questClearRankList.Count; ++i)
            {
                this.starObjList[i].SetActive(data.questClearRankList[i].clear > 0 ? true : false);
                // The goal text key is GameUI_QuestInfo_ followed by the clear rank's type.
                this.stageGoalLableList[i].SetTextByLocalizedString(string.Format("GameUI_QuestInfo_{0}", data.questClearRankList[i].type));
            }
            this.hardObj.SetActive(false);
        }

		// For example, a requireAP of 5 shows "x 5".
		keyCountLabel.text = string.Format ("x {0}", data.requireAP);

		EtcItemTable etcExpItem = TableManager.instance.GetTable<ItemTableList> ().etcItemTable [GetBoostItemID(BoostItem.EXP)];
		EtcItemTable etcItemGold = TableManager.instance.GetTable<ItemTableList> ().etcItemTable [GetBoostItemID(BoostItem.GOLD)];
		EtcItemTable etcItemItem = TableManager.instance.GetTable<ItemTableList> ().etcItemTable [GetBoostItemID(BoostItem.ITEM)];

		// Each booster gets the first string returned for its item name and the player's own data
		// for that item ID.
		boosterItem [0].SetItemData( TableManager.instance.GetTable<String2Table> ().GetItemStringData (etcExpItem.nameStringID)[0], GameManager.instance.playerData.GetEtcItemData( GetBoostItemID(BoostItem.EXP)));
		boosterItem [1].SetItemData( TableManager.instance.GetTable<String2Table> ().GetItemStringData (etcItemGold.nameStringID)[0], GameManager.instance.playerData.GetEtcItemData( GetBoostItemID(BoostItem.GOLD) ) );
		boosterItem [2].SetItemData( TableManager.instance.GetTable<String2Table> ().GetItemStringData (etcItemItem.nameStringID)[0], GameManager.instance.playerData.GetEtcItemData( GetBoostItemID(BoostItem.ITEM) ) );
		
		StaticFunction.SetRewardItem (rewardGrid, data, data.difficultyLevel,rewardMultip);

    }

	/// <summary>
	/// The scroll view is reset only after the object is active, so the reward list opens at its
	/// starting position.
	/// </summary>
	public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);

        if (isActive == true)
        {
            rewardScrollView.ResetPosition();
        }
    }

	/// <summary>
	/// item arrives boxed from the delegate parameter set in boosterItem; unboxing it to int and
	/// casting gives the enum, which also serves as the array index. A toast is shown if the player
	/// has no entry for the item or a count of 0; otherwise the button's selection flips.
	/// </summary>
	public void SelectBoostItem( object item)
	{
		BoostItem boostType = ( BoostItem)(int) item;
		ItemData itemData = GameManager.instance.playerData.GetEtcItemData(GetBoostItemID(boostType));
		if( itemData == null)
		{
			Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table> ().GetStringData ("GameUI_Popup_Toast_NotEnoughItem"));
			return;
		}
		
		if( itemData.itemCount == 0)
		{
			Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table> ().GetStringData ("GameUI_Popup_Toast_NotEnoughItem"));
			return;
		}

		boosterItem [(int)boostType].SetSelected (!boosterItem [(int)boostType].IsSelect);
	}

	/// <summary>
	/// Collects the guid of each selected booster in EXP, GOLD, ITEM order into the shared buffer,
	/// which is returned.
	/// </summary>
	public List<ItemKeyType> GetSelectBoostItemGuidList()
	{
		_selectBoostItemList.Clear ();
		for (int i = 0; i < (int)BoostItem.MAX; ++i) 
		{
			if( boosterItem[ i].IsSelect == false)
				continue;

			_selectBoostItemList.Add( boosterItem[ i].itemData.guid);
		}
		return _selectBoostItemList;
	}

	/// <summary>
	/// Returns a new list of selected item IDs in slot order; it also clears the shared guid buffer
	/// used by GetSelectBoostItemGuidList.
	/// </summary>
	public List<int> GetSelectBoostItemIDList()
	{
		_selectBoostItemList.Clear ();
		List<int> itemIDList = new List<int> ();
		for (int i = 0; i < (int)BoostItem.MAX; ++i) 
		{
			if( boosterItem[ i].IsSelect == false)
				continue;
			
			itemIDList.Add( boosterItem[ i].itemData.itemId );
		}
		return itemIDList;
	}

}
