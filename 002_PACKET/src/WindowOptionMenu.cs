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

        WireInquiry();
    }

    /// <summary>
    /// The support inquiry: the form (InquiryView) opens from the options (Window/BtnInquiry) over
    /// them, and its review (InquiryCheckView) sends it; each button calls its view's handler.
    /// </summary>
    private void WireInquiry()
    {
        GameObject optionMain = transform.Find("Window").gameObject;
        InquiryView form = transform.Find("Inquiry").GetComponent<InquiryView>();
        InquiryCheckView check = transform.Find("InquiryCheck").GetComponent<InquiryCheckView>();
        if (form.inquirtCheckView != check)
        {
            form.inquirtCheckView.gameObject.SetActive(false);
            form.inquirtCheckView = check;
        }
        check.inquirtView = form;
        check.optionMain = optionMain;
        form.inquiryTypeListObj.SetActive(false);
        optionMain.SetActive(true);
        form.gameObject.SetActive(false);
        check.gameObject.SetActive(false);

        SetButton(optionMain.transform, "BtnInquiry", () =>
        {
            optionMain.SetActive(false);
            form.gameObject.SetActive(true);
        });
        SetButton(form.needReplyButton.transform, string.Empty, form.OnClickNeedReply);
        SetButton(form.inquiryTypeButton.transform, string.Empty, form.OnClickInquiryTypeButton);
        SetButton(form.inquiryTypeListObj.transform, "Type1", form.OnClickInquiryTypeSelect1);
        SetButton(form.inquiryTypeListObj.transform, "Type2", form.OnClickInquiryTypeSelect2);
        SetButton(form.inquiryTypeListObj.transform, "Type3", form.OnClickInquiryTypeSelect3);
        SetButton(form.inquiryTypeListObj.transform, "Type4", form.OnClickInquiryTypeSelect4);
        SetButton(form.transform, "BtnOk", form.OnClickOK);
        SetButton(check.transform, "BtnOk", check.OnClickOK);
        SetButton(check.transform, "BtnCancel", check.OnClickCancel);
    }

    private static void SetButton(Transform parent, string path, EventDelegate.Callback onClick)
    {
        Transform target = string.IsNullOrEmpty(path) ? parent : parent.Find(path);
        UIButton button = target.GetComponent<UIButton>();
        if (button == null)
        {
            button = target.gameObject.AddComponent<UIButton>();
        }
        EventDelegate.Set(button.onClick, onClick);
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
