/*
 * Fills one accessory's detail panel in the inventory: icon, name, up to four fixed options, a
 * legendary option and a random option list. Child components are found lazily by path and cached,
 * and the sell and equip buttons may be absent, in which case their getters return null.
 * SetOptionInfo is the entry point. It stores the data and points the sell button's first click
 * delegate at that data. It then refreshes the icon, name and option labels, hides the random
 * option box and fills its grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class inventoryDiffAccessoryItem : MonoBehaviour
{
	private const int FIXOPTION_COUNT = 4;
	private UILabel _accessoryNameLabel = null;
	private UILabel[] _fixOptionLabel = null;
	private UILabel[] _fixOptionValueLabel = null;
	private UILabel _setNameLabel = null;
	private UILabel _legendaryOptionLabel = null;
	private UIButton _uiSellButton = null;
	private UIButton _uiEquipButton = null;
	private UIButton _uiEquipClearButton = null;
	private UI_CheckBoxGroup _uiAccSlotGroupButton = null;
	private UIEquipIcon _uiEquipIcon = null;
	private GameObject _randomOptionObj = null;
	private UIGrid _randomOptionGrid = null;
	private GameObject _randomOptionPrefab = null;
	private UIButton _optionInfoButton = null;
	
	public UILabel accessoryNameLabel
	{
		get
		{
			if(_accessoryNameLabel == null)
			{
				_accessoryNameLabel = transform.Find("ItemName").GetComponent<UILabel>();
			}
			return _accessoryNameLabel;
		}
	}
	
	public UILabel[]	fixOptionLabel
	{
		get
		{
			if(_fixOptionLabel == null)
			{
				_fixOptionLabel = new UILabel[FIXOPTION_COUNT];
				for(int i = 0; i < FIXOPTION_COUNT; ++i)
				{
					// The shared builder is cleared before each path is formatted. The paths are
					// 1-based (FixOption1 to FixOption4) while the array is 0-based.
					cachedString.Remove(0, cachedString.Length);
					cachedString.AppendFormat("StatusBox/FixOption{0}", i + 1);
					
					_fixOptionLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
				}
			}
			return _fixOptionLabel;
		}
	}
	
	public UILabel[]	fixOptionValueLabel
	{
		get
		{
			if(_fixOptionValueLabel == null)
			{
				_fixOptionValueLabel = new UILabel[FIXOPTION_COUNT];
				for(int i = 0; i < FIXOPTION_COUNT; ++i)
				{
					cachedString.Remove(0, cachedString.Length);
					cachedString.AppendFormat("StatusBox/FixOption{0}/Value", i + 1);
					_fixOptionValueLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
				}
			}
			return _fixOptionValueLabel;
		}
	}
	
	public UILabel	setNameLabel
	{
		get
		{
			if(_setNameLabel == null)
			{
				_setNameLabel = transform.Find("StatusBox/SetOptionBox/SetName").GetComponent<UILabel>();
			}
			return _setNameLabel;
		}
	}
	
	public UILabel  legendaryOptionLabel
	{
		get
		{
			if(_legendaryOptionLabel == null)
			{
				_legendaryOptionLabel = transform.Find("StatusBox/SetOptionBox/Option1").GetComponent<UILabel>();
			}
			return _legendaryOptionLabel;
		}
	}
	
	public UIButton	uiSellButton
	{
		get
		{
			if(_uiSellButton == null)
			{
				// Unlike most getters here, this tolerates a missing child and then returns null.
				// Because the field stays null, the search is repeated on every access.
				Transform tr = transform.Find("BottomBtnBox/BtnSell");
				if(tr != null)
				{
					_uiSellButton = tr.GetComponent<UIButton>();
				}
			}
			
			return _uiSellButton;
		}
	}
	
	public UIButton	uiEquipButton
	{
		get
		{
			if(_uiEquipButton == null)
			{
				Transform tr = transform.Find("BottomBtnBox/BtnEquip");
				if(tr != null)
				{
					_uiEquipButton = tr.GetComponent<UIButton>();
				}
			}
			
			return _uiEquipButton;
		}
	}

	public UIButton	uiEquipClearButton
	{
		get
		{
			if(_uiEquipClearButton == null)
			{
				_uiEquipClearButton = transform.Find("BottomBtnBox/BtnEquipClear").GetComponent<UIButton>();
			}
			return _uiEquipClearButton;
		}
	}
	
	public UI_CheckBoxGroup uiAccSlotGroupButton
	{
		get
		{
			if(_uiAccSlotGroupButton == null)
			{
				_uiAccSlotGroupButton = transform.Find("AccSlotButton").GetComponent<UI_CheckBoxGroup>();
			}
			
			return _uiAccSlotGroupButton;
		}
	}
	
	public UIEquipIcon uiEquipIcon
	{
		get
		{
			if(_uiEquipIcon == null)
			{
				_uiEquipIcon = transform.Find("ItemBox/EquipIcon").GetComponent<UIEquipIcon>();
			}
			return _uiEquipIcon;
		}
	}
	
	public GameObject	randomOptionObj
	{
		get
		{
			if(_randomOptionObj == null)
			{
				_randomOptionObj = transform.Find("OptionInfoBox").gameObject;
			}
			return _randomOptionObj;
		}
	}
	
	public UIGrid		randomOptionGrid
	{
		get
		{
			if(_randomOptionGrid == null)
			{
				_randomOptionGrid = transform.Find("OptionInfoBox/OptionListBox").GetComponent<UIGrid>();
			}
			return _randomOptionGrid;
		}
	}
	
	public GameObject	randomOptionPrefab
	{
		get
		{
			if(_randomOptionPrefab == null)
			{
				// Loaded once and cached; this prefab is what the random option grid is filled
				// with.
				_randomOptionPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/RandomOption", "None");
			}
			return _randomOptionPrefab;
		}
	}
	
	public UIButton	optionInfoButton
	{
		get
		{
			if( _optionInfoButton == null )
			{
				_optionInfoButton = transform.Find("BtnOptionInfo/Icon").GetComponent<UIButton>();
			}
				
			return _optionInfoButton;
		}
	}
	
	private EquipData _accessoryData = null;
	
	public EquipData accessoryData
	{
		get{ return _accessoryData;}
	}
	
	/// <summary>
	/// Reused for child path building and as scratch space passed to
	/// StaticFunction.GetOptionString. Every user clears it or hands it on, so its contents are
	/// never relied on between calls.
	/// </summary>
	private System.Text.StringBuilder cachedString = new System.Text.StringBuilder();
	
	public void SetOptionInfo(EquipData data)
	{
		_accessoryData = data;
		
		if(uiSellButton != null)
		{
			// Rewrites the first parameter of the first registered delegate, so the sell click
			// acts on the accessory shown now. This assumes that delegate has at least one
			// parameter. With no delegates registered, nothing is changed.
			if(uiSellButton.onClick.Count > 0)
			{
				uiSellButton.onClick[0].parameters[0] = new EventDelegate.Parameter(_accessoryData);
			}
		}
		
		uiEquipIcon.UpdateEquipData(data, IconDisplayType.RARITY);
		
		string[] name_str = TableManager.instance.GetTable<String2Table>().GetItemStringData(data.equipBaseTable.nameStringId);
		// Only the first entry of the string data returned for the name id is displayed.
		accessoryNameLabel.SetTextTag(data.equipBaseTable.nameStringId + "(name)", name_str[0]);

		RefreshEquipOptionInfo(_accessoryData._equipOptions, _accessoryData.equipBaseTable.equipClass);
		RefreshLegendaryOptionInfo(_accessoryData._legendaryOption, _accessoryData.equipBaseTable.equipClass);
		
		randomOptionObj.SetActive(false);
		StaticFunction.SetRandomOptionInfo(data, randomOptionGrid, randomOptionPrefab);
	}
	
	void RefreshEquipOptionInfo(List<JsonEquipOptions> equipOptions, CharacterClassType classType)
	{
		// All four option and value labels are hidden first. The loop below reactivates only the
		// option labels it fills, and the value labels stay hidden in this method.
		for(int i = 0; i < FIXOPTION_COUNT; ++i)
		{
			fixOptionLabel[i].gameObject.SetActive(false);
			fixOptionValueLabel[i].gameObject.SetActive(false);
		}
		
		int option_count = 0;
		// Entries with OptionId 0 are skipped, and filled slots are packed from the top. For
		// example, ids [5, 0, 7] fill slots 0 and 1 and leave slots 2 and 3 hidden. Filling stops
		// once four slots are used.
		for(int i = 0; i < equipOptions.Count; ++i)
		{
			if(option_count == FIXOPTION_COUNT)
			{
				break;
			}
			
			if(equipOptions[i].OptionId == 0)
				continue;
			
			fixOptionLabel[option_count].SetTextTag("multiple combined: fixOption", StaticFunction.GetOptionString( cachedString, equipOptions[i].OptionId, equipOptions[i].OptionValue
					, classType, equipOptions[i].Burning, equipOptions[i].BurningValue, false, false));

			fixOptionLabel[option_count].gameObject.SetActive(true);
		
			option_count++;
		}
	}
	
	void RefreshLegendaryOptionInfo(JsonEquipOptions legendaryOption, CharacterClassType classType)
	{
		// The label is hidden first, so an OptionId of 0 leaves no legendary line from a
		// previously shown accessory.
		legendaryOptionLabel.gameObject.SetActive(false);
		if (legendaryOption.OptionId == 0)
			return;

		legendaryOptionLabel.SetTextTag("multiple combined: legendaryOption", StaticFunction.GetLegendaryOptionGroupString(legendaryOption.OptionId));
		legendaryOptionLabel.gameObject.SetActive(true);
	}
}
