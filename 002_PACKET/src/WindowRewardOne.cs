/*
 * Pops up a sub-window that shows a single reward: its name, its description and one of three icon
 * panels (equip-style, etc-item and plain etc icon). Awake caches the child widgets by path, wires
 * the OK button to Close, loads the effect prefab and finds the Screen2D transform. Each Init
 * method hides all three panels and then lets one Set helper fill and show a single panel.
 * OnEnable starts a two-frame countdown that Update runs down before spawning the effect, and
 * enable and disable switch the village HUD's main-menu button group state for this window. Close
 * runs the optional OK callback once and then hides the window.
 */
using UnityEngine;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WINDOWUI__WindowReward_EA)]
public class WindowRewardOne : BaseSubWindow
{
	/// <summary>
	/// These widget fields are filled in Awake, so every Init and Set method needs Awake to have
	/// run first.
	/// </summary>
	UILabel m_iconNameLabel;
    UILabel m_iconDescLabel;
    GameObject m_equipItemObj;
	UITexture m_equipItemIconTexture;
    UISprite m_equipItemFrameSprite;
    UISprite m_equipItemEelementalIconSprite;
    UITexture m_etcItemIconTexture;
    UISprite m_etcItemFrameSprite;
	GameObject m_etcItemObj;
	UITexture m_etcIconTexture;
	GameObject m_etcObj;
	
	private Transform _screen2dTransform = null;
	private GameObject _effectPrefab = null;
	
	/// <summary>
	/// A one-shot callback: Close invokes it and then clears it.
	/// </summary>
	private EventDelegate.Callback	m_okCallBackFunction = null;

    void Awake()
    {
		UIButton okBtn = transform.Find("Window/BtnOk").GetComponent<UIButton>();
        EventDelegate.Set(okBtn.onClick, new EventDelegate(OnClickButtonClose));

		m_iconNameLabel = transform.Find("Window/RewardBox/ItemName").GetComponent<UILabel>();
        m_iconDescLabel = transform.Find("Window/RewardBox/ItemDesc").GetComponent<UILabel>();
		m_equipItemObj = transform.Find("Window/RewardBox/ItemSlot/EquipItem").gameObject;
		m_equipItemIconTexture = transform.Find("Window/RewardBox/ItemSlot/EquipItem/Frame/Icon").GetComponent<UITexture>();
        m_equipItemFrameSprite = transform.Find("Window/RewardBox/ItemSlot/EquipItem/Frame").GetComponent<UISprite>();
        m_equipItemEelementalIconSprite = transform.Find("Window/RewardBox/ItemSlot/EquipItem/Frame/ElementalIcon").GetComponent<UISprite>();
        m_etcItemObj = transform.Find("Window/RewardBox/ItemSlot/EtcItem").gameObject;
        m_etcItemIconTexture = transform.Find("Window/RewardBox/ItemSlot/EtcItem/Frame/Icon").GetComponent<UITexture>();
        m_etcItemFrameSprite = transform.Find("Window/RewardBox/ItemSlot/EtcItem/Frame").GetComponent<UISprite>();
		m_etcObj = transform.Find("Window/RewardBox/ItemSlot/Etc").gameObject;
		m_etcIconTexture = transform.Find("Window/RewardBox/ItemSlot/Etc/Icon").GetComponent<UITexture>();
		
		// The effect prefab is loaded once per window; ShowRewardEffect spawns nothing if this
		// prefab or Screen2D is missing.
		_effectPrefab = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Fx_result_great_effect_UI");

		// Screen2D is searched for by name only here; if it is absent, this window never shows the
		// effect.
		if(null == _screen2dTransform)
		{
			GameObject screen2dObj = GameObject.Find("Screen2D");
			if(null != screen2dObj)
				_screen2dTransform = screen2dObj.transform;
		}
    }
	
	/// <summary>
	/// Each call makes a new effect instance under Screen2D; nothing here keeps or destroys it.
	/// </summary>
	void ShowRewardEffect()
	{
		if(_effectPrefab != null && _screen2dTransform != null)
		{
			GameObject tempEffect = GameObject.Instantiate(_effectPrefab) as GameObject;
			tempEffect.transform.parent = _screen2dTransform;
			tempEffect.transform.localScale = Vector3.one;
			tempEffect.transform.localPosition = Vector3.zero;
			// The effect's render-queue component is pointed at the OK button label, so the prefab
			// must carry UI_EffectRenderQueue.
			UI_EffectRenderQueue effectRenderQueue = tempEffect.GetComponent<UI_EffectRenderQueue>();
			UILabel label = transform.Find("Window/BtnOk/LabelOk").GetComponent<UILabel>();
			effectRenderQueue.targetWidget = label;
			tempEffect.SetActive(true);
		}
	}
    
