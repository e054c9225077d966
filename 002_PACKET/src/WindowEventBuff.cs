/*
 * Shows the player's currently open event buffs in a scrolling grid. Each time the window is
 * enabled it flags its main menu button and rebuilds the list. The list keeps only buffs that
 * EventQuestOpenTime reports as open at server time and that have matching table data, and it
 * creates one prefab item per buff. Disabling the window clears the button flag again.
 */
using System;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowEventBuff)]
public class WindowEventBuff : BaseSubWindow
{
    public GameObject eventBuffItemPrefab;
    private UIScrollView _scrollView;
    private UIGrid _grid;

    private int m_ClearCount;
    private int m_NumGridItems;

    private void Awake()
    {
        // Both lookups are relative to this window's transform. They run in Awake, which Unity
        // calls before OnEnable, so UpdateList can use them.
        _scrollView = transform.Find("Window/Scroll View").GetComponent<UIScrollView>();
        _grid = transform.Find("Window/Scroll View/Grid").GetComponent<UIGrid>();
    }

    public override void Close()
    {
    }

    private void OnEnable()
    {
        // The HUD button state is updated only when a village HUD and its UI exist.
        if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowEventBuff, true);

        UpdateList();
    }

    private void OnDisable()
    {
        if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowEventBuff, false);
    }

    public void OnCloseButton()
    {
        SetWindowActive(false);
    }

    public void UpdateList()
    {
        // Removes the previous items first, so calling this repeatedly does not duplicate entries.
        NGUITools.DestroyChildren(_grid.transform);

        _scrollView.SetDragAmount(0f, 0f, false);

        int index = 0;
        // Server time, not device time, decides which buffs count as open.
        DateTime now = TimerManager.instance.GetServerTime();
        EventBuffTable eventBuffTable = TableManager.instance.GetTable<EventBuffTable>();

        for (int i = 0; i < GameManager.instance.playerData.eventBuffList.Count; i++)
        {
            JsonEventBuff eventBuff = GameManager.instance.playerData.eventBuffList[i];

            if (EventQuestOpenTime.IsEventBuffOpen(now, eventBuff))
            {
                EventBuffData eventBuffData = eventBuffTable.GetEventBuffData(eventBuff.UniqueID);
                
                if(eventBuffData != null)
                {
                    GameObject go = GameObject.Instantiate(eventBuffItemPrefab);
                    // The suffix is the buff's index in the player's list, so names can skip
                    // numbers when some buffs are filtered out.
                    go.name = eventBuffItemPrefab.name + "_" + i;
                    go.transform.parent = _grid.transform;
                    go.transform.localScale = Vector3.one;
                    // Scale and position are reset after parenting. The grid assigns the final
                    // positions in Reposition.
                    go.transform.localPosition = Vector3.zero;

                    EventBuffListItem item = go.GetComponent<EventBuffListItem>();
                    item.SetData(this, eventBuff, eventBuffData);

                    ++index;
                }
                else
                {
                    // An open buff with no table data is logged and left out of the list.
                    GLog.Debug.LogError("EventBuffTable Data is NULL! IniqueID is [" + GameManager.instance.playerData.eventBuffList[i].UniqueID + "]");
                }
            }
        }

        // Runs after all items exist: it lays out the new children and then moves the scroll view
        // back to its start.
        _grid.Reposition();
        _scrollView.ResetPosition();
    }

    public override void OnClickBackButton()
    {
        // Back first closes a reward window if one is active. This window closes only when no
        // reward window is showing.
        if (IsActiveWindow<WindowReward>())
        {
            WindowManager.instance.GetWindow<WindowReward>().SetWindowActive(false);
        }
        else
        {
            SetWindowActive(false);
        }
    }
}
