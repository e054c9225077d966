/*
 * Drives the equipment level-up preview panel: it shows the base level, the level the item would
 * reach after feeding the selected material cards, the exp gauge, the gold cost and a stat
 * preview. Init(GameObject) must run before SetData, because SetData reads every cached label and
 * object with no null checks. SetData works on a copy of the base item's options, so the burning
 * preview can raise option values without touching the real item. The isMaxLevel flag is kept
 * across SetData calls, so the level-up window's inventory is told only when the preview crosses
 * into or out of max level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class LevelResultBox
{
	private UILabel _baseLevelLabel;
	private UILabel _resultLevelLabel;
	private UILabel _nextExpLabel;
	private UILabel _nextExpTitleLabel;
	private UISlider _expSlider;
	/// <summary>
	/// Cached item table that GetExp uses for the card's base supply exp and its level and rarity
	/// exp bonus.
	/// </summary>
	private ItemTableList _itemTableList;

	//	template sting label
	private UILabel _getExpLabel;
	public UILabel _goldCostLabel;
	private int _goldCost;
	// box object
	private GameObject _levelBoxObject;
	private GameObject _statBoxObject;
	private GameObject _burningExplainLabelObject;

	/// <summary>
	/// Holds whether the previous SetData ended at max level. SetData compares against it so the
	/// inventory blind update fires only on a change, and Init() clears it back to false.
	/// </summary>
	public bool isMaxLevel = false;

	public UILabel goldCostLabel
	{
		get { return _goldCostLabel; }
		set { _goldCostLabel = value; }
	}

	public int goldCost
	{
		get { return _goldCost; }
	}

	public GameObject statBoxObject
	{
		get { return _statBoxObject; }
	}

	/// <summary>
	/// Finds and caches each child component or object the first time only, with paths relative to
	/// obj, and then resets isMaxLevel. A missing child makes Find return null, so the chained
	/// GetComponent or gameObject access fails.
	/// </summary>
	public void Init(GameObject obj)
	{
		if (_baseLevelLabel == null)
		{
			_baseLevelLabel = obj.transform.Find("LevelBox/Before/BaseLevelLabel").GetComponent<UILabel>();
		}

		if (_resultLevelLabel == null)
		{
			_resultLevelLabel = obj.transform.Find("LevelBox/After/ResultLevelLabel").GetComponent<UILabel>();
		}

		if (_nextExpLabel == null)
		{
			_nextExpLabel = obj.transform.Find("LevelBox/NextExpLabel").GetComponent<UILabel>();
		}

		if (_nextExpTitleLabel == null)
		{
			_nextExpTitleLabel = obj.transform.Find("LevelBox/NextExpLabelTitle").GetComponent<UILabel>();
		}

		if (_getExpLabel == null)
		{
			_getExpLabel = obj.transform.Find("LevelBox/GetExtBox/LabelGetExp").GetComponent<UILabel>();
		}

		if (_expSlider == null)
		{
			_expSlider = obj.transform.Find("LevelBox/ExpGauge").GetComponent<UISlider>();
		}

		if (_itemTableList == null)
		{
			_itemTableList = TableManager.instance.GetTable<ItemTableList>();
		}

		if (_levelBoxObject == null)
		{
			_levelBoxObject = obj.transform.Find("LevelBox").gameObject;
		}
		if (_statBoxObject == null)
		{
			_statBoxObject = obj.transform.Find("StatBox").gameObject;
		}
		if (_burningExplainLabelObject == null)
		{
			_burningExplainLabelObject = obj.transform.Find("Label").gameObject;
		}
		Init();
	}

	public void Init()
	{
		isMaxLevel = false;
	}

	StringBuilder cachedString = new StringBuilder();
	
	/// <summary>
	/// Recomputes the whole preview from the base item and the optional card list. The per-card
	/// loop sums exp, gold and burning changes, the level loop turns the exp total into a result
	/// level, and then the gauge, labels, max-level flag and stat box are updated in that order.
	/// </summary>
	public void SetData(EquipData baseData, List<EquipData> expCardList = null)
	{
		// With no base item, the labels are zeroed and all three boxes are hidden. The method
		// returns early, so the gauge, the level text and isMaxLevel keep their previous values.
		if (baseData == null)
		{
			_nextExpLabel.text = "0";
			_resultLevelLabel.text = string.Empty;
			_goldCostLabel.text = "0";
			_getExpLabel.text = "0";
			_statBoxObject.SetActive(false);
			_levelBoxObject.SetActive(false);
			_burningExplainLabelObject.SetActive(false);
			return;
		}

		_statBoxObject.SetActive(true);
		_burningExplainLabelObject.SetActive(false);
		_levelBoxObject.SetActive(false);
		// A max-level item that still has options left to burn shows the burning explanation
		// instead of the level box.
		if (baseData.IsMaxLevel() && !baseData.IsMaxBurningOptionAll())
		{
			_burningExplainLabelObject.SetActive(true);
		}
		else
		{
			_levelBoxObject.SetActive(true);
		}

		StaticFunction.LevelToString(_baseLevelLabel, baseData);

		var resultExp = 0;
		var repExp = 0.0f;
		var resultLevel = 0;
		_goldCost = 0;

		// temp json equip data for burning calculation
		EquipData tempEquipData = new EquipData(baseData.equipmentId);
		tempEquipData.grade = baseData.grade;
		tempEquipData.rarity = baseData.rarity;
		tempEquipData._equipOptions = new List<JsonEquipOptions>();
		for (int i = 0; i < baseData._equipOptions.Count; i++)
		{
			if (baseData._equipOptions[i] != null)
			{
				JsonEquipOptions nEquipData = new JsonEquipOptions();
				nEquipData.OptionId = baseData._equipOptions[i].OptionId;
				nEquipData.OptionValue = baseData._equipOptions[i].OptionValue;
				nEquipData.Burning = baseData._equipOptions[i].Burning;
				nEquipData.BurningValue = baseData._equipOptions[i].BurningValue;

				tempEquipData._equipOptions.Add(nEquipData);
			}
			else
			{
				tempEquipData._equipOptions.Add(null);
			}
		}
		tempEquipData._legendaryOption = baseData._legendaryOption;
		// temp json equip data for burning calculation end

		if (expCardList == null || expCardList.Count == 0)
		{
			_nextExpLabel.text = "0";
			_resultLevelLabel.text = string.Empty;
			_goldCostLabel.text = "0";
			resultLevel = baseData.level;
			if (baseData.IsMaxLevel())
			{
				repExp = 1.0f;
				_nextExpLabel.gameObject.SetActive(false);
				_nextExpTitleLabel.gameObject.SetActive(false);
			}
			else
			{
				_nextExpLabel.gameObject.SetActive(true);
				_nextExpTitleLabel.gameObject.SetActive(true);
				_nextExpLabel.text = (baseData.GetSumExp(baseData.level) - baseData.exp).ToString();
				if (baseData.level > 1)
					repExp = (float)(baseData.exp - baseData.GetSumExp(baseData.level - 1)) / (float)(baseData.GetNextExp(baseData.level));
				else
					repExp = (float)(baseData.exp) / (float)(baseData.GetNextExp(baseData.level));
			}
		}
		else
		{
			for (int i = 0; i < expCardList.Count; i++)
			{
				resultExp += GetExp(expCardList[i], expCardList[i].level, baseData.equipBaseTable);
				// Every card adds the same cost, looked up with the base item's current level and
				// rarity, so three cards cost three times one card's cost.
				_goldCost += TableManager.instance.GetTable<GoldCostTable>().GetLevelUpGoldCost(baseData.level, baseData.rarity);

				//temp json equip data for burning calculation
				for(int j = 0; j < tempEquipData._equipOptions.Count; j++)
				{
					for(int burnIndex = 0; burnIndex < expCardList[i]._equipOptions.Count; burnIndex++)
					{
						// A null option slot in the copy is skipped before OptionId is read.
						if(tempEquipData._equipOptions[j] != null && tempEquipData._equipOptions[j].OptionId == expCardList[i]._equipOptions[burnIndex].OptionId)
						{
							if(expCardList[i]._equipOptions[burnIndex].Burning == false)
							{
								// Skips only this card option and moves on to the card's next
								// option.
								continue;
							}
							
							if(ItemOptionTable.IsStatOption(tempEquipData._equipOptions[j].OptionId))
							{
								var table = TableManager.instance.GetTable<ItemTableList>().GetItemOption(tempEquipData._equipOptions[j].OptionId);
								if(table == null)
								{
									continue;
								}									
								
								// The table values are strings parsed with the invariant culture.
								// The cap keeps OptionValue plus BurningValue at or below
								// burningMaxValue. Example: max 50, OptionValue 42, BurningValue 6
								// and growStep 3 gives 9, which is cut to 8.
								tempEquipData._equipOptions[j].BurningValue += float.Parse(table.growStep, System.Globalization.CultureInfo.InvariantCulture);
								var maxAvailableValue = float.Parse(table.burningMaxValue, System.Globalization.CultureInfo.InvariantCulture) - tempEquipData._equipOptions[j].OptionValue;
								if(tempEquipData._equipOptions[j].BurningValue > maxAvailableValue)
								{
									tempEquipData._equipOptions[j].BurningValue = maxAvailableValue;
								}
								
								tempEquipData._equipOptions[j].Burning = true;
							}
							else if(ItemOptionTable.IsSkillOption(tempEquipData._equipOptions[j].OptionId))
							{
								var table = TableManager.instance.GetTable<SkillOptionTable>().GetSkillOptionData(tempEquipData._equipOptions[j].OptionId);
								if(table == null)
								{
									continue;
								}
								
								
								tempEquipData._equipOptions[j].BurningValue += table.growStep;
								var maxAvailableValue = table.burningMaxValue - tempEquipData._equipOptions[j].OptionValue;
								if(tempEquipData._equipOptions[j].BurningValue > maxAvailableValue)
								{
									tempEquipData._equipOptions[j].BurningValue = maxAvailableValue;
								}
								
								tempEquipData._equipOptions[j].Burning = true;
							}
						}
					}
				}
				//temp json equip data for burning calculation end
			}

			resultLevel = baseData.level;
			var sumExp = resultExp + baseData.exp;
			var needExp = 0;
			// Climbs levels while the total exp reaches GetSumExp of the current level, stopping
			// at the max level. Example: level 3, exp 250 and cards worth 200 give sumExp 450. If
			// GetSumExp(3) is 400 and GetSumExp(4) is 600, the result is level 4 with 150 still
			// needed.
			while (true)
			{
				if (baseData.GetMaxLevel() == resultLevel)
				{
					break;
				}
				needExp = baseData.GetSumExp(resultLevel);
				if (sumExp < needExp)
				{
					break;
				}
				++resultLevel;
			}

			if (baseData.GetMaxLevel() <= resultLevel)
			{
				_nextExpLabel.text = "0";
				repExp = 1.0f;
				_nextExpLabel.gameObject.SetActive(false);
				_nextExpTitleLabel.gameObject.SetActive(false);
			}
			else
			{
				_nextExpLabel.gameObject.SetActive(true);
				_nextExpTitleLabel.gameObject.SetActive(true);
				_nextExpLabel.text = (baseData.GetSumExp(resultLevel) - sumExp).ToString();
				if (resultLevel > 1)
					repExp = (float)(sumExp - baseData.GetSumExp(resultLevel - 1)) / (float)(baseData.GetNextExp(resultLevel));
				else
					repExp = (float)(sumExp) / (float)(baseData.GetNextExp(resultLevel));
			}
		}

		// Any fill ratio that is not positive shows as an empty gauge.
		if (repExp > 0.0f)
		{
			_expSlider.value = repExp;
		}
		else
		{
			_expSlider.value = 0;
		}

		_getExpLabel.text = resultExp.ToString();
		_goldCostLabel.text = string.Format("{0:N0}", _goldCost);

		var levelstring = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Lv"), resultLevel);
		if (baseData.GetMaxLevel() <= resultLevel)
		{
			levelstring = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Max");
			// The window lookup and inventory refresh run only when the max-level state flips. A
			// repeated call with the same state leaves the inventory untouched.
			if (isMaxLevel == false)
			{
				isMaxLevel = true;
				var levelUpWindow = WindowManager.instance.PeekWindow<WindowLevelUp>();
				levelUpWindow.equipInventoryBox.UpdateListItemForBlind(true);
			}
		}
		else
		{
			if (isMaxLevel == true)
			{
				isMaxLevel = false;
				var levelUpWindow = WindowManager.instance.PeekWindow<WindowLevelUp>();
				levelUpWindow.equipInventoryBox.UpdateListItemForBlind(false);
			}
		}
		_resultLevelLabel.text = levelstring;

		// A max-level item with every burning option maxed has nothing to preview, so the stat box
		// is not updated.
		if (baseData.IsMaxLevel() && baseData.IsMaxBurningOptionAll())
			return;

		tempEquipData.level = resultLevel;
		UIHelper.instance.UpdateEquipStatInfo(_statBoxObject, baseData, tempEquipData);
	}

	/// <summary>
	/// Counts the matches between the base item and the material: same slot type, and same element
	/// as long as the base element is not VOID. Two matches return the dual bonus setting, one
	/// returns the parts bonus, and none returns 1.0.
	/// </summary>
	public static float GetExpBonusRatio(EquipBaseTable baseEquipBaseTable, EquipBaseTable expEquipBaseTable)
	{
		int count = 0;

		if (baseEquipBaseTable.equipSlotType == expEquipBaseTable.equipSlotType)
		{
			count += 1;
		}

		if (baseEquipBaseTable.elementalType != ElementalType.VOID && baseEquipBaseTable.elementalType == expEquipBaseTable.elementalType)
		{
			count += 1;
		}

		if (count == 2)
		{
			return TableManager.instance.GetTable<GeneralSetting>().Equip_Levelup_ExpBonus_Dual;
		}
		else if (count == 1)
		{
			return TableManager.instance.GetTable<GeneralSetting>().Equip_Levelup_ExpBonus_Parts;
		}
		return 1.0f;
	}
	
	/// <summary>
	/// The result is (supplyExp + level and rarity bonus) × ratio, truncated by the int cast.
	/// Example: 100 + 20 at ratio 1.5 gives 180.
	/// </summary>
	private int GetExp(EquipData equipData, int level, EquipBaseTable baseEquipBaseTable)
	{
		float expRatio = GetExpBonusRatio(baseEquipBaseTable, equipData.equipBaseTable);
		var tableEquip = _itemTableList.GetEquipBase(equipData.equipmentId);
		var itemExpBonus = 0;
		itemExpBonus = _itemTableList.GetSupplyExpBonus(level, equipData.rarity);
		return (int)((tableEquip.supplyExp + itemExpBonus) * expRatio);
	}
}