    void OnEnable()
    {
		// With a count of 2, the first Update lowers it to 1 and the second lowers it to 0 and
		// spawns the effect, so the effect appears on the second frame after enabling.
		m_effectTimeCount = 2;

		if( VillageHud.instance != null )
		{
			if( VillageHud.instance.GetVillageHudUI() != null )
			{	
				VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState( WindowPrefabPath.M4_UI__WINDOWUI__WindowReward_EA, true );
			}
		}
    }

	void OnDisable()
	{
		if( VillageHud.instance != null )
		{
			if( VillageHud.instance.GetVillageHudUI() != null )
			{	
				VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState( WindowPrefabPath.M4_UI__WINDOWUI__WindowReward_EA, false );		
			}
		}
		// Zeroing the count cancels any pending effect, and the next OnEnable restarts the
		// countdown.
		m_effectTimeCount = 0;
	}

    // Use this for initialization
    void Start()
    {
	
    }

    int m_effectTimeCount = 0;
    
    // Update is called once per frame
    void Update()
    {
		if(m_effectTimeCount > 0)
		{
			m_effectTimeCount--;
			if(m_effectTimeCount <= 0)
			{
				m_effectTimeCount = 0;
				ShowRewardEffect();
			}
		}
    }
	
	public void SetOkFunction(EventDelegate.Callback callback)
	{
		m_okCallBackFunction = callback;
	}
	
	/// <summary>
	/// The callback runs before the window is hidden and is cleared, so a second Close does not run
	/// it again.
	/// </summary>
	public override void Close()
    {
		if(m_okCallBackFunction != null)
		{
			m_okCallBackFunction();
			m_okCallBackFunction = null;
		}
		SetWindowActive(false);
    }
	
	/// <summary>
	/// Only Equip and Avatar are handled; any other type leaves all three panels hidden and the
	/// labels unchanged.
	/// </summary>
	public void InitMakeReward( ItemType itemType, int rewardId )
	{
		
		m_equipItemObj.SetActive(false);
		m_etcItemObj.SetActive(false);
		m_etcObj.SetActive(false);
        if (itemType == ItemType.Equip)
        {
			SetEquipItem( rewardId, 1 );
			EquipBaseTable equipBase = TableManager.instance.GetTable<ItemTableList>().GetEquipBase( rewardId );
			// Entry 1 of the item string data is the description text, while the Set helpers use
			// entry 0 as the name.
			m_iconDescLabel.SetTextTag(equipBase.nameStringId + "(desc)", TableManager.instance.GetTable<String2Table>().GetItemStringData(equipBase.nameStringId)[1]);
        }
        else if (itemType == ItemType.Avatar)
        {
            SetAvatarItem(rewardId, 1);
            AvatarTable equipBase = TableManager.instance.GetTable<ItemTableList>().GetAvatar(rewardId);
            m_iconDescLabel.SetTextTag(equipBase.nameStringId + "(desc)", TableManager.instance.GetTable<String2Table>().GetItemStringData(equipBase.nameStringId)[1]);
        }
	}
	
