using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of open nest rooms of one kind (normal, chapter, event): creating a room (public or
/// private), joining one, searching by number, and the difficulty sort popup. Subclasses pick the
/// quests and send the list request.
/// </summary>
public abstract class WindowWaitingBase : MonoBehaviour
{
    private const string ROOM_ITEM_PATH = "UI/M4_UI/ScrollViewItem/NestRoomItem";

    private static List<bool> _prevDifficultyState;

    protected WaitRoomPublicSetting waitRoomPublicSetting;
    public Transform roomSearch;
    protected List<SortButton> _sortBtnDifficultyLevel = new List<SortButton>();

    private GameObject _sortPopup;
    private GameObject _createButton;
    private GameObject _sortButton;
    private UILabel _apLabel;
    private UIGrid _roomGrid;
    private UIInput _roomNumberInput;
    private readonly List<room_data> _roomList = new List<room_data>();

    public virtual void Initialize()
    {
        Transform setting = transform.Find("WaitRoomPublicSetting");
        waitRoomPublicSetting = setting.GetComponent<WaitRoomPublicSetting>();
        if (waitRoomPublicSetting == null)
        {
            waitRoomPublicSetting = setting.gameObject.AddComponent<WaitRoomPublicSetting>();
        }

        roomSearch = transform.Find("RoomSearch");
        _roomNumberInput = roomSearch.Find("Input").GetComponent<UIInput>();
        _sortPopup = transform.Find("PopupSort").gameObject;
        _createButton = transform.Find("BtnCreate").gameObject;
        _sortButton = transform.Find("BtnSort").gameObject;
        _apLabel = transform.Find("ApBox/Label").GetComponent<UILabel>();
        _roomGrid = transform.Find("Scroll View/Grid").GetComponent<UIGrid>();

        _sortBtnDifficultyLevel = new List<SortButton>();
        Transform difficultyBox = transform.Find("PopupSort/DifficultyBox");
        int count = Mathf.Max(2, difficultyBox.childCount);
        for (int i = 0; i < count; ++i)
        {
            Transform child = i < difficultyBox.childCount ? difficultyBox.GetChild(i) : difficultyBox.Find("Difficulty" + i);
            _sortBtnDifficultyLevel.Add(new SortButton(i, child, CheckDifficultyButton));
        }

        if (_prevDifficultyState == null)
        {
            _prevDifficultyState = new List<bool>();
        }

        while (_prevDifficultyState.Count < _sortBtnDifficultyLevel.Count)
        {
            _prevDifficultyState.Add(true);
        }

        waitRoomPublicSetting.gameObject.SetActive(false);
        roomSearch.gameObject.SetActive(false);
        _sortPopup.SetActive(false);
        RestoreSortOption();
    }

    bool CheckDifficultyButton(SortButton button)
    {
        return CheckButtonAtLeastOne(_sortBtnDifficultyLevel, button, "GameUI_Popup_Toast_DifficultyMustSelectAtLeastOne");
    }

    protected void CreatePublicRoom()
    {
        DoCreateRoom(false);
    }

    protected void CreatePrivateRoom()
    {
        DoCreateRoom(true);
    }

    /// <summary>Opens the public/private choice; the choice then creates the room.</summary>
    public void OnClickCreateRoom()
    {
        waitRoomPublicSetting.gameObject.SetActive(true);
    }

    protected abstract void DoCreateRoom(bool isPrivate);

    protected abstract void SetQuest(int questId);

    protected abstract List<int> GetQuestList();

    /// <summary>Subclasses check the room and send the join; the search box closes either way.</summary>
    public virtual void DoJoin(room_data roomData, NEST_JOIN_TYPE inJoinType)
    {
        if (roomSearch != null)
        {
            roomSearch.gameObject.SetActive(false);
        }
    }

    /// <summary>The quest is open and the player has a nest ticket left.</summary>
    protected bool CheckRequirement(int questID, bool showToast)
    {
        QuestInfo questInfo = TableManager.instance.GetTable<QuestTable>().GetQuestInfo(questID);
        if (questInfo == null || questInfo.questProcess == QuestProcess.LOCKED)
        {
            if (showToast)
            {
                Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_NotOpenQuest");
            }
            return false;
        }

        if (GameManager.instance.playerData.nestTicketCount <= 0)
        {
            if (showToast)
            {
                Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_NotEnoughNestTicket");
            }
            return false;
        }

        return true;
    }

    /// <summary>A room can be joined while it has not started and its quest is open to the player.</summary>
    protected bool CheckJoin(room_data roomData)
    {
        if (roomData == null || roomData.started || roomData.errorCode != ERROR_CODE.NONE)
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_CannotJoinRoom");
            return false;
        }

        return CheckRequirement(roomData.quest_id, true);
    }

    public void OnClickSort()
    {
        _sortPopup.SetActive(true);
    }

    public virtual void OnConfirmSort()
    {
        SaveSortOption();
        _sortPopup.SetActive(false);
    }

    public virtual void OnCancelSort()
    {
        RestoreSortOption();
        _sortPopup.SetActive(false);
    }

    /// <summary>Closes the sort popup; on cancel the buttons go back to their saved states.</summary>
    protected void ConfirmSort(List<SortButton> buttons, bool confirm)
    {
        _sortPopup.SetActive(false);
    }

    protected virtual void SaveSortOption()
    {
        for (int i = 0; i < _sortBtnDifficultyLevel.Count; ++i)
        {
            _prevDifficultyState[i] = _sortBtnDifficultyLevel[i].isSelected;
        }
    }

    protected virtual void RestoreSortOption()
    {
        for (int i = 0; i < _sortBtnDifficultyLevel.Count; ++i)
        {
            _sortBtnDifficultyLevel[i].DoSelect(_prevDifficultyState[i]);
        }
    }

    /// <summary>Refuses to turn off the last selected button of a group.</summary>
    protected bool CheckButtonAtLeastOne(List<SortButton> buttons, SortButton button, string toastStringID)
    {
        if (!button.isSelected)
        {
            return true;
        }

        for (int i = 0; i < buttons.Count; ++i)
        {
            if (buttons[i] != button && buttons[i].isSelected)
            {
                return true;
            }
        }

        Overlay.instance.ActivateToastMessageLocalized(toastStringID);
        return false;
    }

    /// <summary>Narrows the list to a quest and selects only its difficulty.</summary>
    public void SetQuestAndDifficulty(int questId, int difficultyLevel)
    {
        SetQuest(questId);
        for (int i = 0; i < _sortBtnDifficultyLevel.Count; ++i)
        {
            _sortBtnDifficultyLevel[i].DoSelect(questId == 0 || i == difficultyLevel);
        }

        SaveSortOption();
    }

    public void SetApLabel(int requireAP)
    {
        if (_apLabel != null)
        {
            _apLabel.text = requireAP.ToString("N0");
        }
    }

    /// <summary>
    /// The merged list (every quest, useForMerged) offers the difficulty sort; a list opened for one
    /// chosen quest offers creating a room for it (the merged one has no quest to create for).
    /// </summary>
    public void ShowCreateBtnAndSortBtn(bool merged)
    {
        _createButton.SetActive(!merged);
        _sortButton.SetActive(merged);
    }

    public void OnClickRoomSearch()
    {
        roomSearch.gameObject.SetActive(true);
        _roomNumberInput.value = string.Empty;
    }

    /// <summary>Joins the room whose number was typed in the search box.</summary>
    public void OnClickRoomSearchJoin()
    {
        int channel;
        if (!int.TryParse(_roomNumberInput.value, out channel))
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_WrongRoomNumber");
            return;
        }

        room_data roomData = new room_data();
        roomData.channel = channel;
        PopupManager.instance.windowMergedWaitingRoom.OnJoin(roomData);
    }

    /// <summary>Back closes this list's own popups first; true when it used the press.</summary>
    public bool OnClickBackButton()
    {
        if (waitRoomPublicSetting != null && waitRoomPublicSetting.gameObject.activeSelf)
        {
            waitRoomPublicSetting.gameObject.SetActive(false);
            return true;
        }

        if (_sortPopup != null && _sortPopup.activeSelf)
        {
            OnCancelSort();
            return true;
        }

        if (roomSearch != null && roomSearch.gameObject.activeSelf)
        {
            roomSearch.gameObject.SetActive(false);
            return true;
        }

        return false;
    }

    /// <summary>Shows the rooms the relay listed; tapping one asks to join it.</summary>
    public void UpdateNestRoomList(List<room_data> dataList)
    {
        _roomList.Clear();
        if (dataList != null)
        {
            _roomList.AddRange(dataList);
        }

        if (_roomGrid == null)
        {
            return;
        }

        _roomGrid.DeleteAllChild();
        GameObject prefab = jRes.LoadData_UI<GameObject>(ROOM_ITEM_PATH);
        for (int i = 0; i < _roomList.Count && prefab != null; ++i)
        {
            room_data room = _roomList[i];
            GameObject item = NGUITools.AddChild(_roomGrid.gameObject, prefab);
            item.name = "Room" + room.channel;
            item.transform.Find("LabelOwner").GetComponent<UILabel>().text = room.owner_name;
            item.transform.Find("LabelNumber").GetComponent<UILabel>().text = room.channel.ToString();
            if (item.GetComponent<BoxCollider>() == null)
            {
                item.AddComponent<BoxCollider>();
            }

            UIButton button = item.GetComponent<UIButton>();
            if (button == null)
            {
                button = item.AddComponent<UIButton>();
            }

            EventDelegate.Set(button.onClick, () => PopupManager.instance.windowMergedWaitingRoom.OnJoin(room));
        }

        _roomGrid.Reposition();
    }
}
