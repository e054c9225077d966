using UnityEngine;

/// <summary>
/// The character-creation screen's frame. Back leaves creation: to the village when the player
/// already has a character, otherwise (first character) it asks whether to quit the game.
/// </summary>
public class CharacterCreate : MonoBehaviour
{
    public void OnBackButton()
    {
        if (PopupManager.instance.IsMsgPopupActive())
        {
            return;
        }

        if (GameManager.instance.playerData != null && GameManager.instance.playerData.characterDataList.Count > 0)
        {
            GameManager.instance.ChangeMode(GameManager.GameMode.VILLAGE);
            return;
        }

        PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_QuitGame", "GameUI_Common_Yes", Application.Quit, "GameUI_Common_No", null);
    }
}