	/// <summary>
	/// With tutorial true, the reward is read from the tutorial achievement row and desc is a
	/// localization key. With tutorial false, achievementId is used directly as an equip item id
	/// with count 1, and desc is an item string id.
	/// </summary>
	public void InitReward( int achievementId, string desc, bool tutorial = true )
	{
		m_equipItemObj.SetActive(false);
		m_etcItemObj.SetActive(false);
		m_etcObj.SetActive(false);
		
		DailyMissionRewardType rewardType = DailyMissionRewardType.None;
		int rewardId = 0;
		int rewardCount = 0;
		AchievementDataInfo achievementData = null;
		if( tutorial == true )
		{
			// If no tutorial reward row exists for this id, reading rewardType throws.
			achievementData = TableManager.instance.GetTable<AchievementTable>().GetTutorialRewardData(achievementId);			
			rewardType = achievementData.rewardType;
			rewardId = achievementData.rewardId;		
			rewardCount = achievementData.rewardCount;
			
		}
		else
		{
			rewardType = DailyMissionRewardType.EquipItem;
			rewardId = achievementId;		
			rewardCount = 1;			
		}
		
		switch( rewardType )
		{
		case DailyMissionRewardType.EquipItem:
			SetEquipItem(rewardId, rewardCount);
			if( tutorial == true )
			{
				m_iconDescLabel.SetTextByLocalizedString(desc);
			}
			else
			{
				m_iconDescLabel.SetTextTag(desc + "(desc)", TableManager.instance.GetTable<String2Table>().GetItemStringData(desc)[1]);
       		}
			break;
		case DailyMissionRewardType.EtcItem:
			if( tutorial == true )
			{
				m_iconDescLabel.SetTextByLocalizedString(desc);
			}
			else
			{
				m_iconDescLabel.SetTextTag(desc + "(desc)", TableManager.instance.GetTable<String2Table>().GetItemStringData(desc)[1]);
			}
			SetEtcItem(rewardId, rewardCount);
			break;
		case DailyMissionRewardType.Etc:
			SetEtc(rewardId, rewardCount);
			m_iconDescLabel.SetTextByLocalizedString(desc);
			break;
        // For Container rewards this overload shows nothing: the panels stay hidden and the
        // description is not set.
        case DailyMissionRewardType.Container:
			break;
		}
		// After the reward is shown, the gacha shop info is refreshed if the gacha screen is the
		// current main window.
		if( WindowManager.instance.GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_GACHA )
		{
			WindowManager.instance.GetWindow<WindowGachaShop>().RefreshGachaInfo();
		}
	}
	
	/// <summary>
	/// Unlike the achievement overload, this one shows a panel for Container and AvatarItem too.
	/// </summary>
	public void InitReward( DailyMissionRewardType rewardType, int rewardId, int rewardCount )
	{
		m_equipItemObj.SetActive(false);
		m_etcItemObj.SetActive(false);
		m_etcObj.SetActive(false);
		switch( rewardType )
		{
		case DailyMissionRewardType.EquipItem:
			SetEquipItem(rewardId, rewardCount);
                EquipBaseTable equipBase = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(rewardId);
                m_iconDescLabel.SetTextTag(equipBase.nameStringId + "(desc)", TableManager.instance.GetTable<String2Table>().GetItemStringData(equipBase.nameStringId)[1]);
			break;
		case DailyMissionRewardType.EtcItem:
			SetEtcItem(rewardId, rewardCount);
                EtcItemTable etcItem = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(rewardId);
                m_iconDescLabel.SetTextTag(etcItem.nameStringID + "(desc)", TableManager.instance.GetTable<String2Table>().GetItemStringData(etcItem.nameStringID)[1]);
			break;
        case DailyMissionRewardType.Etc:
            SetEtc(rewardId, rewardCount);
            // The description key is the etc type name with "GiftBox" replaced by "Desc".
            m_iconDescLabel.SetTextByLocalizedString(UIHelper.instance.FormatRewardEtcTypeName(rewardId).Replace("GiftBox", "Desc"));
			break;
        case DailyMissionRewardType.Container:
			SetContainer(rewardId, rewardCount);
                // Containers have no description, so the text is cleared and earlier text cannot
                // remain.
                m_iconDescLabel.SetText(string.Empty);
			break;
            case DailyMissionRewardType.AvatarItem:
                SetAvatarItem(rewardId, rewardCount);
                AvatarTable avatarData = TableManager.instance.GetTable<ItemTableList>().GetAvatar(rewardId);
                m_iconDescLabel.SetTextTag(avatarData.nameStringId + "(desc)", TableManager.instance.GetTable<String2Table>().GetItemStringData(avatarData.nameStringId)[1]);
                break;
        }
	}

    void OnClickButtonClose()
    {   
        Close();
    }
	
	public override void OnClickBackButton()
    {
        Close();
    }
	
