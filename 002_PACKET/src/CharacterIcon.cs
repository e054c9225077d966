/*
 * Shows one character slot's portrait, level and optional name, and reports a locked slot when it
 * is clicked. Awake caches the child widgets. Init resets the slot and applies its open or locked
 * state. One of the two SetCharacterData overloads then fills it from either the player's own
 * character or a friend's record, and guid keeps the key of whatever was last shown.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class CharacterIcon : MonoBehaviour
{
    CharacterKeyType _guid;
    public CharacterKeyType guid { get { return _guid; } }

    UISprite    _characterSprite;
    UILabel     _characterName;
    UILabel     _levelLabel;

    GameObject  _slotLock;

    UIButton _uiButton;

    int     _slotIndex;
    bool    _isOpen = true;

    /// <summary>
    /// Portrait and level label are looked up without a check, so the prefab must have both
    /// children. The name label and lock object are optional and stay null when the child is
    /// absent, which the later null checks rely on.
    /// </summary>
    void Awake()
    {
		if (_characterSprite == null)
        {
            _characterSprite = transform.Find("CharIconSlot/Portrait").GetComponent<UISprite>();
        }

        if (_levelLabel == null)
        {
            _levelLabel = transform.Find("CharIconSlot/LabelLevel").GetComponent<UILabel>();
        }

        if (_characterName == null && transform.Find("LabelCharcterName") != null)
        {
            _characterName = transform.Find("LabelCharcterName").GetComponent<UILabel>();
        }

        if (_slotLock == null && transform.Find("SlotLock") != null)
        {
            _slotLock = transform.Find("SlotLock").gameObject;
        }

        if (_uiButton == null)
        {
            _uiButton = transform.GetComponent<UIButton>();
        }
    }

    /// <summary>
    /// Needs Awake to have run first. Resetting guid to its default means a reused slot reports no
    /// character until SetCharacterData runs again. A closed slot shows its lock and gets a
    /// disabled button.
    /// </summary>
    public void Init(int slotIndex, bool isOpen)
    {
        _guid               = CharacterKeyType.DefaultValue;
        _levelLabel.text    = String.Empty;
        _characterSprite.spriteName = "None";

        _slotIndex  = slotIndex;
        _isOpen     = isOpen;

        if (null != _slotLock)
        {
            _slotLock.SetActive(!_isOpen);
        }

        if (null != _uiButton)
        {
            _uiButton.enabled = _isOpen;
        }
    }

    public void SetCharacterData(CharacterData data)
    {
        _guid = data.guid;
        StaticFunction.CharacterLevelToString(_levelLabel, data.level);
        _characterSprite.spriteName = UIProperty.GetClassSpriteName(data.className);

        if (_characterName)
        {
            _characterName.SetTextByLocalizedString(data.classNameByPromotionLevel.ToLower());
        }
    }

    public void SetCharacterData(FriendManager.FriendInfo data)
    {
        // The friend's player key is converted through its string form, so guid holds a
        // CharacterKeyType for both overloads.
        CharacterKeyType guid = (CharacterKeyType)data.guid.ToString();
        _guid = guid;
		
        StaticFunction.CharacterLevelToString(_levelLabel, data.characterLevel);
        
		_characterSprite.spriteName = UIProperty.GetClassSpriteName(data.classType.ToString().ToLower());

        if (_characterName)
        {
            _characterName.SetText(data.accountName);
        }
    }

    /// <summary>
    /// Only a locked slot reacts: slot indices 1 and 2 each show their own unlock toast, and any
    /// other index does nothing.
    /// </summary>
    void OnClick()
    {
        if (!_isOpen)
        {
            if (1 == _slotIndex)
            {
                StaticFunction.OpenContentsToastMessage(OpenContentID.OPEN_CHARACTER_SLOT_1);
            }
            else if (2 == _slotIndex)
            {
                StaticFunction.OpenContentsToastMessage(OpenContentID.OPEN_CHARACTER_SLOT_2);
            }
        }
    }
}
