using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The team being put together before a quest: the own characters in the order chosen (the first
/// leads) and the one friend who helps. Choosing a chosen character again takes it out.
/// </summary>
public class TeamSelectbox : MonoBehaviour
{
    private readonly Queue<CharacterKeyType> _myCharacterQueue = new Queue<CharacterKeyType>();
    private PlayerKeyType _friendGUID;
    private bool _skipResetData;

    public Queue<CharacterKeyType> myCharacterQueue
    {
        get { return _myCharacterQueue; }
    }

    public PlayerKeyType friendGUID
    {
        get { return _friendGUID; }
    }

    private int maxCharacterCount
    {
        get
        {
            int max = GameManager.instance.gameSetupTable.MaxComradeCount + 1;
            return max > 1 ? max : 3;
        }
    }

    void OnEnable()
    {
        // Reopening after a detour (user info) keeps the team; otherwise it starts empty.
        if (_skipResetData)
        {
            _skipResetData = false;
            return;
        }

        _myCharacterQueue.Clear();
        _friendGUID = default(PlayerKeyType);
    }

    /// <summary>The next time this box is shown, the chosen team is kept.</summary>
    public void SetSkipResetData()
    {
        _skipResetData = true;
    }

    /// <summary>Adds the character, or takes it out when already in; false when it was not added.</summary>
    public bool AddMyCharacterList(CharacterData characterData)
    {
        if (characterData == null)
        {
            return false;
        }

        CharacterKeyType guid = characterData.guid;
        if (_myCharacterQueue.Contains(guid))
        {
            List<CharacterKeyType> rest = new List<CharacterKeyType>(_myCharacterQueue);
            rest.Remove(guid);
            _myCharacterQueue.Clear();
            for (int i = 0; i < rest.Count; ++i)
            {
                _myCharacterQueue.Enqueue(rest[i]);
            }
            return false;
        }

        if (_myCharacterQueue.Count >= maxCharacterCount)
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_TeamIsFull");
            return false;
        }

        _myCharacterQueue.Enqueue(guid);
        return true;
    }

    public void AddFriend(FriendManager.FriendInfo friendData)
    {
        _friendGUID = friendData != null ? friendData.guid : default(PlayerKeyType);
    }
}
