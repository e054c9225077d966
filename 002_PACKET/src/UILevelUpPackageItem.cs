using UnityEngine;

/// <summary>
/// One reward row of the level-up package: the level it needs, the reward, and a Get button that
/// works once the level is reached and the reward not yet taken.
/// </summary>
public class UILevelUpPackageItem : MonoBehaviour
{
    public UIButton getButton;
    public UICommonParam commonParam;

    private UILabel _nameLabel;
    private UILabel _countLabel;
    private GameObject _receivedObj;
    private LevelUpRewardItem _data;

    void Awake()
    {
        Bind();
    }

    private void Bind()
    {
        if (getButton == null) getButton = transform.Find("BtnGet").GetComponent<UIButton>();
        if (commonParam == null)
        {
            commonParam = GetComponent<UICommonParam>();
            if (commonParam == null) commonParam = gameObject.AddComponent<UICommonParam>();
        }
        if (_nameLabel == null) _nameLabel = transform.Find("LabelName").GetComponent<UILabel>();
        if (_countLabel == null) _countLabel = transform.Find("LabelCount").GetComponent<UILabel>();
        if (_receivedObj == null) _receivedObj = transform.Find("Received").gameObject;
    }

    public LevelUpRewardItem GetData()
    {
        return _data;
    }

    public void UpdateLevelUpPackageData(LevelUpRewardItem data)
    {
        Bind();
        _data = data;
        commonParam.SetIntParam(0, data.SequenceID);
        _nameLabel.SetTextByLocalizedString(data.LevelPackageNameID);
        _countLabel.text = data.RewardAmount.ToString("N0");

        bool received = data.Receipt != 0;
        bool reachable = data.RewardOn != 0;
        _receivedObj.SetActive(received);
        getButton.isEnabled = reachable && !received;
    }
}
