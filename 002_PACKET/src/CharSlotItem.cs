/*
 * Shows a party slot holding either an owned character or a friend's character, depending on
 * IsFriendSlot. UpdateSlotData and UpdateFriendSlotData store the data and fill the level, class
 * name and class icon. SetClassUI colours the name label by main class and sets the icon sprite
 * from the character table. SetEmptySlot and IsEmptySlot dispatch on IsFriendSlot, so emptiness is
 * judged only by the field that matches the slot type. Child widgets are looked up by path on
 * first access and cached; the lock object and friend button are optional. SetForFirstOpen shows
 * the lock with an effect, blocks touch, and a 2-second timer later hides the lock and releases
 * touch.
 */
using UnityEngine;

public class CharSlotItem : MonoBehaviour {

    /// <summary>
    /// Decides which data field SetEmptySlot and IsEmptySlot work on.
    /// </summary>
    public bool IsFriendSlot = false;	
    public Transform slotPreviewTransform = null;		

    
    private CharacterData _charData = null;	
    private FriendManager.FriendInfo _friendinfo = null;
    private GameObject _btnLockObj = null;
    private UILabel _levelLabel = null;
    private UILabel _nameLabel = null;	
    private UISprite _classIcon;
    private UIButton _friendBtn = null;
    private UIButton _slotBtn = null;

    
    public CharacterData GetCharData()
    {
        return _charData;
    }

    public FriendManager.FriendInfo GetFriendInfo()
    {
        return _friendinfo;
    }
	
    /// <summary>
    /// Optional child: this returns null when there is no "BtnLock" child, and the lookup is
    /// repeated on each access while it is missing, so callers test for null first.
    /// </summary>
    public GameObject btnLockObj
    {
        get
        {
            if (_btnLockObj == null && (transform.Find("BtnLock") != null))
                _btnLockObj = transform.Find("BtnLock").gameObject;

            return _btnLockObj;
        }
    }	

    public UILabel levelLabel
    {
        get
        {
            if (_levelLabel == null)
                _levelLabel = transform.Find("NameBox/Level").GetComponent<UILabel>();

            return _levelLabel;
        }
    }

    public UILabel nameLabel
    {
        get
        {
            if (_nameLabel == null)
                _nameLabel = transform.Find("NameBox/ClassName").GetComponent<UILabel>();

            return _nameLabel;
        }
    }

    public UISprite classIcon
    {
        get
        {
            if (_classIcon == null)
				_classIcon = transform.Find("NameBox/ClassIcon").GetComponent<UISprite>();

            return _classIcon;
        }
    }

    /// <summary>
    /// Optional in the same way as btnLockObj; it returns null when there is no "BtnFriend" child.
    /// </summary>
    public UIButton friendBtn
    {
        get
        {
            if (_friendBtn == null && (transform.Find("BtnFriend") != null))
                _friendBtn = transform.Find("BtnFriend").GetComponent<UIButton>();

            return _friendBtn;
        }
    }
    public UIButton slotBtn
    {
        get
        {
            if (_slotBtn == null)
                _slotBtn = transform.Find("Bottum").GetComponent<UIButton>();

            return _slotBtn;
        }
    }
    /// <summary>
    /// Shows the lock when the slot is inactive and blanks the labels and icon, but keeps the
    /// stored character or friend data.
    /// </summary>
    public void InitSlotData(bool isActive, Transform slotTransform, Transform slotEffectTrans)
    {		
        if (btnLockObj)
        {
            btnLockObj.SetActive(!isActive);
        }		

        levelLabel.text = string.Empty;
        nameLabel.text = string.Empty;
        classIcon.spriteName = string.Empty;
        slotPreviewTransform = slotTransform;
    }

    public void SetPreviewTransform(Transform slotTransform)
    {
        slotPreviewTransform = slotTransform;
        
    }

    /// <summary>
    /// The lock is shown even without a prefab; only with a prefab are the effect spawned, touch
    /// locked and the timer started.
    /// </summary>
    public void SetForFirstOpen(GameObject fxPrefab)
    {        
        if (btnLockObj)
        {
            btnLockObj.SetActive(true);
        }
        
        if (fxPrefab != null)
        {
            // The effect becomes a child of the lock object, so deactivating the lock in
            // FirstOpenHandler also hides it.
            GameObject fxObj = NGUITools.AddChild(btnLockObj, fxPrefab);
            fxObj.transform.localScale = Vector3.one;
            fxObj.transform.localPosition = Vector3.zero;
            // Starts a 2-second timer of the unscaled timer type; FirstOpenHandler removes it by
            // index when it fires.
            TimerManager.instance.AddTimer(TimerManager.TimerType.UNSCALED_TIMER, false, 2.0f, false, FirstOpenHandler);
            GameUtility.LockTouch(true);
        }
    }

