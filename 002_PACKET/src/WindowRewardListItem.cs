/*
 * Renders one reward row. The row has four sub-views: a plain text label, a currency block, an
 * etc-item block and an equipment block. SetData and SetStatus first hide all four and then turn
 * on the one that fits, so a row reused from the pool never shows stale parts. Avatar rewards
 * reuse the equipment block. Every child reference is found by path once and then cached.
 */
using UnityEngine;

public class WindowRewardListItem : MonoBehaviour {

	private UILabel _TextLabel;
	public	UILabel TextLabel
	{
		get
		{
			if(_TextLabel == null)
				_TextLabel = transform.Find("Text").GetComponent<UILabel>();
			return _TextLabel;
		}
	}
	
	private GameObject _etcObj;
	public	GameObject etcObj
	{
		get
		{
			if(_etcObj == null)
				_etcObj = transform.Find("Etc").gameObject;
			return _etcObj;
		}
	}
	
	private UISprite _etcIconSprite;
	public	UISprite etcIconSprite
	{
		get
		{
			if(_etcIconSprite == null)
				_etcIconSprite = transform.Find("Etc/Icon").GetComponent<UISprite>();
			return _etcIconSprite;
		}
	}
	
	private UILabel _etcCountLabel;
	public	UILabel etcCountLabel
	{
		get
		{
			if(_etcCountLabel == null)
				_etcCountLabel = transform.Find("Etc/Count").GetComponent<UILabel>();
			return _etcCountLabel;
		}
	}
	
	private GameObject _equipItemObj;
	public	GameObject equipItemObj
	{
		get
		{
			if(_equipItemObj == null)
				_equipItemObj = transform.Find("EquipItem").gameObject;
			return _equipItemObj;
		}
	}
	
	private UISprite _equipItemFrameSprite;
	public	UISprite equipItemFrameSprite
	{
		get
		{
			if(_equipItemFrameSprite == null)
				_equipItemFrameSprite = transform.Find("EquipItem/Frame").GetComponent<UISprite>();
			return _equipItemFrameSprite;
		}
	}
	
	private UITexture _equipItemIconTexture;
	public	UITexture equipItemIconTexture
	{
		get
		{
			// The this != null test uses Unity's overloaded equality, so the lookup is skipped
			// once the component is destroyed. The async icon callbacks below read this property
			// after loading finishes.
			if(_equipItemIconTexture == null && this != null)
				_equipItemIconTexture = transform.Find("EquipItem/Frame/Icon").GetComponent<UITexture>();
			return _equipItemIconTexture;
		}
	}
	
	private UISprite _equipItemEelementalIconSprite;
	public	UISprite equipItemEelementalIconSprite
	{
		get
		{
			if(_equipItemEelementalIconSprite == null)
				_equipItemEelementalIconSprite = transform.Find("EquipItem/Frame/ElementalIcon").GetComponent<UISprite>();
			return _equipItemEelementalIconSprite;
		}
	}
	
	private UILabel _equipItemCountLabel;
	public	UILabel equipItemCountLabel
	{
		get
		{
			if(null == _equipItemCountLabel)
				_equipItemCountLabel = transform.Find("EquipItem/Count").GetComponent<UILabel>();
			return _equipItemCountLabel;
		}
	}
	
	private GameObject _etcItemObj;
	public	GameObject etcItemObj
	{
		get
		{
			if(_etcItemObj == null)
				_etcItemObj = transform.Find("EtcItem").gameObject;
			return _etcItemObj;
		}
	}
	
	private UISprite _etcItemFrameSprite;
	public	UISprite etcItemFrameSprite
	{
		get
		{
			if(_etcItemFrameSprite == null)
				_etcItemFrameSprite = transform.Find("EtcItem/Frame").GetComponent<UISprite>();
			return _etcItemFrameSprite;
		}
	}
	
	private UITexture _etcItemIconTexture;
	public	UITexture etcItemIconTexture
	{
		get
		{
			if(_etcItemIconTexture == null)
				_etcItemIconTexture = transform.Find("EtcItem/Frame/Icon").GetComponent<UITexture>();
			return _etcItemIconTexture;
		}
	}
	
	private UILabel _etcItemCountLabel;
	public	UILabel etcItemCountLabel
	{
		get
		{
			if(_etcItemCountLabel == null)
				_etcItemCountLabel = transform.Find("EtcItem/Count").GetComponent<UILabel>();
			return _etcItemCountLabel;
		}
	}
	/// <summary>
	/// Holds the type passed to the last SetData call. SetStatus leaves it unchanged.
	/// </summary>
	public	DailyMissionRewardType	missionRewardType;

	/// <summary>
	/// If the id has no table entry, the method returns and the row stays blank, because SetData
	/// already hid every sub-view.
	/// </summary>
	void SetEquipItem(int itemID, int count)
	{
		EquipBaseTable equipItem = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(itemID);
		if(null == equipItem)
			return;
		
		// The icon loads asynchronously from an asset bundle or a resource, whichever is selected.
		// The frame, element icon and label are set immediately.
		if(GameManager.instance.useBundleEquip)
		{
			ABDownloader.LoadAssetCompleteListener<Texture> completeCallback = (Texture obj) => 
			{
				if(null != equipItemIconTexture)
					equipItemIconTexture.mainTexture = obj;
			};

			ABDownloader.Instance.LoadAssetAsync<Texture>(equipItem.itemIconPath, completeCallback);
		}
		else
		{
            ResourceManager.instance.LoadResourceAsync<Texture>(equipItem.itemIconPath, (val) =>
                {
                    if (null != equipItemIconTexture)
                        equipItemIconTexture.mainTexture = val as Texture;
                });
		}
		
		// The frame sprite name is built from the rank, for example rank 3 gives "icon_frame_3".
		// The element icon uses the lowercased enum name.
		equipItemFrameSprite.spriteName = string.Format("icon_frame_{0}", equipItem.equipRank);		
		equipItemEelementalIconSprite.spriteName = string.Format("icon_{0}", equipItem.elementalType.ToString().ToLower());
		
		string[] itemNames = TableManager.instance.GetTable<String2Table>().GetItemStringData(equipItem.nameStringId);
		
		// Label format: an item named Sword with count 1200 shows "Sword x 1,200".
		equipItemCountLabel.SetTextTag(equipItem.nameStringId + "(name)", string.Format("{0} x {1}", itemNames[0], count.ToString("N0")));
		equipItemObj.SetActive(true);
	}
	
