using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The salon's powder room: the selected character's face and hair customizing shown with the
/// zoomed salon camera. Back closes an open character select first, then leaves the room.
/// Its rows HairColor and EyesColor hold one choice (Choice0, Choice1, ...) per
/// CharacterCustomizingTable row of the character's class and kind: the worn one marked Select,
/// a locked one (not in the character's open customize ids) marked Lock. A tapped open choice is
/// sent (/new/character/decorate) and worn once the server answers; a locked one is refused with
/// a toast and nothing is sent.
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

        RefreshChoices();
    }

    /// <summary>Marks each row's choices: the character's current look, and the locked ones.</summary>
    private void RefreshChoices()
    {
        if (_characterData == null)
        {
            return;
        }
        CharacterCustomizingTable table = TableManager.instance.GetTable<CharacterCustomizingTable>();
        foreach (CustomizingType type in new[] { CustomizingType.HairColor, CustomizingType.EyesColor })
        {
            for (int index = 0; ; index++)
            {
                CharacterCustomizingData data = table.GetCharacterCustomizingData(_characterData.classType, type, index);
                if (data == null)
                {
                    break;
                }
                Transform choice = transform.Find(type + "/Choice" + index);
                CharacterCustomizingData chosen = data;
                EventDelegate.Set(choice.GetComponent<UIButton>().onClick, delegate() { OnClickChoice(chosen); });
                choice.Find("Select").gameObject.SetActive(IsWorn(data));
                choice.Find("Lock").gameObject.SetActive(_characterData.openCustomizeIDs == null || !_characterData.openCustomizeIDs.Contains(data.uniqueId));
            }
        }
    }

    private bool IsWorn(CharacterCustomizingData data)
    {
        Color color;
        if (data.type == CustomizingType.HairColor)
        {
            return ColorUtility.TryParseHtmlString(data.hairColor[0], out color) && color == _characterData.hairColor1;
        }
        return ColorUtility.TryParseHtmlString(data.eyeColor, out color) && color == _characterData.eyeColor;
    }

    private void OnClickChoice(CharacterCustomizingData data)
    {
        if (_characterData.openCustomizeIDs == null || !_characterData.openCustomizeIDs.Contains(data.uniqueId))
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_CustomizeLocked");
            return;
        }
        PktDecorateCharacter pkt = new PktDecorateCharacter(_characterData, 0,
            data.type == CustomizingType.HairColor ? data.uniqueId : 0, data.type == CustomizingType.EyesColor ? data.uniqueId : 0, 0, 0);
        Overlay.instance.ActivateLoadingIndicatorReq(pkt);
        ApiClient.instance.SendPacket(pkt, OnRecvDecorate, false);
    }

    /// <summary>The server's look is worn: colours, open ids, and the character's hair and face redrawn.</summary>
    private void OnRecvDecorate(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktDecorateCharacter pkt = (PktDecorateCharacter)req;
        if (pkt.IsError())
        {
            return;
        }
        Color color;
        if (ColorUtility.TryParseHtmlString(pkt.response.HairColor1, out color)) _characterData.hairColor1 = color;
        if (ColorUtility.TryParseHtmlString(pkt.response.HairColor2, out color)) _characterData.hairColor2 = color;
        if (ColorUtility.TryParseHtmlString(pkt.response.HairColor3, out color)) _characterData.hairColor3 = color;
        if (ColorUtility.TryParseHtmlString(pkt.response.EyeColor, out color)) _characterData.eyeColor = color;
        _characterData.hairShininess = pkt.response.HairShininess;
        _characterData.hairIntensity = pkt.response.HairIntensity;
        _characterData.openCustomizeIDs = pkt.response.OpenCustomizeIDs;
        if (_characterData.GetActorBody() != null)
        {
            _characterData.GetActorBody().OnChangeParts(_characterData, CharacterPrefabParts.Hair, string.Empty);
            _characterData.GetActorBody().OnChangeParts(_characterData, CharacterPrefabParts.Face, string.Empty);
        }
        RefreshChoices();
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

        if (TryToPopWindow() == false)
        {
            OnExitWindow();
            SetWindowActive(false);
        }
        // The salon's menu comes back, as the dress room's back does.
        if (SalonHud.instance != null)
        {
            SalonHud.instance.ChangeCenterMenu();
        }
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
