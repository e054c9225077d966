using UnityEngine;

/// <summary>
/// The (older) equipment screen of the selected character: what it wears, with the inventory
/// opened over it to change pieces. Back closes the inventory first.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowCharacterEquip)]
public class WindowCharacterEquip : BaseMainWindow
{
    /// <summary>Set when something changed what a character wears, so other screens refresh.</summary>
    public static bool IsEquipChanged = false;

    private bool _inventoryWasOpen;

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_CHARACTER_EQUIP;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_CHARACTER;
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        ResetUtilWindowOpenState();
        RefreshCharacterWindow(true);
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        RefreshCharacterWindow(true);
        if (_inventoryWasOpen)
        {
            WindowManager.instance.GetWindow<WindowInventory>().SetWindowActive(true);
        }
    }

    public override void OnPauseWindow()
    {
        HideUtilWindowsForPause();
    }

    public override void OnExitWindow()
    {
        HideUtilWindowsForExit();
    }

    public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
    {
        if (IsActiveWindow<WindowInventory>())
        {
            HideActiveWindow<WindowInventory>();
            _inventoryWasOpen = !saveState;
            gameObject.SetActive(true);
            return true;
        }

        return false;
    }

    public override void ResetUtilWindowOpenState()
    {
        _inventoryWasOpen = false;
    }

    /// <summary>Shows the selected character again (its equipment may have changed).</summary>
    public void RefreshCharacterWindow(bool refreshEquip)
    {
        CharacterData character = GameManager.instance.playerData.GetSelectedCharacterData();
        if (character == null)
        {
            return;
        }

        transform.Find("Character/LabelName").GetComponent<UILabel>().CharacterClassToString(character.classType);
        transform.Find("Character/LabelLevel").GetComponent<UILabel>().text = "Lv." + character.level;
        if (refreshEquip)
        {
            IsEquipChanged = false;
        }
    }
}