	void SetEtcItem(int itemID, int count)
	{
		EtcItemTable etcItem = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(itemID);
		if(null == etcItem)
			return;
		
		// The icon loads synchronously from the etc-item icon folder, using the table's 2D icon
		// name.
		etcItemIconTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format ("Textures/M4_Textures/Icon_EtcItem/{0}", etcItem._2DIcon));
		etcItemFrameSprite.spriteName = etcItem._2DIconFrame;
		
		string[] itemNames = TableManager.instance.GetTable<String2Table>().GetItemStringData (etcItem.nameStringID);
		
		etcItemCountLabel.SetTextTag(etcItem.nameStringID + "(name)", string.Format("{0} x {1}", itemNames[0], count.ToString("N0")));
		
		etcItemObj.SetActive(true);
	}
	
	/// <summary>
	/// The sprite and the name/count text both come from UIHelper and depend only on id.
	/// </summary>
	void SetEtc(int id, int count)
	{
		etcIconSprite.spriteName = UIHelper.instance.GetRewardEtcTypeSpriteIconName_DailyMission(id);
		
		UIHelper.instance.FormatRewardEtcTypeNameCount_DailyMission(etcCountLabel, id, count);
		etcObj.SetActive(true);
	}

	/// <summary>
	/// Same as SetEquipItem, but with a fixed avatar element icon. The count is written without
	/// "N0", so 1200 shows as "1200".
	/// </summary>
	void SetAvatarItem(int itemID, int count)
	{
		AvatarTable avatarItem = TableManager.instance.GetTable<ItemTableList>().GetAvatar(itemID);
		if(null == avatarItem)
			return;
		
		if(GameManager.instance.useBundleEquip)
		{
			ABDownloader.LoadAssetCompleteListener<Texture> completeCallback = (Texture obj) =>
			{
				if(null != equipItemIconTexture)
					equipItemIconTexture.mainTexture = obj;
			};
			
			ABDownloader.Instance.LoadAssetAsync<Texture>(avatarItem.itemIconPath, completeCallback);
		}
		else
		{
            ResourceManager.instance.LoadResourceAsync<Texture>(avatarItem.itemIconPath, (val) =>
                {
                    if (null != equipItemIconTexture)
                        equipItemIconTexture.mainTexture = val as Texture;
                });
		}
		
		equipItemFrameSprite.spriteName = string.Format("icon_frame_{0}", avatarItem.equipRank);		
		equipItemEelementalIconSprite.spriteName = "icon_avatar";
		
		string[] itemNames = TableManager.instance.GetTable<String2Table>().GetItemStringData(avatarItem.nameStringId);
		
		equipItemCountLabel.SetTextTag(avatarItem.nameStringId + "(name)", string.Format("{0} x {1}", itemNames[0], count));
		equipItemObj.SetActive(true);
	}

	/// <summary>
	/// Containers use the etc-item block with a fixed frame sprite.
	/// </summary>
	void SetContainer(int id, int count)
	{
		etcItemIconTexture.mainTexture = jRes.LoadData_UI<Texture>(UIHelper.instance.GetRewardIconTexturePath (DailyMissionRewardType.Container, id));
		etcItemFrameSprite.spriteName = "icon_frame_etc_5"; 
		
		UIHelper.instance.FormatRewardContainerTypeNameCount_DailyMission(etcItemCountLabel, id, count);
		
		etcItemObj.SetActive(true);
	}
	
	/// <summary>
	/// Shows free text in place of an item; used for stat reward rows.
	/// </summary>
	public	void	SetStatus(string statusString)
	{
		TextLabel.text = statusString;
		
		TextLabel.gameObject.SetActive(true);
		etcObj.SetActive(false);
		etcItemObj.SetActive(false);
		equipItemObj.SetActive(false);
	}
	
	public	void	SetData(DailyMissionRewardType rewardType, int rewardId, int rewardCount)
	{
		missionRewardType = rewardType;
		
		TextLabel.gameObject.SetActive(false);
		etcObj.SetActive(false);
		etcItemObj.SetActive(false);
		equipItemObj.SetActive(false);
		
		// A type with no case here, such as None, leaves the row with every sub-view hidden.
		switch(rewardType)
		{
		case DailyMissionRewardType.EquipItem:		this.SetEquipItem(rewardId, rewardCount);		break;
		case DailyMissionRewardType.EtcItem:		this.SetEtcItem(rewardId, rewardCount);			break;
		case DailyMissionRewardType.Etc:			this.SetEtc(rewardId, rewardCount);				break;
		case DailyMissionRewardType.Container:		this.SetContainer(rewardId, rewardCount);		break;
		case DailyMissionRewardType.AvatarItem:		this.SetAvatarItem(rewardId, rewardCount);		break;
		}
	}
}
