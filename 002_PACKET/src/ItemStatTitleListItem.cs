/*
 * Drives one title row in an item stat list, which shows exactly one of eight title labels picked
 * by TITLE_TYPE. Each child label, button and symbol icon is looked up lazily by hierarchy path
 * and cached on first use. SetTitleType must run first: it stores the type, and SetTitlePos and
 * GetItemHeight read that type later. The option and random-option titles wire their info buttons
 * to OnShowOptionList and OnShowRandomOptionList. Those handlers reveal one shared info panel,
 * which is handed in through SetOptionListInfoObj or SetRandomOptionObj. Set titles grey or whiten
 * slot icons to mark which pieces are equipped.
 */
using UnityEngine;

public class ItemStatTitleListItem : MonoBehaviour
{
	public enum TITLE_TYPE 
	{
		OPTION = 0,
		OPTION_LIST,
		RANDOM_OPTION,
		SOKET,
		LEGEND,
		AVATAR_SET,
		EQUIP_SET,
		DESC,
	}
	
	/// <summary>
	/// Sizes of the two symbol icon arrays; the index range checks in SetEquipSymbolSpriteState and
	/// SetAvatarSymbolSpriteState use these bounds.
	/// </summary>
	private const int	AVATAR_SETSYMBOL_COUNT = 5;
	private const int	EQUIP_SETSYMBOL_COUNT = 7;

	// Option Title 처리	
	private UILabel		_optionTitleLabel = null;
	private UILabel		optionTitleLabel
	{
		get
		{
			if( _optionTitleLabel == null )
			{
				// The first access resolves the label and sets up its font only if it has no
				// TrueType font. It also registers the click handler by method name. The handler
				// is added only while the button's onClick list is empty, so repeated lookups or a
				// prefab that already carries a handler never produce duplicate callbacks.
				_optionTitleLabel = transform.Find("OptionTitle").GetComponent<UILabel>();
				
				if( _optionTitleLabel.trueTypeFont == null )
				{
					_optionTitleLabel.InitializeFont(false);	
				}
				
				UIButton uibtn = _optionTitleLabel.transform.Find("BtnOptionInfo/Icon").GetComponent<UIButton>();
				if(uibtn.onClick.Count == 0)
				{
					uibtn.onClick.Add(new EventDelegate(this, "OnShowOptionList"));
				}
			}
			
			return _optionTitleLabel;
		}
	}
	
	private GameObject		_optionListInfoObj = null;	
	/// <summary>
	/// The info button under the option title, shown or hidden by SetOptionListInfoObj depending on
	/// whether an info panel was supplied.
	/// </summary>
	private GameObject		optionListInfoObj
	{
		get
		{
			if( _optionListInfoObj == null )
			{
				_optionListInfoObj = transform.Find("OptionTitle/BtnOptionInfo").gameObject;	
			}

			return _optionListInfoObj ;
		}
	}
	
	// Option List Title 처리
	private UILabel		_optionListTitle = null;
	private UILabel		optionListTitle
	{
		get
		{
			if( _optionListTitle == null )
			{
				_optionListTitle = transform.Find("OptionListTitle").GetComponent<UILabel>();
				
				if( _optionListTitle.trueTypeFont == null )
				{
					_optionListTitle.InitializeFont(false);	
				}
			}
			
			return _optionListTitle;
		}
	}

	// Random Option Title 처리	
	private UILabel		_randomOptionTitleLabel = null;
	private UILabel		randomOptionTitleLabel
	{
		get
		{
			if( _randomOptionTitleLabel == null )
			{
				_randomOptionTitleLabel = transform.Find("RandomOptionTitle").GetComponent<UILabel>();
				
				if( _randomOptionTitleLabel.trueTypeFont == null )
				{
					_randomOptionTitleLabel.InitializeFont(false);	
				}
				
				// Same empty-list guard as the option title, so OnShowRandomOptionList is bound at
				// most once by this code.
				UIButton uibtn = _randomOptionTitleLabel.transform.Find("BtnOptionInfo/Icon").GetComponent<UIButton>();
				if(uibtn.onClick.Count == 0)
				{
					uibtn.onClick.Add(new EventDelegate(this, "OnShowRandomOptionList"));
				}
			}
			
			return _randomOptionTitleLabel;
		}
	}
	
	private GameObject		_randomOptionInfoObj = null;	
	/// <summary>
	/// The info button under the random option title, toggled by SetRandomOptionObj and forced off
	/// by DisableRandomOptionObj.
	/// </summary>
	private GameObject		randomOptionInfoObj
	{
		get
		{
			if( _randomOptionInfoObj == null )
			{
				_randomOptionInfoObj = transform.Find("RandomOptionTitle/BtnOptionInfo").gameObject;	
			}
			
			return _randomOptionInfoObj ;
		}
	}
	
