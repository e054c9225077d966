/*
 * Fills and shows a one-item reward popup from a DailyRewardInfo. Show hides the three item slots
 * and lets the reward type choose which slot a Set method fills and activates. It then sets the
 * shared description text and activates the popup. Enabling the object starts a two-frame
 * countdown in Update, after which ShowRewardEffect spawns a particle effect under the Screen2D
 * object. The OK button and Close only deactivate the popup, and disabling it cancels a pending
 * countdown.
 */
using UnityEngine;

public class Popup_AttendanceReward : MonoBehaviour
{
	// 아이템 정보
	private UILabel m_iconNameLabel = null;
	private UILabel m_iconDescLabel = null;

	// 장비 아이템 정보
	private GameObject m_equipItemObj = null;
	private UITexture m_equipItemIconTexture = null;
	private UISprite m_equipItemFrameSprite = null;
	private UISprite m_equipItemEelementalIconSprite = null;

	// 소모 아이템 정보
	private UITexture m_etcItemIconTexture = null;
	private UISprite m_etcItemFrameSprite = null;
	private GameObject m_etcItemObj = null;

	// 기타 아이템 정보
	private GameObject m_etcObj;
	private UITexture m_etcIconTexture = null;

	private Transform _screen2dTransform;
	private GameObject _effectPrefab;
	/// <summary>
	/// Frames left before the reward effect is spawned; 0 means no effect is pending.
	/// </summary>
	private int m_effectTimeCount = 0;

	private bool m_IsInit = false;

	void Init()
	{
		if (m_IsInit)
			return;

		UIButton closeBtn = transform.Find("Window/BtnOk").GetComponent<UIButton>();
		EventDelegate.Set(closeBtn.onClick, new EventDelegate(Close));

		// 아이템 정보
		m_iconNameLabel = transform.Find("Window/RewardBox/ItemName").GetComponent<UILabel>();
		m_iconDescLabel = transform.Find("Window/RewardBox/ItemDesc").GetComponent<UILabel>();

		// 장비 아이템 정보
		m_equipItemObj = transform.Find("Window/RewardBox/ItemSlot/EquipItem").gameObject;
		m_equipItemIconTexture = transform.Find("Window/RewardBox/ItemSlot/EquipItem/Frame/Icon").GetComponent<UITexture>();
		m_equipItemFrameSprite = transform.Find("Window/RewardBox/ItemSlot/EquipItem/Frame").GetComponent<UISprite>();
		m_equipItemEelementalIconSprite = transform.Find("Window/RewardBox/ItemSlot/EquipItem/Frame/ElementalIcon").GetComponent<UISprite>();

		// 소모 아이템 정보
		m_etcItemObj = transform.Find("Window/RewardBox/ItemSlot/EtcItem").gameObject;
		m_etcItemIconTexture = transform.Find("Window/RewardBox/ItemSlot/EtcItem/Frame/Icon").GetComponent<UITexture>();
		m_etcItemFrameSprite = transform.Find("Window/RewardBox/ItemSlot/EtcItem/Frame").GetComponent<UISprite>();

		// 기타 아이템 정보
		m_etcObj = transform.Find("Window/RewardBox/ItemSlot/Etc").gameObject;
		m_etcIconTexture = transform.Find("Window/RewardBox/ItemSlot/Etc/Icon").GetComponent<UITexture>();

		// If this prefab or the Screen2D object is missing, ShowRewardEffect later does nothing.
		_effectPrefab = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Fx_result_great_effect_UI");
		// Screen2D is looked up only while no transform is cached, so a parent found once is kept
		// for later calls.
		if (null == _screen2dTransform)
		{
			var screen2d = GameObject.Find("Screen2D");
			if (null != screen2d)
			{
				_screen2dTransform = screen2d.transform;
			}
		}

		m_IsInit = false;
	}

	void ShowRewardEffect()
	{
		if (_effectPrefab != null && _screen2dTransform != null)
		{
			var particleInstance = GameObject.Instantiate(_effectPrefab) as GameObject;
			particleInstance.transform.parent = _screen2dTransform;
			particleInstance.transform.localScale = Vector3.one;
			particleInstance.transform.localPosition = Vector3.zero;

			// The effect's target widget is the OK button's label, so the prefab is expected to
			// carry a UI_EffectRenderQueue component.
			var effect = particleInstance.GetComponent<UI_EffectRenderQueue>();
			effect.targetWidget = transform.Find("Window/BtnOk/LabelOk").GetComponent<UILabel>();
			particleInstance.SetActive(true);
		}
	}

