using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Ui
{
    // The yes/no popup (TwoButtonPopup) wires its buttons in code with EventDelegate.Set; PopupManager opens it and
    // runs the callback of the button the player taps through UICamera.
    public class NguiTapTests
    {
        private static PopupManager StartGame()
        {
            EngineLoop.Reset();
            EngineLoop.Init(Path.Combine(AppContext.BaseDirectory, "Resources"), Path.Combine(Path.GetTempPath(), "t1-ui-" + Guid.NewGuid().ToString("N")));
            var gm = new GameObject("GameManager").AddComponent<GameManager>();
            gm.enabled = false; // Awake only: the title mode (Start) is not part of these tests
            return PopupManager.instance;
        }

        [Fact]
        public void TappingYesRunsTheOkCallbackAndClosesThePopup()
        {
            PopupManager popups = StartGame();
            int yes = 0, no = 0;
            popups.ShowTwobuttonPopup("Leave the party?", "Yes", () => yes++, "No", () => no++);
            TwoButtonPopup popup = UnityEngine.Object.FindObjectOfType<TwoButtonPopup>();
            Assert.True(popup.gameObject.activeInHierarchy);
            Assert.Equal("Yes", popup.button1Label.text);
            EngineLoop.RunFrames(10);

            UICamera.Tap(popup.button1.gameObject);

            Assert.Equal(1, yes);
            Assert.Equal(0, no);
            Assert.False(popup.gameObject.activeSelf);
        }

        [Fact]
        public void ShowingAgainDoesNotDoubleTheHandlerAndEarlyOrDisabledTapsDoNothing()
        {
            PopupManager popups = StartGame();
            int first = 0, second = 0, no = 0;
            popups.ShowTwobuttonPopup("A", "Yes", () => first++, "No", () => no++);
            popups.ShowTwobuttonPopup("B", "Yes", () => second++, "No", () => no++);
            TwoButtonPopup popup = UnityEngine.Object.FindObjectOfType<TwoButtonPopup>();

            // A tap in the instant the popup opened is ignored (PopupManager's open delay).
            UICamera.Tap(popup.button2.gameObject);
            Assert.Equal(0, no);
            Assert.True(popup.gameObject.activeSelf);

            EngineLoop.RunFrames(10);
            popup.button2.isEnabled = false;
            UICamera.Tap(popup.button2.gameObject);
            Assert.Equal(0, no);

            popup.button2.isEnabled = true;
            UICamera.Tap(popup.button2.gameObject);
            Assert.Equal(1, no);
            Assert.Equal(0, first + second);
            Assert.Single(popup.button2.onClick);
        }
    }
}
