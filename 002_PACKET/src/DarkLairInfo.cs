using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The dark lair the player has opened: its setting, its floors, the last floor cleared, and the
/// HP/SP each character carries from floor to floor.
/// </summary>
public class DarkLairInfo
{
    /// <summary>
    /// A character of the lair run; HP and SP carry over between floors, a character at 0 HP
    /// cannot be chosen again.
    /// </summary>
    public class DarkLairCharacterData
    {
        public CharacterData m_CharacterData;
        public int m_HP;
        public int m_SP;
        public bool m_Selected;
    }

    // The saved form of the state (SaveDarkLairState / RestoreState).
    private class SavedCharacter
    {
        public string guid;
        public int hp;
        public int sp;
    }

    private class SavedState
    {
        public int id;
        public int last;
        public int current;
        public List<SavedCharacter> chars = new List<SavedCharacter>();
    }

    // HP/SP of a character that has not fought yet in this lair: full.
    public const int FULL_VALUE = int.MaxValue;

    public int m_OpenDarkLairID;
    public DarkLairSettingData m_OpenDarkLairSettingData;
    public List<DarkLairMissionData> m_OpenDarkLairMissionData;
    public int m_LastFloorIndex = -1;
    public int m_CurrentFloorIndex = -1;
    public List<DarkLairCharacterData> m_CharacterList = new List<DarkLairCharacterData>();

    public bool IsOpened()
    {
        return m_OpenDarkLairID > 0 && m_OpenDarkLairSettingData != null;
    }

    /// <summary>
    /// Every floor of the opened lair is cleared.
    /// </summary>
    public bool IsClear()
    {
        return IsOpened() && m_OpenDarkLairMissionData != null && m_OpenDarkLairMissionData.Count > 0
            && m_LastFloorIndex >= m_OpenDarkLairMissionData.Count - 1;
    }

    /// <summary>
    /// Opens a lair from the DarkLair tables. A saved state of the same lair (as written by
    /// SaveDarkLairState) restores the floor and the characters.
    /// </summary>
    public void OpenDarkLair(int darkLairID, string savedState)
    {
        DarkLairTable table = TableManager.instance.GetTable<DarkLairTable>();
        DarkLairSettingData setting = table != null ? table.GetDarkLairSetting(darkLairID) : null;
        if (setting == null)
        {
            GLog.Debug.LogError("DarkLairInfo: no setting for dark lair " + darkLairID);
            CloseDarkLair();
            return;
        }

        bool sameLair = m_OpenDarkLairID == darkLairID;

        m_OpenDarkLairID = darkLairID;
        m_OpenDarkLairSettingData = setting;
        m_OpenDarkLairMissionData = table.GetDarkLairMissionListOfGroup(setting.m_DarkLairGroup);

        if (!sameLair)
        {
            m_LastFloorIndex = -1;
            m_CurrentFloorIndex = -1;
            m_CharacterList.Clear();
        }

        if (!string.IsNullOrEmpty(savedState))
            RestoreState(savedState);

        UpdateCharacterList();
    }

    public void CloseDarkLair()
    {
        m_OpenDarkLairID = 0;
        m_OpenDarkLairSettingData = null;
        m_OpenDarkLairMissionData = null;
        m_LastFloorIndex = -1;
        m_CurrentFloorIndex = -1;
        m_CharacterList.Clear();
    }

    public DarkLairMissionData GetDarkLairMissionDataOfFloorIndex(int floorIndex)
    {
        if (m_OpenDarkLairMissionData == null || floorIndex < 0 || floorIndex >= m_OpenDarkLairMissionData.Count)
            return null;

        return m_OpenDarkLairMissionData[floorIndex];
    }

    public DarkLairMissionData GetCurrentMissionData()
    {
        return GetDarkLairMissionDataOfFloorIndex(m_CurrentFloorIndex);
    }

    public void SetCurrentFloorIndex(int floorIndex)
    {
        m_CurrentFloorIndex = floorIndex;
    }

    /// <summary>
    /// The floor being played is cleared: the last cleared floor moves up to it.
    /// </summary>
    public void ClearCurrentFloor()
    {
        if (m_CurrentFloorIndex > m_LastFloorIndex)
            m_LastFloorIndex = m_CurrentFloorIndex;
    }

    public void ResetSelection()
    {
        for (int i = 0; i < m_CharacterList.Count; ++i)
            m_CharacterList[i].m_Selected = false;
    }

    public DarkLairCharacterData GetCharacterData(CharacterKeyType guid)
    {
        for (int i = 0; i < m_CharacterList.Count; ++i)
        {
            if (m_CharacterList[i].m_CharacterData != null && m_CharacterList[i].m_CharacterData.guid == guid)
                return m_CharacterList[i];
        }

        return null;
    }

    /// <summary>
    /// Follows the player's characters: new ones join at full HP/SP, ones no longer owned leave.
    /// </summary>
    public void UpdateCharacterList()
    {
        PlayerData playerData = GameManager.instance.playerData;
        if (playerData == null || playerData.characterDataList == null)
            return;

        List<DarkLairCharacterData> list = new List<DarkLairCharacterData>();
        for (int i = 0; i < playerData.characterDataList.Count; ++i)
        {
            CharacterData characterData = playerData.characterDataList[i];
            DarkLairCharacterData data = GetCharacterData(characterData.guid);
            if (data == null)
            {
                data = new DarkLairCharacterData();
                data.m_HP = FULL_VALUE;
                data.m_SP = FULL_VALUE;
            }

            data.m_CharacterData = characterData;
            list.Add(data);
        }

        m_CharacterList = list;
    }

    public string GetSaveString()
    {
        SavedState state = new SavedState();
        state.id = m_OpenDarkLairID;
        state.last = m_LastFloorIndex;
        state.current = m_CurrentFloorIndex;

        for (int i = 0; i < m_CharacterList.Count; ++i)
        {
            if (m_CharacterList[i].m_CharacterData == null)
                continue;

            SavedCharacter saved = new SavedCharacter();
            saved.guid = (string)m_CharacterList[i].m_CharacterData.guid;
            saved.hp = m_CharacterList[i].m_HP;
            saved.sp = m_CharacterList[i].m_SP;
            state.chars.Add(saved);
        }

        return JsonConvert.SerializeObject(state);
    }

    /// <summary>
    /// Sends the lair state to the server (/player/savedarklairstate).
    /// </summary>
    public void SaveDarkLairState()
    {
        MetaNetworkManager.SendDarkLairState(GetSaveString());
    }

    private void RestoreState(string savedState)
    {
        SavedState state = null;
        try
        {
            state = JsonConvert.DeserializeObject<SavedState>(savedState);
        }
        catch (JsonException e)
        {
            GLog.Debug.LogError("DarkLairInfo: bad saved state: " + e.Message);
            return;
        }

        if (state == null || state.id != m_OpenDarkLairID)
            return;

        m_LastFloorIndex = state.last;
        m_CurrentFloorIndex = state.current;
        m_CharacterList.Clear();

        PlayerData playerData = GameManager.instance.playerData;
        if (playerData == null || state.chars == null)
            return;

        for (int i = 0; i < state.chars.Count; ++i)
        {
            for (int j = 0; j < playerData.characterDataList.Count; ++j)
            {
                CharacterData characterData = playerData.characterDataList[j];
                if ((string)characterData.guid != state.chars[i].guid)
                    continue;

                DarkLairCharacterData data = new DarkLairCharacterData();
                data.m_CharacterData = characterData;
                data.m_HP = state.chars[i].hp;
                data.m_SP = state.chars[i].sp;
                m_CharacterList.Add(data);
                break;
            }
        }
    }
}
