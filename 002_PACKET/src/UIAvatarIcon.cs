/*
 * Shows an avatar item as a list icon with a rank frame, an icon texture loaded asynchronously, a
 * crystal marker, a lock marker and a class marker for the wearer. Null data shows the empty
 * placeholder and stops there. GetIconItemData gives the stored data to the tooltip base class.
 */
using UnityEngine;

public class UIAvatarIcon : UIItemIconToolTip
{
	AvatarData _avatarData;

	public UISprite frameSprite;
	public UISprite equipIconSprite;
	public UISprite crystalIconSprite;
	public UITexture itemTexture;

	public GameObject lockObj;
	public GameObject selectObj;
	public GameObject countObj;
	public GameObject emptyIconObj;
	public GameObject iconLockObj;

	public AvatarData GetAvatarData()
	{
		return _avatarData;
	}
	
	/// <summary>
	/// Uses the given class, or else looks up the class of the character wearing the avatar; if it
	/// is still NONE, the marker is hidden whatever state is passed.
	/// </summary>
	public void SetActiveEquipIcon(bool state, CharacterClassType inClassType = CharacterClassType.NONE)
	{
		CharacterClassType classType = inClassType;
		if (_avatarData != null && classType == CharacterClassType.NONE)
		{
			classType = GameManager.instance.playerData.GetCharacterClass(_avatarData.characterGUID);
		}
		if (classType != CharacterClassType.NONE)
		{
			equipIconSprite.spriteName = "icon_equip_" + classType.ToString().ToLower();
		}
		else
		{
			equipIconSprite.gameObject.SetActive(false);
			return;
		}

		equipIconSprite.gameObject.SetActive(state);
	}

	public void UpdateAvatarData(AvatarData data)
	{
		_avatarData = data;

		// init
		SetActiveEquipIcon(false, CharacterClassType.NONE);

		if (data == null)
		{
			if (emptyIconObj != null)
				emptyIconObj.SetActive(true);
			return;
		}

		if (emptyIconObj != null)
			emptyIconObj.SetActive(false);

		AvatarTable avatarTable = data.avatarTable;
		
		// Both load paths only assign the texture if the UITexture reference is still set when the
		// load completes.
		if (GameManager.instance.useBundleEquip)
		{
			ABDownloader.LoadAssetCompleteListener<Texture> onLoadComplete = ( Texture obj ) =>
			{
				if( itemTexture != null )
				{
					itemTexture.mainTexture = obj;
				}
			};

			ABDownloader.Instance.LoadAssetAsync<Texture>(avatarTable.itemIconPath, onLoadComplete);
		}
		else
		{
			ResourceManager.instance.LoadResourceAsync<Texture>(avatarTable.itemIconPath, (UnityEngine.Object obj) =>
				{
					if (itemTexture != null)
					{
						itemTexture.mainTexture = obj as Texture;
					}
				});
		}

		frameSprite.spriteName = "icon_frame_" + avatarTable.equipRank;

		if (crystalIconSprite != null)
		{
			// The crystal marker is shown only when the maximum crystal selling price is above
			// zero.
			crystalIconSprite.gameObject.SetActive((0 < avatarTable.sellingCrystalPriceMax));
		}

		if (iconLockObj != null)
		{
			iconLockObj.SetActive(data.IsLock);
		}
	}

	/// <summary>
	/// Refreshes only the lock marker from the current data, which has to be set already.
	/// </summary>
	public void SetItemLock()
	{
		if (iconLockObj != null)
		{
			iconLockObj.SetActive(_avatarData.IsLock);
		}
	}

	public override object GetIconItemData()
	{
		return _avatarData;
	}
}