	// Soket Title 처리	
	private UILabel		_socketTitleLabel = null;
	private UILabel		socketTitleLabel
	{
		get
		{
			if( _socketTitleLabel == null )
			{
				_socketTitleLabel = transform.Find("SocketTitle").GetComponent<UILabel>();
				
				if( _socketTitleLabel.trueTypeFont == null )
				{
					_socketTitleLabel.InitializeFont(false);	
				}
			}
			
			return _socketTitleLabel;
		}
	}

	// Legend Title 처리	
	private UILabel		_legendTitleLabel = null;
	private UILabel		legendTitleLabel
	{
		get
		{
			if( _legendTitleLabel == null )
			{
				_legendTitleLabel = transform.Find("LegendTitle").GetComponent<UILabel>();
				
				if( _legendTitleLabel.trueTypeFont == null )
				{
					_legendTitleLabel.InitializeFont(false);	
				}
			}
			
			return _legendTitleLabel;
		}
	}
	
	// Equip Title 처리
	private UILabel			_equipTitleLabel = null;
	private UILabel			equipTitleLabel
	{
		get
		{
			if( _equipTitleLabel == null )
			{
				_equipTitleLabel = transform.Find("EquipTitle").GetComponent<UILabel>();
				
				if( _equipTitleLabel.trueTypeFont == null )
				{
					_equipTitleLabel.InitializeFont(false);	
				}
			}
			
			return _equipTitleLabel;
		}
	}
	
	private UISprite[]		_equipSymbolSpriteIcon = null;
	private UISprite[]		equipSymbolSpriteIcon
	{
		get
		{
			if( _equipSymbolSpriteIcon == null )
			{
				// Slot order is fixed by the child paths below. Index 0 is the helmet and index 6
				// is the sub weapon, so callers of SetEquipSymbolSpriteState must use the same
				// order.
				_equipSymbolSpriteIcon = new UISprite[EQUIP_SETSYMBOL_COUNT];
				_equipSymbolSpriteIcon[0] = transform.Find("EquipTitle/SymbolBox/Helmet/Icon").GetComponent<UISprite>();
				_equipSymbolSpriteIcon[1] = transform.Find("EquipTitle/SymbolBox/Armor/Icon").GetComponent<UISprite>();
				_equipSymbolSpriteIcon[2] = transform.Find("EquipTitle/SymbolBox/Pants/Icon").GetComponent<UISprite>();
				_equipSymbolSpriteIcon[3] = transform.Find("EquipTitle/SymbolBox/Glove/Icon").GetComponent<UISprite>();
				_equipSymbolSpriteIcon[4] = transform.Find("EquipTitle/SymbolBox/Boots/Icon").GetComponent<UISprite>();
				_equipSymbolSpriteIcon[5] = transform.Find("EquipTitle/SymbolBox/MainWeapon/Icon").GetComponent<UISprite>();
				_equipSymbolSpriteIcon[6] = transform.Find("EquipTitle/SymbolBox/SubWeapon/Icon").GetComponent<UISprite>();
			}
			return _equipSymbolSpriteIcon;
		}
	}
	
	private UILabel		_avatarTitleLabel = null;
	private UILabel		avatarTitleLabel
	{
		get
		{
			if( _avatarTitleLabel == null )
			{
				_avatarTitleLabel = transform.Find("AvatarTitle").GetComponent<UILabel>();
				
				if( _avatarTitleLabel.trueTypeFont == null )
				{
					_avatarTitleLabel.InitializeFont(false);	
				}
			}
			
			return _avatarTitleLabel;
		}
	}
	
	private UISprite[]		_avatarSymbolSpriteIcon = null;
	private UISprite[]		avatarSymbolSpriteIcon
	{
		get
		{
			if( _avatarSymbolSpriteIcon == null )
			{
				// Index order: hat, dress, deco weapon, wing, tail; SetAvatarSymbolSpriteState
				// indexes into this order.
				_avatarSymbolSpriteIcon = new UISprite[AVATAR_SETSYMBOL_COUNT];
				_avatarSymbolSpriteIcon[0] = transform.Find("AvatarTitle/SymbolBox/Hat/Icon").GetComponent<UISprite>();
				_avatarSymbolSpriteIcon[1] = transform.Find("AvatarTitle/SymbolBox/Dress/Icon").GetComponent<UISprite>();
				_avatarSymbolSpriteIcon[2] = transform.Find("AvatarTitle/SymbolBox/DecoWeapon/Icon").GetComponent<UISprite>();
				_avatarSymbolSpriteIcon[3] = transform.Find("AvatarTitle/SymbolBox/Wing/Icon").GetComponent<UISprite>();
				_avatarSymbolSpriteIcon[4] = transform.Find("AvatarTitle/SymbolBox/Tail/Icon").GetComponent<UISprite>();
			}
			return _avatarSymbolSpriteIcon;
		}
	}	

