using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The salon's powder room: the selected character's face and hair customizing shown with the
/// zoomed salon camera. Back closes an open character select first, then leaves the room.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowPowderRoom)]
public class WindowPowderRoom : BaseMainWindow
{
    private CharacterData _characterData;
    private List<GameObject> _hideObjPrepareScreenShot;

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_CUSTOMIZE;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_NONE;
    }

    public override void Close()
    {
        OnClickBackButton();
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        _characterData = GameManager.instance.playerData.GetSelectedCharacterData();
        if (_characterData != null)
        {
            transform.Find("TopTitleBox/LabelName").GetComponent<UILabel>().text = _characterData.name;
        }

        EventDelegate.Set(transform.Find("ButtonChangeCharacter").GetComponent<UIButton>().onClick, OnClickChangeCharacter);
        EventDelegate.Set(transform.Find("ButtonBack").GetComponent<UIButton>().onClick, OnClickBackButton);
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        OnEnterWindow(prevWindowID);
    }

    public override void OnExitWindow()
    {
        if (_hideObjPrepareScreenShot != null)
        {
            EndPrepareScreenShot();
        }

        StaticFunction.SetMainMenuButtonGroup(true);
    }

    /// <summary>Picks another character; choosing one comes back into this room.</summary>
    void OnClickChangeCharacter()
    {
        WindowCharacterSelect characterSelect = WindowManager.instance.GetWindow<WindowCharacterSelect>();
        characterSelect.SetWindowActive(true);
        characterSelect.Init(typeof(WindowPowderRoom));
        SetWindowActive(false);
    }

    public override void OnClickBackButton()
    {
        WindowCharacterSelect characterSelect = WindowManager.instance.PeekWindow<WindowCharacterSelect>();
        if (characterSelect != null && characterSelect.IsWindowActive())
        {
            characterSelect.SetWindowActive(false);
            OnEnterWindow(E_MAIN_WINDOW_ID.MW_NONE);
            SetWindowActive(true);
            return;
        }

        if (TryToPopWindow())
        {
            return;
        }

        OnExitWindow();
        SetWindowActive(false);
    }

    /// <summary>Hides the room's own UI so a screenshot shows only the character.</summary>
    public void BeginPrepareScreenShot()
    {
        if (_hideObjPrepareScreenShot == null)
        {
            _hideObjPrepareScreenShot = new List<GameObject>();
            _hideObjPrepareScreenShot.Add(transform.Find("TopTitleBox").gameObject);
            _hideObjPrepareScreenShot.Add(transform.Find("ButtonBack").gameObject);
            _hideObjPrepareScreenShot.Add(transform.Find("ButtonChangeCharacter").gameObject);
        }

        for (int i = 0; i < _hideObjPrepareScreenShot.Count; i++)
        {
            _hideObjPrepareScreenShot[i].SetActive(false);
        }
    }

    public void EndPrepareScreenShot()
    {
        if (_hideObjPrepareScreenShot == null)
        {
            return;
        }

        for (int i = 0; i < _hideObjPrepareScreenShot.Count; i++)
        {
            _hideObjPrepareScreenShot[i].SetActive(true);
        }
    }
}