    /// <summary>
    /// Undoes SetForFirstOpen: hides the lock, removes its own timer, and releases the touch lock
    /// taken there.
    /// </summary>
    private void FirstOpenHandler(int index, object obj)
    {
        SetActiveLockIcon(false);
        TimerManager.instance.RemoveTimer(index);
        GameUtility.LockTouch(false);
    }	

    public void PlayEffect() 
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Showing the lock also clears the level text; hiding it leaves the labels as they are.
    /// </summary>
    public void SetActiveLockIcon(bool isActive)
    {
        if (btnLockObj == null)
            return;

        btnLockObj.SetActive(isActive);		
        if (isActive)
        {
            levelLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// The data is stored before the UI is updated, so IsEmptySlot reflects a null argument at
    /// once.
    /// </summary>
    public void UpdateSlotData( CharacterData charData )
    {
        this._charData = charData;

        if (charData == null)
        {
            levelLabel.text = string.Empty;
            nameLabel.text = string.Empty;
            classIcon.spriteName = string.Empty;
        }
        else
        {			            
			StaticFunction.CharacterLevelToString( levelLabel, charData.level );
			SetClassType(charData);
        }
    }	
    public void SetClassType(CharacterData charData)
    {
        
        // The localization key is the promotion-level class name in lower case.
        nameLabel.SetTextByLocalizedString(charData.classNameByPromotionLevel.ToLower());        
		SetClassUI(charData.classType);
    }
	public void SetClassType(FriendManager.FriendInfo info)
    {
		// Friend info carries only a class type and a promotion level, so the displayed name comes
		// from the promotion table row; if that row is missing, the next line throws.
		PromotionData promotionData = TableManager.instance.GetTable<PromotionTable>().GetPromotionData( info.classType, info.promotionLevel );

        nameLabel.SetTextByLocalizedString(promotionData.className.ToLower());
        SetClassUI(info.classType);
    }
	private void SetClassUI(CharacterClassType classType)
	{
        // The colours are keyed on the main class from GetMainClassType; any other value leaves
        // the label's current colours.
        switch (StaticFunction.GetMainClassType(classType))
        {
            case CharacterClassType.WARRIOR_ALL:
                nameLabel.gradientTop = default(Color).SetFromHex("ffe5e1");
                nameLabel.gradientBottom = default(Color).SetFromHex("ff8278");
                nameLabel.effectColor = default(Color).SetFromHex("8c1400");
                break;
            case CharacterClassType.ARCHER_ALL:
                nameLabel.gradientTop = default(Color).SetFromHex("e4ffb0");
                nameLabel.gradientBottom = default(Color).SetFromHex("7fc70c");
                nameLabel.effectColor = default(Color).SetFromHex("245600");
                break;
            case CharacterClassType.CLERIC_ALL:
                nameLabel.gradientTop = default(Color).SetFromHex("bcf6ff");
                nameLabel.gradientBottom = default(Color).SetFromHex("60d4ff");
                nameLabel.effectColor = default(Color).SetFromHex("00288c");
                break;
            case CharacterClassType.SORCERESS_ALL:
                nameLabel.gradientTop = default(Color).SetFromHex("fee2ff");
                nameLabel.gradientBottom = default(Color).SetFromHex("e38dff");
                nameLabel.effectColor = default(Color).SetFromHex("59008c");
                break;
            case CharacterClassType.ACADEMIC_ALL:
                nameLabel.gradientTop = default(Color).SetFromHex("fff3e1");
                nameLabel.gradientBottom = default(Color).SetFromHex("ffb478");
                nameLabel.effectColor = default(Color).SetFromHex("bf4c00");
                break;
        }

		// The icon name uses the character table's create data for this exact class type; a class
		// name "X" gives sprite "symbol_X".
		string className = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData (classType).className;
		classIcon.spriteName = string.Format ("symbol_{0}", className);
	}
	/// <summary>
	/// A null info clears only the level and shows the friend button, so the name and icon keep
	/// their earlier values; non-null info fills the slot and hides the button.
	/// </summary>
	public void UpdateFriendSlotData(FriendManager.FriendInfo info)
    {
        _friendinfo = info;

        if (info == null)
        {
            levelLabel.text = string.Empty;
            if (friendBtn != null)
                friendBtn.gameObject.SetActive(true);
        }
        else
        {            
			StaticFunction.CharacterLevelToString( levelLabel, info.characterLevel );
            SetClassType(info);

            if (friendBtn != null)
                friendBtn.gameObject.SetActive(false);
        }
    }

    public void SetEmptySlot()
    {
        if (this.IsFriendSlot == false)
            UpdateSlotData(null);
        else
            UpdateFriendSlotData(null);
    }

    /// <summary>
    /// For a friend slot only _friendinfo counts, so a friend slot with _charData set but no friend
    /// info still reports empty.
    /// </summary>
    public bool IsEmptySlot()
    {
        if (this.IsFriendSlot == false)
            return _charData == null;
        else
            return _friendinfo == null;
    }
}
