using UnityEngine;

/// <summary>
/// The options window: graphics quality (high / middle / low), frame rate and anti-aliasing, each
/// a row of choices saved through OptionManager.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowOption)]
public class WindowOptionMenu : BaseSubWindow
{
    private const int CHOICES = 3;

    /// <summary>Marks the saved choices and wires the rows.</summary>
    public void InitOptionWindow()
    {
        OptionManager option = OptionManager.instance;
        SetRow("Graphics", option.optionGraphics, (int value) => OptionManager.instance.SavePrefGraphics(value, true));
        SetRow("FPS", option.optionFPS, (int value) => OptionManager.instance.SavePrefFPS(value, true));
        SetRow("AntiAliasing", option.optionAntiAliasing, (int value) => OptionManager.instance.SavePrefAntiAliasing(value, true));

        UIButton close = transform.Find("Window/BtnClose").GetComponent<UIButton>();
        EventDelegate.Set(close.onClick, OnClickBackButton);
    }

    private void SetRow(string rowName, int selected, System.Action<int> save)
    {
        for (int i = 0; i < CHOICES; ++i)
        {
            Transform choice = transform.Find(string.Format("Window/{0}/Choice{1}", rowName, i));
            choice.Find("Select").gameObject.SetActive(i == selected);

            UIButton button = choice.GetComponent<UIButton>();
            if (button == null)
            {
                button = choice.gameObject.AddComponent<UIButton>();
            }

            int value = i;
            EventDelegate.Set(button.onClick, () =>
            {
                save(value);
                SetRow(rowName, value, save);
            });
        }
    }

    public override void OnClickBackButton()
    {
        SetWindowActive(false);
    }
}
