/*
 * Lists the player's own characters and the friends who can accompany a quest in two scrolling
 * grids, shows one grid at a time, and forwards picks to the team select window. Init loads the
 * mission and fills the own-character grid, then ChangeTeamType switches panels and rebuilds the
 * friend grid each time that panel is opened. AddItem builds one box per entry from a prefab and
 * wires its button to OnMyCharacterSelect or OnFriendSelect, passing the box itself. The selection
 * methods hand data to WindowTeamSelect's teamSelectbox and then update the highlight on the
 * matching boxes.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeamListBox : MonoBehaviour {

    /// <summary>
    /// Both arrays are indexed by (int)TeamSelectType, so TEAM and FRIEND must map to 0 and 1 to
    /// fit the two slots.
    /// </summary>
    GameObject[] _teamListBoxObj;
    UIGrid[]     _grid;
    /// <summary>
    /// Boxes from both grids end up here: the own-character AddItem clears it, but the friend
    /// AddItem only appends, so friend boxes built later sit after the own-character ones.
    /// </summary>
    List<CharacterBox> _myCharacterBoxList = new List<CharacterBox>();

    QuestInfo _questInfo;
    MissionInfo _missionInfo;
    TeamSelectType _teamSelectType = TeamSelectType.NONE;

	void Start () {
		
	}
	
	void Update () {
		
	}

    void Awake()
    {
        if (_teamListBoxObj == null)
        {
            _teamListBoxObj = new GameObject[2];
            _teamListBoxObj[(int)TeamSelectType.TEAM] = transform.Find("TeamListBox").gameObject;
            _teamListBoxObj[(int)TeamSelectType.FRIEND] = transform.Find("FriendListBox").gameObject;
        }

        if (_grid == null)
        {
            _grid = new UIGrid[2];
            _grid[(int)TeamSelectType.TEAM] = _teamListBoxObj[(int)TeamSelectType.TEAM].transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
            _grid[(int)TeamSelectType.FRIEND] = _teamListBoxObj[(int)TeamSelectType.FRIEND].transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
        }
    }

    /// <summary>
    /// Uses _grid, so Awake must already have run; questInfo is kept because ChangeTeamType later
    /// filters friends by its elemental type.
    /// </summary>
    public void Init(QuestInfo questInfo)
    {
        _questInfo = questInfo;
        _missionInfo = TableManager.instance.GetTable<QuestTable>().GetMissionInfo(_questInfo.missionID);
        AddItem(_missionInfo, GameManager.instance.playerData.characterDataList, _grid[(int)TeamSelectType.TEAM]);
        ChangeTeamType(TeamSelectType.TEAM);
    }

    /// <summary>
    /// Because the type is NONE after disabling, the first ChangeTeamType after the panel comes
    /// back always runs instead of returning early.
    /// </summary>
    void OnDisable()
    {
        // 여기서만 NONE으로바꾼다.
        _teamSelectType = TeamSelectType.NONE;
    }

    /// <summary>
    /// Returns false and changes nothing when the type is already shown. From NONE the previous
    /// index falls to FRIEND; for example, the Init call from NONE to TEAM hides the friend panel
    /// and shows the team panel.
    /// </summary>
    public bool ChangeTeamType(TeamSelectType type)
    {
        if (_teamSelectType == type) return false;

        int iPreTeamSelectType = _teamSelectType == TeamSelectType.TEAM ? (int)TeamSelectType.TEAM : (int)TeamSelectType.FRIEND;
        _teamListBoxObj[iPreTeamSelectType].SetActive(false);

        _teamSelectType = type;

        // The friend grid is rebuilt on every switch to FRIEND, while the own-character grid is
        // built only in Init.
        if (_teamSelectType == TeamSelectType.FRIEND)
        {
            // element type가 자신의 타입이여야 되서 상황에 따라서 달라져야한다.
            List<FriendManager.FriendInfo> friendInfoList = FriendManager.instance.GetAccompanyList(_questInfo.elementalType);
            AddItem(_missionInfo, friendInfoList, _grid[(int)TeamSelectType.FRIEND]);
        }

        _teamListBoxObj[(int)_teamSelectType].SetActive(true);
        return true;
    }

    public bool IsSelectedType(TeamSelectType type)
    {
        return _teamSelectType == type;
    }

    public void AddItem(MissionInfo missionInfo, List<CharacterData> characterDataList, UIGrid grid)
    {
        // Old boxes are dropped before rebuilding, so a null list leaves the grid empty.
        _myCharacterBoxList.Clear();
        NGUITools.DestroyChildren(grid.transform);

        if (characterDataList == null)
        {
            return;
        }

        for (int i = 0; i < characterDataList.Count; i++)
        {            
            AddItem(i, characterDataList[i], grid);
        }

        grid.Reposition();
    }

    // 추천 친구 목록, 나를 돕는 친구 목록
    public void AddItem(MissionInfo missionInfo, List<FriendManager.FriendInfo> friendDataList, UIGrid grid)
    {
        NGUITools.DestroyChildren(grid.transform);

        if (friendDataList == null)
        {
            return;
        }

        for (int i = 0; i < friendDataList.Count; i++)
        {
            AddItem(i, friendDataList[i], grid, true);
        }
        grid.Reposition();

        // After the rebuild, the friend already chosen in the window is highlighted again among
        // the new boxes.
        WindowTeamSelect window = WindowManager.instance.GetWindow<WindowTeamSelect>();
        OnSelectedFriendBox(window.teamSelectbox.friendGUID);
    }

    void AddItem(int iIndex, ITeamListData data, UIGrid grid, bool isFriend = false)
    {
		GameObject prefab = null;
		if(prefab == null)
		{
			if (false == isFriend) prefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/CharcterBox", "None");
				else prefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/FriendBox", "None");
		}   
		
        GameObject obj = NGUITools.AddChild(grid.gameObject, prefab);
        CharacterBox characterBox = obj.GetComponent<CharacterBox>();

            characterBox.SetCharacterData(data);
            // Names are numbered from one: index 0 with the FriendBox prefab gives "FriendBox1".
            obj.name = prefab.name + (iIndex + 1);

            _myCharacterBoxList.Add(characterBox);

            // 친구일때만 세팅
            if (characterBox as FriendBox != null)
            {
                // Only friend boxes receive the window's detail handler, which their detail button
                // calls.
                WindowTeamSelect window = WindowManager.instance.GetWindow<WindowTeamSelect>();
                (characterBox as FriendBox).OnDetailHandler = window.OnDetailHandler;
            }

            UIButton characterButton = characterBox.boxButton;
            // Replacing the list drops any handlers set on the prefab, so each click calls exactly
            // one method, found by name on this component.
            characterButton.onClick = new List<EventDelegate>();

            if (false == isFriend) characterButton.onClick.Add(new EventDelegate(this, "OnMyCharacterSelect"));
                    else characterButton.onClick.Add(new EventDelegate(this, "OnFriendSelect"));

            EventDelegate.Parameter parameter = new EventDelegate.Parameter(characterBox);
            // The handler's first argument is set to this box, so OnMyCharacterSelect or
            // OnFriendSelect receives the clicked box.
            characterButton.onClick[0].parameters[0] = parameter;
    }

    /// <summary>
    /// Sends the first box with a matching guid through OnMyCharacterSelect, so this call takes the
    /// same path as a click; boxes without character data are skipped.
    /// </summary>
    public void OnMyCharacterDeSelect(CharacterKeyType inGUID)
    {
        for (int i = 0; i < _myCharacterBoxList.Count; i++)
        {
            if (null != _myCharacterBoxList[i].characterData)
            {
                if (_myCharacterBoxList[i].guid == inGUID)
                {
                    OnMyCharacterSelect(_myCharacterBoxList[i]);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Matches player keys only among FriendBox entries and routes the first match through
    /// OnFriendSelect.
    /// </summary>
    public void OnMyCharacterDeSelect(PlayerKeyType inGUID)
    {
        for (int i = 0; i < _myCharacterBoxList.Count; i++)
        {
                FriendBox friend = _myCharacterBoxList[i] as FriendBox;
                if (friend != null)
                {
                    if (friend.guid == inGUID)
                    {
                        OnFriendSelect(_myCharacterBoxList[i]);
                        break;
                    }
                }
        }
    }


    public void OnMyCharacterSelect(CharacterBox characterBox)
    {
        WindowTeamSelect window = WindowManager.instance.GetWindow<WindowTeamSelect>();
        // The box is marked only when teamSelectbox accepts the character.
        if (true == window.teamSelectbox.AddMyCharacterList(characterBox.characterData))
        {
            characterBox.OnSelectBox();
        }
    }

    public void OnFriendSelect(CharacterBox characterBox)
    {
        FriendBox friendBox = (characterBox as FriendBox);
        WindowTeamSelect window = WindowManager.instance.GetWindow<WindowTeamSelect>();
        // The friend is passed on unconditionally, then OnSelectedFriendBox highlights its box and
        // clears every other friend box, so at most one friend box looks selected.
        window.teamSelectbox.AddFriend(friendBox.friendData);
        OnSelectedFriendBox(friendBox.friendData.guid);
    }

    public void OnSelectedFriendBox(PlayerKeyType guid)
    {
        List<Transform> boxes = _grid[(int)TeamSelectType.FRIEND].GetChildList();

        for (int i = 0; i < boxes.Count; i++)
        {
            // Every child of the friend grid is expected to carry a FriendBox.
            FriendBox box = boxes[i].GetComponent<FriendBox>();
            if (box.friendData.guid == guid)
            {
                box.OnSelectBox();
            }
            else
            {
                box.SetSelectBox(false);
            }
        }
    }

    /// <summary>
    /// Stops at the first match and leaves other boxes as they are, unlike the friend version.
    /// </summary>
    public void OnSelectedCharacterBox(CharacterKeyType guid, TeamSelectType type)
    {
        List<Transform> boxes = _grid[(int)type].GetChildList();

        for (int i = 0; i < boxes.Count; i++)
        {
            CharacterBox box = boxes[i].GetComponent<CharacterBox>();
            if (box.characterData.guid == guid)
            {
                box.OnSelectBox();
                break;
            }
        }
    }
}