    /// <summary>
    /// Avatars reuse the equip panel with a fixed "icon_avatar" sprite in place of the elemental
    /// icon; a missing table row returns early and leaves the panel hidden.
    /// </summary>
    void SetAvatarItem(int itemID, int count)
    {
        AvatarTable avatarData = TableManager.instance.GetTable<ItemTableList>().GetAvatar(itemID);
        if (avatarData == null)
        {
            return;
        }

		// The icon loads asynchronously from an asset bundle or from resources, depending on
		// useBundleEquip; the texture is assigned on completion, so the panel can appear before
		// its icon.
		ABDownloader.LoadAssetCompleteListener<Texture> fun = delegate(Texture obj) {  m_equipItemIconTexture.mainTexture = obj; };

		if(GameManager.instance.useBundleEquip)
			ABDownloader.Instance.LoadAssetAsync<Texture>(avatarData.itemIconPath, fun);
		else
			ResourceManager.instance.LoadResourceAsync<Texture>(avatarData.itemIconPath, delegate(Object obj) { m_equipItemIconTexture.mainTexture = obj as Texture; });

        // The frame sprite follows the rank: equipRank 3 gives "icon_frame_3".
        m_equipItemFrameSprite.spriteName = string.Format("icon_frame_{0}", avatarData.equipRank);
        m_equipItemEelementalIconSprite.spriteName = "icon_avatar";

        var itemString = TableManager.instance.GetTable<String2Table>().GetItemStringData(avatarData.nameStringId);
        m_iconNameLabel.SetTextTag(avatarData.nameStringId + "(name)", string.Format("{0} x {1}", itemString[0], count));
        m_equipItemObj.SetActive(true);
    }

	void SetEquipItem( int itemID, int count )
	{
		EquipBaseTable equipData = TableManager.instance.GetTable<ItemTableList>().GetEquipBase( itemID );
		if( equipData == null )
		{						
			return;
		}

		ABDownloader.LoadAssetCompleteListener<Texture> fun = delegate(Texture obj) {  m_equipItemIconTexture.mainTexture = obj; };

		if(GameManager.instance.useBundleEquip)
			ABDownloader.Instance.LoadAssetAsync<Texture>(equipData.itemIconPath, fun);
		else
			ResourceManager.instance.LoadResourceAsync<Texture>(equipData.itemIconPath, delegate(Object obj) { m_equipItemIconTexture.mainTexture = obj as Texture; });
        m_equipItemFrameSprite.spriteName = string.Format("icon_frame_{0}", equipData.equipRank);
		// The elemental icon is "icon_" plus the lower-cased enum name of the elemental type.
		m_equipItemEelementalIconSprite.spriteName = string.Format("icon_{0}", equipData.elementalType.ToString().ToLower());

        var itemString = TableManager.instance.GetTable<String2Table>().GetItemStringData( equipData.nameStringId);
        // The name is shown as "name x count", so a count of 1 gives "<name> x 1".
        m_iconNameLabel.SetTextTag(equipData.nameStringId + "(name)", string.Format("{0} x {1}", itemString[0], count));
        m_equipItemObj.SetActive( true );
	}
		
    void SetEtcItem( int itemID, int count )
    {
        EtcItemTable etcData = TableManager.instance.GetTable<ItemTableList>().GetEtcItem( itemID );
        if( etcData == null )
        {						
            return;
        }
        // Unlike the equip icons, the etc-item icon loads synchronously from a fixed folder plus
        // the table's icon file name.
        m_etcItemIconTexture.mainTexture = jRes.LoadData_UI<Texture>( string.Format( "Textures/M4_Textures/Icon_EtcItem/{0}", etcData._2DIcon ) );
        m_etcItemFrameSprite.spriteName = etcData._2DIconFrame;
           
        var itemString = TableManager.instance.GetTable<String2Table>().GetItemStringData( etcData.nameStringID );
        m_iconNameLabel.SetTextTag(etcData.nameStringID + "(name)", string.Format("{0} x {1}", itemString[0], count));
        m_etcItemObj.SetActive( true );
    }
		
	/// <summary>
	/// UIHelper supplies both the icon path and the name-and-count text; this uses the plain etc
	/// panel, which has no frame sprite.
	/// </summary>
	void SetEtc( int id, int count )
	{				
		string path = UIHelper.instance.GetRewardIconTexturePath(DailyMissionRewardType.Etc, id);
		m_etcIconTexture.mainTexture = jRes.LoadData_UI<Texture>( path );
		UIHelper.instance.FormatRewardEtcTypeNameCount_DailyMission(m_iconNameLabel, id, count);
		m_etcObj.SetActive(true);
	}

	/// <summary>
	/// Containers reuse the etc-item panel with a fixed frame sprite.
	/// </summary>
	void SetContainer( int id, int count )
	{
		m_etcItemIconTexture.mainTexture = jRes.LoadData_UI<Texture>( UIHelper.instance.GetRewardIconTexturePath(DailyMissionRewardType.Container, id) );
		m_etcItemFrameSprite.spriteName = "icon_frame_etc_5";
		UIHelper.instance.FormatRewardContainerTypeNameCount_DailyMission(m_iconNameLabel, id, count);
		m_etcItemObj.SetActive(true);				
	}
}
