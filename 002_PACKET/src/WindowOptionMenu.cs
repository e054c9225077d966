using UnityEngine;

/// <summary>
/// The options window: graphics quality (high / middle / low), frame rate and anti-aliasing, each
/// a row of choices saved through OptionManager; music and sound effects (off / on), saved through
/// SoundManager. All are kept in PlayerPrefs.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowOption)]
public class WindowOptionMenu : BaseSubWindow
{
    private const int CHOICES = 3;
    private const int SWITCH_CHOICES = 2;

    /// <summary>Marks the saved choices and wires the rows.</summary>
    public void InitOptionWindow()
    {
        OptionManager option = OptionManager.instance;
        SetRow("Graphics", option.optionGraphics, (int value) => OptionManager.instance.SavePrefGraphics(value, true));
        SetRow("FPS", option.optionFPS, (int value) => OptionManager.instance.SavePrefFPS(value, true));
        SetRow("AntiAliasing", option.optionAntiAliasing, (int value) => OptionManager.instance.SavePrefAntiAliasing(value, true));
        SetRow("Bgm", PlayerPrefs.GetInt(SoundManager.KEY_ON_BGM, 1), (int value) =>
        {
            SoundManager.instance.SavePrefOnBgm(value == 1);
            SoundManager.instance.LoadPrefOnBgm();
        }, SWITCH_CHOICES);
        SetRow("Sfx", PlayerPrefs.GetInt(SoundManager.KEY_ON_SFX, 1), (int value) =>
        {
            SoundManager.instance.SavePrefOnSfx(value == 1);
            SoundManager.instance.LoadPrefOnSfx();
        }, SWITCH_CHOICES);

        UIButton close = transform.Find("Window/BtnClose").GetComponent<UIButton>();
        EventDelegate.Set(close.onClick, OnClickBackButton);
    }

    /// <summary>
    /// The support inquiry (Window/BtnInquiry): the form (InquiryView) is shown in place of the options.
    /// </summary>
    public void OnClickInquiry()
    {
        transform.Find("Window").gameObject.SetActive(false);
        transform.Find("Inquiry").gameObject.SetActive(true);
    }

    private void SetRow(string rowName, int selected, System.Action<int> save, int choices = CHOICES)
    {
        for (int i = 0; i < choices; ++i)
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
                SetRow(rowName, value, save, choices);
            });
        }
    }

    public override void OnClickBackButton()
    {
        SetWindowActive(false);
    }
}