	// Desc Title 처리	
	private UILabel		_descTitleLabel = null;
	private UILabel		descTitleLabel
	{
		get
		{
			if( _descTitleLabel == null )
			{
				_descTitleLabel = transform.Find("DescTitle").GetComponent<UILabel>();
				
				if( _descTitleLabel.trueTypeFont == null )
				{
					_descTitleLabel.InitializeFont(false);	
				}
			}
			
			return _descTitleLabel;
		}
	}
	
	private Transform	_backGroundTrans = null;
	private Transform	backGroundTrans
	{
		get
		{
			if( _backGroundTrans == null )
			{
				_backGroundTrans = transform.Find("BackGround");
			}
			
			return _backGroundTrans;
		}
	}
	
	/// <summary>
	/// Until SetTitleType runs, this holds the enum default OPTION. SetTitlePos and GetItemHeight
	/// would then act on the option title.
	/// </summary>
	private TITLE_TYPE		_type;
	/// <summary>
	/// One panel reference shared by both info buttons. Whichever of SetOptionListInfoObj or
	/// SetRandomOptionObj ran last decides the panel that either handler opens.
	/// </summary>
	private GameObject		_optionInfoObj = null;
		
	public void OnShowOptionList()
	{
		// With no panel supplied the click does nothing. When a panel exists, its TitleLabel child
		// is retitled, if present, before the panel is activated.
		if(_optionInfoObj == null)
			return;
		
		Transform tr = _optionInfoObj.transform.Find("TitleLabel");
		if(tr != null)
		{
			tr.GetComponent<UILabel>().SetTextByLocalizedString("GameUI_WindowCharacterEquip_RandomOptionlInfo");
		}
		
		_optionInfoObj.SetActive(true);
	}
	
	public void OnShowRandomOptionList()
	{
		if(_optionInfoObj == null)
			return;
		
		Transform tr = _optionInfoObj.transform.Find("TitleLabel");
		if(tr != null)
		{
			tr.GetComponent<UILabel>().SetTextByLocalizedString("GameUI_WindowCharacterEquip_RandomOptionList");
		}
		
		_optionInfoObj.SetActive(true);
	}
	
	/// <summary>
	/// Passing null, the default, clears the shared panel and hides the option info button. Because
	/// the field is shared, this also makes the random-option handler do nothing.
	/// </summary>
	public void SetOptionListInfoObj( GameObject obj = null )
	{
		_optionInfoObj = obj;
		optionListInfoObj.SetActive(_optionInfoObj != null);
	}
	
	public void SetRandomOptionObj( GameObject obj = null )
	{
		_optionInfoObj = obj;
		randomOptionInfoObj.SetActive(_optionInfoObj != null);
	}
	
	/// <summary>
	/// Hides the button only and leaves the shared panel reference as it was.
	/// </summary>
	public void DisableRandomOptionObj()
	{
		randomOptionInfoObj.SetActive(false);
	}	
	
	public void SetEquipSymbolSpriteState( int index, bool isEquip)
	{
		// Out-of-range indices are ignored silently. Otherwise, equipped slots are drawn white and
		// unequipped slots grey.
		if( index < 0 || index >= EQUIP_SETSYMBOL_COUNT )
		{
			return;
		}
		
		equipSymbolSpriteIcon[index].color = (isEquip==false) ? Color.gray : Color.white;
	}
	
	public void SetAvatarSymbolSpriteState( int index, bool isEquip)
	{
		if( index < 0 || index >= AVATAR_SETSYMBOL_COUNT )
		{
			return;
		}
		
		avatarSymbolSpriteIcon[index].color = (isEquip==false) ? Color.gray : Color.white;
	}
	
