/*
 * Keeps at most one GameObject of a list active, like radio buttons, and reports changes through
 * the UpdateState callback. On enable it activates the startIndex entry if that entry is not null.
 * The selection is read back as the first active entry. OnClick switches between entries 0 and 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_ToggleBoxGroup : MonoBehaviour
{
    //표시될 인덱스
    public int startIndex = 0;

    //출력물들
    public List<GameObject> _toggleBoxGroupList = new List<GameObject>();

    //변경되었을때
    public EventDelegate.Callback UpdateState = null;

    public List<GameObject> toggleBoxGroupList
    {
        get { return _toggleBoxGroupList; }
    }
    void OnEnable()
    {
        for (int i = 0; i < _toggleBoxGroupList.Count; i++)
        {
            if (_toggleBoxGroupList[i] == null)
            {
                continue;
            }
            if (startIndex == i)
            {
                SetBoxState(_toggleBoxGroupList[i]);
                break;
            }
        }
    }

    public void SetBoxState(GameObject obj)
    {
        for (int i = 0; i < _toggleBoxGroupList.Count; i++)
        {
            _toggleBoxGroupList[i].SetActive(_toggleBoxGroupList[i] == obj);
        }

        if (UpdateState != null)
        {
            UpdateState();
        }
    }

    public void SetBoxState(int index, bool isEvent = true)
    {
        for (int i = 0; i < _toggleBoxGroupList.Count; i++)
        {
            // An index outside the list deactivates every entry, after which GetSelectIndex
            // returns -1. Passing isEvent as false suppresses the callback.
            _toggleBoxGroupList[i].SetActive(i == index);
        }
        if (UpdateState != null)
        {
            if (isEvent)
                UpdateState();
        }
    }

    //-1은 선택이없을떄.
    public int GetSelectIndex()
    {
        for (int i = 0; i < _toggleBoxGroupList.Count; i++)
        {
            if (_toggleBoxGroupList[i].activeSelf)
            {
                return i;
            }
        }
        return -1;
    }
    public GameObject GetSelectObj()
    {
        for (int i = 0; i < _toggleBoxGroupList.Count; i++)
        {
            if (_toggleBoxGroupList[i].activeSelf)
            {
                return _toggleBoxGroupList[i];
            }
        }
        return null;
    }

    public void OnClick()
    {
        int index = GetSelectIndex();
        // Any selection other than 0, including -1 for none, selects entry 0; selection 0 selects
        // entry 1.
        SetBoxState(index != 0 ? 0 : 1);
    }
}
