/*
 * Opens a GameWorld without a server and drives the UI by tapping objects directly through
 * UICamera.Tap. The first test checks the guild dismiss window's place, width, name check and
 * cancel. The second checks that a popup opened from another popup's OK callback stays open until
 * its own button is tapped.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Ui
{
    public class WindowTests
    {
        [Fact]
        public void GuildDismissWindowOpensUnderWindowListAndItsOkButtonRefusesAWrongName()
        {
            // Output written here is searched for the "[Toast]" text.
            var log = new StringWriter();
            GameManager gm = GameWorld.Open(log);
            gm.guild = new Guild();
            gm.guild.guildInfo = new GuildData();
            gm.guild.guildInfo.guildName = "Lions";

            // As WindowGuildMenu.OnClickGuildDismiss opens it.
            WindowGuildDismiss window = WindowManager.instance.GetWindow<WindowGuildDismiss>();
            window.SetWindowActive(true);

            // Joining the names of the parent and grandparent gives the window's place in the
            // hierarchy.
            Assert.Equal("Screen2D/WindowList", window.transform.parent.parent.name + "/" + window.transform.parent.name);
            Assert.Equal(RotationManager.Instance.uirootWidth, window.transform.Find("BackGround").GetComponent<UISprite>().width);
            UIInput input = window.transform.Find("InputBox/Input_GuildName").GetComponent<UIInput>();
            // Differs from the guild's name only in case, so the name check is case-sensitive: the
            // toast is shown and the window stays open.
            input.value = "lions";
            UICamera.Tap(window.transform.Find("InputBox/Btn_Ok").gameObject);
            Assert.Contains("[Toast]", log.ToString());
            Assert.True(window.gameObject.activeSelf);

            UICamera.Tap(window.transform.Find("InputBox/Btn_Cancel").gameObject);
            Assert.False(window.gameObject.activeSelf);
        }

        [Fact]
        public void AnOkCallbackThatOpensTheNextPopupLeavesItOpenForItsOwnButton()
        {
            GameWorld.Open();
            bool second = false;
            PopupManager.instance.ShowTwobuttonPopup("Dismiss?", "Yes", () =>
                PopupManager.instance.ShowOnebuttonPopup("", "Done", "OK", () => second = true), "No");
            // Ten frames let the two-button popup appear.
            EngineLoop.RunFrames(10);

            TwoButtonPopup yesNo = Object.FindObjectOfType<TwoButtonPopup>();
            UICamera.Tap(yesNo.button1.gameObject);
            // Tapping Yes runs the callback, which opens the one-button popup; it must still be
            // visible after the first popup closes.
            Assert.True(PopupManager.instance.IsMsgPopupVisible);

            EngineLoop.RunFrames(10);
            // The one-button popup is found as PopupWindow0, and tapping its OK runs its own
            // callback.
            UICamera.Tap(GameObject.Find("Screen2D/PopupList/PopupWindow0").transform.Find("Window/BtnOk").gameObject);
            Assert.True(second);
            Assert.False(PopupManager.instance.IsMsgPopupVisible);
        }
    }
}
