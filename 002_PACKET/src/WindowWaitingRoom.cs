/*
 * Keeps the normal-nest waiting-room list in step with the server. Init and every refresh send the
 * quest ids from GetQuestList as one merged room-list request. Creating a room goes through the
 * public/private popup into DoCreateRoom. Joining checks the room first and falls back to a
 * refresh on failure. SetQuest narrows the list to one quest, and the difficulty sort buttons
 * filter it further.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Waiting-room list for normal nests: the quests come from the selected nest, or every open
/// nest quest of the selected difficulties.
/// </summary>
public class WindowWaitingRoom : WindowWaitingBase
{
    /// <summary>
    /// 0 means no single-quest filter. Any positive id limits GetQuestList to that quest.
    /// </summary>
    private int _questID = 0;

    public override void Initialize()
    {
        base.Initialize();
    }

    /// <summary>
    /// Shows the window and requests the room list. It then keeps the visibility popup closed and
    /// points its two buttons at the room-creation handlers.
    /// </summary>
    public void Init()
    {
        gameObject.SetActive(true);
        SimulationManager.instance.SendMergedNestRoomList(GetQuestList(), NEST_TYPE.NEST);

        waitRoomPublicSetting.gameObject.SetActive(false);
        waitRoomPublicSetting.publicHandler = CreatePublicRoom;
        waitRoomPublicSetting.privateHandler = CreatePrivateRoom;
    }

    public void OnRefresh()
    {
        StartCoroutine(OnRefreshAsync());
    }

    /// <summary>
    /// The list is requested again after a half-second pause. The loading indicator is keyed by the
    /// same name for on and off.
    /// </summary>
    IEnumerator OnRefreshAsync()
    {
        Overlay.instance.ActivateLoadingIndicator(true, "OnRefreshAsync");
        yield return new WaitForSeconds(0.5f);
        SimulationManager.instance.SendMergedNestRoomList(GetQuestList(), NEST_TYPE.NEST);
        Overlay.instance.ActivateLoadingIndicator(false, "OnRefreshAsync");
    }

    /// <summary>
    /// Any failed check (no selected nest, requirement not met, no main character) returns without
    /// a message from here.
    /// </summary>
    protected override void DoCreateRoom(bool isPrivate)
    {
        QuestInfo questInfo = QuestManager.instance.selectedNestInfo;
        if (questInfo == null)
        {
            return;
        }

        if (CheckRequirement(questInfo.questID, true) == false)
        {
            return;
        }

        CharacterData mainCharacterData = GameManager.instance.playerData.GetCharacterData(GameManager.instance.playerData.mainCharacterGUID);
        if (mainCharacterData == null)
        {
            return;
        }

        // The main character's class, level and promotion, plus the player's blacklist, go with
        // the request.
        SimulationManager.instance.CreateNestRoom(questInfo.questID, mainCharacterData.guid, GameManager.instance.playerData.accountName, (int)mainCharacterData.classType, mainCharacterData.level, mainCharacterData.promotionLevel, isPrivate, FriendManager.instance.GetBlackListGUIDList(), NEST_TYPE.NEST);
    }

    public override void DoJoin(room_data roomData, NEST_JOIN_TYPE inJoinType)
    {
        base.DoJoin(roomData, inJoinType);

        // On a failed check, the indicator keyed "NestRoomInfo" is switched off and the list
        // reloaded.
        if (CheckJoin(roomData) == true)
        {
            SimulationManager.instance.nestType = NEST_TYPE.NEST;
            SimulationManager.instance.SendJoinRoom(roomData.channel, inJoinType);
        }
        else
        {
            Overlay.instance.ActivateLoadingIndicator(false, "NestRoomInfo");
            OnRefresh();
        }
    }

    public override void OnConfirmSort()
    {
        base.OnConfirmSort();
        // A changed sort changes GetQuestList, so the list is requested again.
        OnRefresh();
    }

    protected override void SetQuest(int questId)
    {
        _questID = questId;
    }

    /// <summary>
    /// Builds the quest ids from the table's nest quests. A missing table gives an empty list.
    /// </summary>
    protected override List<int> GetQuestList()
    {
        List<int> questList = new List<int>();
        List<NestQuestInfo> nestQuests = TableManager.instance.GetTable<QuestTable>().nestQuestList;
        if (nestQuests == null)
        {
            return questList;
        }

        for (int i = 0; i < nestQuests.Count; ++i)
        {
            NestQuestInfo info = nestQuests[i];
            // With a quest set, every other quest is skipped.
            if (_questID > 0 && info.questID != _questID)
            {
                continue;
            }

            int difficulty = info.difficultyLevel;
            // A difficulty outside the range of the sort buttons always counts as selected. For
            // example, with three buttons, difficulty 1 follows button 1's isSelected, while
            // difficulty 5 or -1 is always kept.
            bool difficultyOn = difficulty < 0 || difficulty >= _sortBtnDifficultyLevel.Count || _sortBtnDifficultyLevel[difficulty].isSelected;
            // Locked quests are never requested.
            if (difficultyOn && info.questProcess != QuestProcess.LOCKED)
            {
                questList.Add(info.questID);
            }
        }

        return questList;
    }
}