	void OnEnable()
	{
		// Counting from 2 makes the effect appear on the second Update after enabling: the first
		// frame goes from 2 to 1, and the second goes from 1 to 0 and calls ShowRewardEffect.
		m_effectTimeCount = 2;
	}

	void OnDisable()
	{
		// Disabling before the count runs out cancels the pending effect.
		m_effectTimeCount = 0;
	}

	void Update()
	{
		if(m_effectTimeCount > 0)
		{
			--m_effectTimeCount;
			if (m_effectTimeCount <= 0)
			{
				m_effectTimeCount = 0;
				ShowRewardEffect();
			}
		}
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void Show(DailyRewardInfo info)
	{
		Init();

		// All three slots are hidden first, so only the one chosen below is visible even when the
		// popup is reused for a different reward type.
		m_equipItemObj.SetActive(false);
		m_etcItemObj.SetActive(false);
		m_etcObj.SetActive(false);

		switch(info._rewardType)
		{
			case PandoraChestRewardType.EquipItem: SetEquipItem(info._rewardTypeId, info._rewardCount); break;
			case PandoraChestRewardType.EtcItem: SetEtcItem(info._rewardTypeId, info._rewardCount); break;
			case PandoraChestRewardType.Etc: SetEtc(info._rewardTypeId, info._rewardCount); break;
			// An unknown reward type returns before the description text and activation, so the
			// popup is not shown.
			default: return;
		}

		m_iconDescLabel.SetTextByLocalizedString("GameUI_Attendance_RewardMsg");

		gameObject.SetActive(true);
	}

	// 장비 보상
	void SetEquipItem(int itemID, int count)
	{
		// If the item is not in the equipment table, the slot stays hidden, but Show still
		// activates the popup with only the description text updated.
		EquipBaseTable table = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(itemID);
		if(table == null)
		{
			return;
		}

		// The icon arrives asynchronously through either the asset bundle loader or
		// ResourceManager, depending on useBundleEquip; until a callback runs, the texture keeps
		// whatever it showed before.
		ABDownloader.LoadAssetCompleteListener<Texture> loadCompleteListener = delegate(Texture obj)
		{
			m_equipItemIconTexture.mainTexture = obj;
		};
		if (GameManager.instance.useBundleEquip)
		{
			ABDownloader.Instance.LoadAssetAsync(table.itemIconPath, loadCompleteListener, false);
		}
		else
		{
			ResourceManager.instance.LoadResourceAsync<Texture>(table.itemIconPath, (Object obj) =>
			{
				m_equipItemIconTexture.mainTexture = obj as Texture;
			});
		}

		// Sprite names are built from table values, e.g. equipRank 3 gives "icon_frame_3" and an
		// elemental type named Fire gives "icon_fire".
		m_equipItemFrameSprite.spriteName = string.Format("icon_frame_{0}", table.equipRank);
		m_equipItemEelementalIconSprite.spriteName = string.Format("icon_{0}", table.elementalType.ToString().ToLower());

		string[] itemStringData = TableManager.instance.GetTable<String2Table>().GetItemStringData(table.nameStringId);
		// The first entry of the item's string data is the displayed name, followed by the count,
		// e.g. count 5 gives "<name> x 5".
		m_iconNameLabel.SetTextTag(table.nameStringId + "(name)", string.Format("{0} x {1}", itemStringData[0], count));

		m_equipItemObj.SetActive(true);
	}

	// 소모 아이템
	void SetEtcItem(int itemID, int count)
	{
		EtcItemTable table = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(itemID);
		if(table == null)
		{
			return;
		}

		// Unlike the equipment icon, this texture is loaded synchronously from a fixed folder
		// using the table's icon name.
		m_etcItemIconTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/Icon_EtcItem/{0}", table._2DIcon));
		m_etcItemFrameSprite.spriteName = table._2DIconFrame;

		string[] itemStringData = TableManager.instance.GetTable<String2Table>().GetItemStringData(table.nameStringID);
		m_iconNameLabel.SetTextTag(table.nameStringID + "(name)", string.Format("{0} x {1}", itemStringData[0], count));

		m_etcItemObj.SetActive(true);
	}

	void SetEtc(int id, int count)
	{
		string iconName = UIHelper.instance.GetRewardEtcTypeSpriteIconName_DailyMission(id);
		// Replace changes every "icon_" occurrence, so a name such as "icon_gold" becomes
		// "icon_etc_gold" before it is loaded from the same folder as consumable icons.
		iconName = iconName.Replace("icon_", "icon_etc_");

		m_etcIconTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/Icon_EtcItem/{0}", iconName));
		UIHelper.instance.FormatRewardEtcTypeNameCount_DailyMission(m_iconNameLabel, id, count);

		m_etcObj.SetActive(true);
	}
}
