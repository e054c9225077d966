/*
 * Shows an avatar item as a two-sided card: the front has the frame, name, description, class and
 * a rotating 3D preview, and the back has fixed options and the set bonus. Awake caches the
 * back-side widgets by fixed child paths and adds a button that flips the card. UpdateAvatarData
 * fills the front, calls SetBackStatInfo, and then replaces the card's ItemUiRenderer, which calls
 * SetItemTexture with its texture. OnEnable, OnDisable and OnDestroy pass activation and teardown
 * on to ItemUiRenderer.manager, so the preview follows the card's lifetime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class UIAvatarCard : MonoBehaviour
{
	public UITexture frameTexture;
	public UILabel descLabel;
	public UILabel nameLabel;
	public UILabel equipClassLabel;
		
	/// <summary>
	/// Set by UpdateAvatarData and read by SetBackStatInfo, which has to run after it is assigned.
	/// </summary>
	AvatarData _avatarData;
	ItemUiRenderer _itemUiRenderer;
	GameObject _frontObject;
	GameObject _backObject;
	UILabel _itemNameLabel;
	UITexture _illustFrameTexture;
	/// <summary>
	/// Sized in Awake to three fixed options, four set options with their value labels, and five
	/// set-part symbols each for the on and off states.
	/// </summary>
	UILabel[] _fixOptionLabel;
	UILabel _setNameLabel;
	UILabel[] _setOptionLabel;
	UILabel[] _setOptionSetLabel;
	UISprite[] _setSymbolSpriteOn;
	UISprite[] _setSymbolSpriteOff;
	/// <summary>
	/// Reused to build child paths in Awake and handed to GetOptionString as a scratch buffer.
	/// </summary>
	StringBuilder cachedString = new StringBuilder();

	public AvatarData GetAvatarData()
	{
		return _avatarData;
	}

	/// <summary>
	/// Relies on Awake having cached the back-side widgets, because SetBackStatInfo writes to them.
	/// </summary>
	public void UpdateAvatarData(AvatarData data)
	{
		_avatarData = data;

		AvatarTable avatarTable = data.avatarTable;

		// init UI
		string frameTextourRank = string.Format("illust_frame_avatar_{0}", avatarTable.equipRank);
		this.frameTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/UITextures/ItemFrameImg/{0}", frameTextourRank));

		// The returned array holds the name at index 0 and the description at index 1.
		string[] config = TableManager.instance.GetTable<String2Table>().GetItemStringData(avatarTable.nameStringId);
		this.nameLabel.SetTextTag(avatarTable.nameStringId + "(name)", config[0]);
		this.descLabel.SetTextTag(avatarTable.nameStringId + "(desc)", config[1]);
		
		equipClassLabel.CharacterClassToString(avatarTable.equipClass);

		// back
		SetBackStatInfo();

		// render item texture
		UITexture itemTexture = transform.Find("Front/Preview/Texture").GetComponent<UITexture>();
		// The widget size is multiplied by the parent's scale so the render target matches the
		// drawn size; a 200 by 200 widget under scale 0.9 gives 180 by 180.
		Vector2 size = new Vector2(itemTexture.width * transform.parent.localScale.x, itemTexture.height * transform.parent.localScale.y );

		// The old renderer is destroyed first so it leaves the manager's list; index 0 puts every
		// avatar card's rig at the same x offset.
		if (_itemUiRenderer != null)
		{
			ItemUiRenderer.manager.Destroy(_itemUiRenderer);
		}

		_itemUiRenderer = ItemUiRenderer.manager.CreateRenderer(this, data, size, 0);
	}

	/// <summary>
	/// The preview texture is looked up by path on each call, and this may run twice per renderer:
	/// once right away and once after an async load.
	/// </summary>
	public void SetItemTexture(RenderTexture renderTexture)
	{
		UITexture itemTexture = transform.Find("Front/Preview/Texture").GetComponent<UITexture>();
		itemTexture.mainTexture = renderTexture;
	}

	/// <summary>
	/// A request to activate does nothing unless this card's renderer is the newest one the manager
	/// created.
	/// </summary>
	public	void ActivateItemUiRenderer(bool active)
	{
		ItemUiRenderer.manager.Activate(_itemUiRenderer, active);
	}

	public	void DestroyItemUiRenderer()
	{
		ItemUiRenderer.manager.Destroy(_itemUiRenderer);
		_itemUiRenderer = null;
	}

	void OnEnable()
	{
		ActivateItemUiRenderer(true);
	}
	void OnDisable()
	{
		ActivateItemUiRenderer(false);
	}
	void OnDestroy()
	{
		DestroyItemUiRenderer();
	}

	/// <summary>
	/// Reuses the hold-button component or adds one, then overwrites the delegate's first parameter
	/// with this card's GameObject, so func must take at least one parameter.
	/// </summary>
	public void AddClickEvent( EventDelegate func )
	{
		UI_ButtonOnOffDelayByHold btnControl = this.gameObject.GetComponent<UI_ButtonOnOffDelayByHold>();
		if( btnControl == null )
		{
			btnControl = this.gameObject.AddComponent<UI_ButtonOnOffDelayByHold>();
		}

		ObjectState state = new ObjectState();
		state.Type = ObjectType.Event;
		state.onEvent = func;
		state.onEvent.parameters[ 0 ] = new EventDelegate.Parameter( this.gameObject );

		btnControl.AddObjectListByClick( state );
	}
	/// <summary>
	/// Routes a hold on this card to OnHoldBtn, passing the card's GameObject.
	/// </summary>
	public void AddHoldEvent()
	{
		UI_ButtonOnOffDelayByHold btnControl = this.gameObject.GetComponent<UI_ButtonOnOffDelayByHold>();
		if( btnControl == null )
		{
			btnControl = this.gameObject.AddComponent<UI_ButtonOnOffDelayByHold>();
		}

		ObjectState state = new ObjectState();
		state.Type = ObjectType.Event;
		state.onEvent = new EventDelegate(this, "OnHoldBtn");
		state.onEvent.parameters[ 0 ] = new EventDelegate.Parameter( this.gameObject );

		btnControl.AddObjectListByHold( state );
	}

	/// <summary>
	/// Does nothing while a tutorial widget is active; otherwise it opens WindowEquipInfo with the
	/// data of the UIEquipCard found on obj.
	/// </summary>
	void OnHoldBtn(GameObject obj)
	{
		if (GameManager.instance.IsTutorialWidgetActive())
		{
			return;
		}

		if (obj == null)
		{
			GLog.Debug.Log("OnHoldBtn obj is null");
			return;
		}

		UIEquipCard equipCard = obj.GetComponent<UIEquipCard>();
		if (equipCard == null)
		{
			GLog.Debug.Log("OnHoldBtn obj has no UIEquipCard");
			return;
		}

		WindowEquipInfo windowEquipInfo = WindowManager.instance.GetWindow<WindowEquipInfo>();
		windowEquipInfo.Init(equipCard.GetEquipData());
		windowEquipInfo.SetWindowActive(true);
	}

	/// <summary>
	/// Flips between the front and back only while UIHelper reports isPlayingDirecting as true.
	/// </summary>
	public void OnClickAvatarCard()
	{
		if (!UIHelper.instance.isPlayingDirecting)
		{
			return;
		}

		if (_frontObject.activeSelf)
		{
			_frontObject.SetActive(false);
			_backObject.SetActive(true);
		}
		else
		{
			_frontObject.SetActive(true);
			_backObject.SetActive(false);
		}
	}
	public void ToFront()
	{
		_frontObject.SetActive(true);
		_backObject.SetActive(false);
	}

	private void Awake()
	{
		_frontObject = transform.Find("Front").gameObject;
		_backObject = transform.Find("Back").gameObject;
		_itemNameLabel = transform.Find("Back/ItemName").GetComponent<UILabel>();
		_illustFrameTexture = transform.Find("Back/IllustFrame").GetComponent<UITexture>();
		_fixOptionLabel = new UILabel[3];
		for (int i = 0; i < 3; i++)
		{
			// The builder is cleared before each format so only the current path is in it.
			cachedString.Remove(0, cachedString.Length);
			cachedString.AppendFormat("Back/OptionBox/FixOption{0}", i + 1);
			_fixOptionLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
		}
		_setNameLabel = transform.Find("Back/SetOptionBox/SetName").GetComponent<UILabel>();
		_setOptionLabel = new UILabel[4];
		for (int i = 0; i < 4; i++)
		{
			cachedString.Remove(0, cachedString.Length);
			cachedString.AppendFormat("Back/SetOptionBox/Option{0}", i + 1);
			_setOptionLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
		}
		_setOptionSetLabel = new UILabel[4];
		for (int i = 0; i < 4; i++)
		{
			cachedString.Remove(0, cachedString.Length);
			cachedString.AppendFormat("Back/SetOptionBox/Option{0}/Value", i + 1);
			_setOptionSetLabel[i] = transform.Find(cachedString.ToString()).GetComponent<UILabel>();
		}
		// Symbols go in the order Hat, Dress, DecoWeapon, Wing, Tail; slot i is matched to avatar
		// part value i + 1 in SetBackStatInfo.
		_setSymbolSpriteOn = new UISprite[5];
		_setSymbolSpriteOn[0] = transform.Find("Back/SetOptionBox/SymbolBox/Hat/On").GetComponent<UISprite>();
		_setSymbolSpriteOn[1] = transform.Find("Back/SetOptionBox/SymbolBox/Dress/On").GetComponent<UISprite>();
		_setSymbolSpriteOn[2] = transform.Find("Back/SetOptionBox/SymbolBox/DecoWeapon/On").GetComponent<UISprite>();
		_setSymbolSpriteOn[3] = transform.Find("Back/SetOptionBox/SymbolBox/Wing/On").GetComponent<UISprite>();
		_setSymbolSpriteOn[4] = transform.Find("Back/SetOptionBox/SymbolBox/Tail/On").GetComponent<UISprite>();
		_setSymbolSpriteOff = new UISprite[5];
		_setSymbolSpriteOff[0] = transform.Find("Back/SetOptionBox/SymbolBox/Hat/Off").GetComponent<UISprite>();
		_setSymbolSpriteOff[1] = transform.Find("Back/SetOptionBox/SymbolBox/Dress/Off").GetComponent<UISprite>();
		_setSymbolSpriteOff[2] = transform.Find("Back/SetOptionBox/SymbolBox/DecoWeapon/Off").GetComponent<UISprite>();
		_setSymbolSpriteOff[3] = transform.Find("Back/SetOptionBox/SymbolBox/Wing/Off").GetComponent<UISprite>();
		_setSymbolSpriteOff[4] = transform.Find("Back/SetOptionBox/SymbolBox/Tail/Off").GetComponent<UISprite>();

		// Every card gets a UIButton that flips it on click.
		var btn = gameObject.AddComponent<UIButton>();
		var eventAdd = new EventDelegate(this, "OnClickAvatarCard");
		btn.onClick.Add(eventAdd);
	}

	/// <summary>
	/// Hides every back-side widget and resets the set name, then shows only what this avatar's
	/// options and set data fill in.
	/// </summary>
	private void SetBackStatInfo()
	{
		AvatarData data = _avatarData;
		CharacterClassType classType = _avatarData.avatarTable.equipClass;

		// ItemName
		AvatarTable table = data.avatarTable;
		_itemNameLabel.SetTextTag(table.nameStringId + "(name)", TableManager.instance.GetTable<String2Table>().GetItemStringData(table.nameStringId)[0]);
		
		// illustFrame
		int rank = Mathf.Max(3, table.equipRank);  // 3성 ~ 5성만 사용된다
		// The rank is clamped into 3..5, so rank 2 shows frame 3 and rank 7 shows frame 5.
		if (rank > 5)
		{
			rank = 5;
		}
		string illustFrameTextourRank = string.Format("illust_frame_Back_{0}", rank);
		_illustFrameTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/UITextures/ItemFrameImg/{0}", illustFrameTextourRank));

		// option
		List<JsonEquipOptions> equipOptions = data._equipOptions;

		for (int i = 0; i < _fixOptionLabel.Length; i++)
		{
			_fixOptionLabel[i].gameObject.SetActive(false);
		}
		_setNameLabel.SetTextByLocalizedString("GameUI_WindowAvatarInfo_NotSetOption");
		for (int i = 0; i < _setOptionLabel.Length; i++)
		{
			_setOptionLabel[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < _setOptionSetLabel.Length; i++)
		{
			_setOptionSetLabel[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < _setSymbolSpriteOn.Length; i++)
		{
			_setSymbolSpriteOn[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < _setSymbolSpriteOff.Length; i++)
		{
			_setSymbolSpriteOff[i].gameObject.SetActive(false);
		}

		// FixOption
		int loop = 0;
		for (int i = 0; i < equipOptions.Count; i++)
		{
			if (loop == 3)
				break;

			if (equipOptions[i].OptionId == 0)
				continue;

			_fixOptionLabel[loop].SetTextTag("multiple combined: fixOption", StaticFunction.GetOptionString(cachedString, equipOptions[i].OptionId, equipOptions[i].OptionValue, classType, false));
			_fixOptionLabel[loop].gameObject.SetActive(true);
			loop++;
		}

		Dictionary<string, List<CharacterAvatarParts>> avatarSetItemDictionary = null;
		// When the avatar is worn by a known character, that character's equipped set parts and
		// class are used; the class change affects only the set option strings below, since the
		// fixed options were already formatted.
		if (data._characterGUID.IsValid())
		{
			CharacterData characterData = GameManager.instance.playerData.GetCharacterData(data._characterGUID);
			if (characterData != null)
			{
				avatarSetItemDictionary = characterData.avatarSetItemDictionary;
				classType = characterData.classType;
			}
		}
		
		if (!string.IsNullOrEmpty(data.avatarTable.setOptionType))
		{
			SetOptionData setOptionData = TableManager.instance.GetTable<SetOptionTable>().GetSetOptionData(data.avatarTable.setOptionType);
			if (setOptionData != null)
			{
				_setNameLabel.SetTextByLocalizedString(setOptionData.setOptionNameStringId);

				// The number of this set's parts the character wears; it stays 0 when the avatar
				// is not worn.
				int compareCount = 0;
				if (avatarSetItemDictionary != null && avatarSetItemDictionary.ContainsKey(data.avatarTable.setOptionType))
				{
					compareCount = avatarSetItemDictionary[data.avatarTable.setOptionType].Count;
				}

				// The index i addresses the labels directly, so an id of 0 or an unknown option
				// leaves its slot hidden rather than shifting later options up.
				for (int i = 0; i < setOptionData.setOptionIdList.Count; ++i)
				{
					if (setOptionData.setOptionIdList[i] == 0)
						continue;

					ItemOptionTable itemOptionTable = TableManager.instance.GetTable<ItemTableList>().GetItemOption(setOptionData.setOptionIdList[i]);
					if (itemOptionTable == null)
						continue;

					// Set options show the table's minValue, parsed with the invariant culture so
					// a decimal point reads the same in every locale.
					_setOptionLabel[i].SetTextTag("multiple combined: setOption", StaticFunction.GetOptionString(cachedString, setOptionData.setOptionIdList[i], float.Parse(itemOptionTable.minValue, System.Globalization.CultureInfo.InvariantCulture), classType, false));
					
					// Option i needs i + 2 parts worn: with 3 parts, options 0 and 1 are white and
					// options 2 and 3 are grey.
					Color color = compareCount < i + 2 ? new Color(0.5f, 0.5f, 0.5f) : Color.white;
					_setOptionLabel[i].color = color;
					_setOptionSetLabel[i].color = color;
					_setOptionLabel[i].gameObject.SetActive(true);
					_setOptionSetLabel[i].gameObject.SetActive(true);
				}

				// For each of the five parts, the On sprite is shown if that part is among the set
				// parts worn, and the Off sprite otherwise.
				for (int i = 0; i < _setSymbolSpriteOn.Length; i++)
				{
					bool active = false;
					if (avatarSetItemDictionary != null && avatarSetItemDictionary.ContainsKey(data.avatarTable.setOptionType) && avatarSetItemDictionary[data.avatarTable.setOptionType].Contains((CharacterAvatarParts)(i + 1)))
					{
						active = true;
					}
					_setSymbolSpriteOn[i].gameObject.SetActive(active);
					_setSymbolSpriteOff[i].gameObject.SetActive(!active);
				}
			}
		}
	}
}