	public void	SetTitlePos( int widthSize)
	{
		// A width of zero leaves all positions untouched.
		if( widthSize == 0 )
		{
			return;
		}
		
		// The background lands at -(widthSize/2) in integer division, and the active label sits 15
		// units to its right. Example: widthSize 400 gives x = 185, background at -200, label at
		// -185. An odd width such as 401 gives the same result, because 401/2 = 200.
		int x = (widthSize/2)-15;
		backGroundTrans.localPosition = new Vector3(-(x+15), 0.0f);
		
		// Only the label matching the stored type is moved, so the type has to be set before this
		// call.
		switch(_type)
		{
			case TITLE_TYPE.OPTION:
				optionTitleLabel.transform.localPosition = new Vector3(-x, 0.0f);
				break;
			case TITLE_TYPE.OPTION_LIST:
				optionListTitle.transform.localPosition = new Vector3(-x, 0.0f);
				break;
			case TITLE_TYPE.RANDOM_OPTION:
				randomOptionTitleLabel.transform.localPosition = new Vector3(-x, 0.0f);
				break;			
			case TITLE_TYPE.SOKET:
				socketTitleLabel.transform.localPosition = new Vector3(-x, 0.0f);
				break;
			case TITLE_TYPE.LEGEND:
				legendTitleLabel.transform.localPosition = new Vector3(-x, 0.0f);
				break;
			case TITLE_TYPE.AVATAR_SET:
				avatarTitleLabel.transform.localPosition = new Vector3(-x, 0.0f);
				break;
			case TITLE_TYPE.EQUIP_SET:
				equipTitleLabel.transform.localPosition = new Vector3(-x, 0.0f);
				break;
			case TITLE_TYPE.DESC:
				descTitleLabel.transform.localPosition = new Vector3(-x, 0.0f);
				break;			
		}
	}
	
	public void	SetTitleType( TITLE_TYPE type, string value = null)
	{
		// Every label getter runs here, so the first call also resolves all eight labels and wires
		// both info buttons. All labels are hidden first, which leaves exactly one visible after
		// the switch.
		_type = type;
		optionTitleLabel.gameObject.SetActive(false);
		optionListTitle.gameObject.SetActive(false);
		randomOptionTitleLabel.gameObject.SetActive(false);
		socketTitleLabel.gameObject.SetActive(false);
		legendTitleLabel.gameObject.SetActive(false);
		avatarTitleLabel.gameObject.SetActive(false);
		equipTitleLabel.gameObject.SetActive(false);
		descTitleLabel.gameObject.SetActive(false);

		switch(type)
		{
			case TITLE_TYPE.OPTION:
				optionTitleLabel.gameObject.SetActive(true);
				break;
				
			case TITLE_TYPE.OPTION_LIST:
				optionListTitle.gameObject.SetActive(true);
				// For OPTION_LIST, value is an argument inserted into a fixed localized title. For
				// AVATAR_SET and EQUIP_SET, value is the localization key itself. The other types
				// ignore value, and null leaves the existing text unchanged.
				if(value != null)
				{
					optionListTitle.SetTextByLocalizedString("GameUI_Common_RandomOptionListTitle", value);
				}
				break;
			
			case TITLE_TYPE.RANDOM_OPTION:
				randomOptionTitleLabel.gameObject.SetActive(true);
				break;
			
			case TITLE_TYPE.SOKET:
				socketTitleLabel.gameObject.SetActive(true);
				break;
				
			case TITLE_TYPE.LEGEND:
				legendTitleLabel.gameObject.SetActive(true);
				break;
				
			case TITLE_TYPE.AVATAR_SET:
				avatarTitleLabel.gameObject.SetActive(true);
				if(value != null)
				{
					avatarTitleLabel.SetTextByLocalizedString(value);
				}
				break;
				
			case TITLE_TYPE.EQUIP_SET:	
				equipTitleLabel.gameObject.SetActive(true);
				if(value != null)
				{
					equipTitleLabel.SetTextByLocalizedString(value);
				}
				break;
				
			case TITLE_TYPE.DESC:
				descTitleLabel.gameObject.SetActive(true);
				break;
		}
	}
	
	public int	 GetItemHeight ()
	{
		// Reports the height of the label for the stored type. The trailing 0 is reached only for
		// an integer cast to TITLE_TYPE outside the eight named values.
		switch(_type)
		{
			case TITLE_TYPE.OPTION:
				return optionTitleLabel.height;
			
			case TITLE_TYPE.OPTION_LIST:
				return optionListTitle.height;
			
			case TITLE_TYPE.RANDOM_OPTION:
				return randomOptionTitleLabel.height;
			
			case TITLE_TYPE.SOKET:
				return socketTitleLabel.height;
			
			case TITLE_TYPE.LEGEND:
				return legendTitleLabel.height;
			
			case TITLE_TYPE.AVATAR_SET:
				return avatarTitleLabel.height;
			
			case TITLE_TYPE.EQUIP_SET:
				return equipTitleLabel.height;
			
			case TITLE_TYPE.DESC:
				return descTitleLabel.height;	
		}
		
		return 0;
	}
}
