/*
 * A single row in the dark lair list that shows a lair's title, image, all-clear reward and its
 * entry button. Each UI part is found under the row by child path the first time its property is
 * read, then cached. SetData must be called first: it stores the row's data, which
 * SetAllClearRewardRecv and SetClearButtonEnable later read and change. When the lair is locked, a
 * blind overlay covers the row and names the lair that unlocks it.
 */
using UnityEngine;

public class WindowDarkLairListItem : MonoBehaviour
{
    private UILabel _titleLabel;
    private UITexture _titleImgTexture;

    // Reward info
    private UISprite _rewardItemIconSprite;
    private UILabel _rewardItemNameLabel;

    // Controller
    private UIButton _openButton;
    private UIButton _allClearButton;
    private GameObject _clearObject;

    // 개방 조건이 안되는 경우를 표현
    private GameObject _blindObject;
    private UILabel _blindLabel;
    private UILabel _blindTitleLabel;

    /// <summary>
    /// Row data set by SetData; SetAllClearRewardRecv writes its reward flag directly.
    /// </summary>
    private DarkLairSettingData _darkLairData;

    public UILabel titleLabel
    {
        get {
            // Found by child path on first read and cached; if the path is missing, Find returns
            // null and the GetComponent call throws.
            if(_titleLabel == null) {
                _titleLabel = transform.Find("TitleBox/Title").GetComponent<UILabel>();
            }
            return _titleLabel;
        }
    }

    public UITexture titleImgTexture
    {
        get {
            if(_titleImgTexture == null) {
                _titleImgTexture = transform.Find("TitleImg").GetComponent<UITexture>();
            }
            return _titleImgTexture;
        }
    }

    public UISprite rewardItemIconSprite
    {
        get {
            if(_rewardItemIconSprite == null) {
                _rewardItemIconSprite = transform.Find("ButtonAllClear/ItemIcon").GetComponent<UISprite>();
            }
            return _rewardItemIconSprite;
        }
    }

    public UILabel rewardItemNameLabel
    {
        get {
            if(_rewardItemNameLabel == null) {
                _rewardItemNameLabel = transform.Find("ItemTitle/Title").GetComponent<UILabel>();
            }
            return _rewardItemNameLabel;
        }
    }
    
    public UIButton openButton
    {
        get {
            if(_openButton == null) {
                _openButton = transform.Find("PriceBox").GetComponent<UIButton>();
            }
            return _openButton;
        }
    }

    public UIButton allClearButton
    {
        get {
            if(_allClearButton == null) {
                _allClearButton = transform.Find("ButtonAllClear").GetComponent<UIButton>();
            }
            return _allClearButton;
        }
    }

    public GameObject clearObject
    {
        get {
            if(_clearObject == null) {
                _clearObject = transform.Find("ButtonAllClear/ClearEffect").gameObject;
            }
            return _clearObject;
        }
    }

    public GameObject blindObject
    {
        get {
            if(_blindObject == null) {
                _blindObject = transform.Find("BlindBox").gameObject;
            }
            return _blindObject;
        }
    }

    public UILabel blindLabel
    {
        get {
            if(_blindLabel == null) {
                _blindLabel = transform.Find("BlindBox/Label").GetComponent<UILabel>();
            }
            return _blindLabel;
        }
    }

    public UILabel blindTitleLabel
    {
        get {
            if(_blindTitleLabel == null) {
                _blindTitleLabel = transform.Find("BlindBox/TitleBox/Title").GetComponent<UILabel>();
            }
            return _blindTitleLabel;
        }
    }

    public DarkLairSettingData GetDarkLairData()
    {
        return _darkLairData;
    }

    public void SetData(DarkLairSettingData data)
    {
        _darkLairData = data;

        // 이름, 이미지 세팅
        titleLabel.SetTextByLocalizedString(data.m_DarkLairTitleName);
        blindTitleLabel.SetTextByLocalizedString(data.m_DarkLairTitleName);
        // The card image is loaded by appending the data's image name to a fixed texture folder.
        titleImgTexture.mainTexture = jRes.LoadData_UI<Texture>( "Textures/M4_Textures/UITextures/DarkLairBossImg/" + data.m_DarkLairCardImageName );

        // 보상 아이템 정보 세팅
        rewardItemIconSprite.spriteName = data.m_RewardIcon;
        rewardItemNameLabel.SetTextByLocalizedString(data.m_RewardIcon);

        // A locked lair shows the blind overlay, whose title mirrors the row title.
        if(data.m_QuestProcess == QuestProcess.LOCKED ) {
            blindObject.SetActive(true);

            // Looks up the lair given by m_OpenQuest_Vol1 to name it in the unlock message; if
            // there is no such row, the blind label keeps whatever text it had.
            DarkLairSettingData openableData = TableManager.instance.GetTable<DarkLairTable>( ).GetDarkLairSetting( _darkLairData.m_OpenQuest_Vol1 );

            if ( openableData != null ) {
                blindLabel.SetTextTag( "multiple combined: DarkLairOpenTerms", 
                    TableManager.instance.GetTable<String2Table>( ).GetStringData( "GameUI_Popup_Toast_DarkLairOpenTerms" ),
                    TableManager.instance.GetTable<String2Table>( ).GetStringData( openableData.m_DarkLairTitleName ) );
            }
        }
        else {
            blindObject.SetActive(false);
        }

        // A lair that is cleared and whose reward was already taken shows the "_open" icon
        // variant, so icon "X" becomes "X_open", and its reward button is disabled.
        if ( data.m_QuestProcess == QuestProcess.CLEARED &&
             data.m_ReceivedReward ) {
            rewardItemIconSprite.spriteName = string.Format( "{0}_open", _darkLairData.m_RewardIcon );
            allClearButton.isEnabled = false;
        }
    }

    // 버튼 관련(PriceBox)
    // 개방 상태 및 입장버튼 개방 여부
    public void SetOpenButtonState(bool open, bool buttonActive)
    {
        // When active, exactly one of the "opened" and "closed" children is shown according to
        // open; UpdateColor(true) applies the color change immediately.
        if(buttonActive) {
            openButton.transform.Find("opened").gameObject.SetActive(open);
            openButton.transform.Find("closed").gameObject.SetActive(!open);
            openButton.transform.Find("disabled").gameObject.SetActive(false);
            openButton.defaultColor = Color.white;
            openButton.isEnabled = true;
            openButton.UpdateColor(true);
        }
        else {
            // When inactive, only the "disabled" child is shown, whatever open is.
            openButton.transform.Find("opened").gameObject.SetActive(false);
            openButton.transform.Find("closed").gameObject.SetActive(false);
            openButton.transform.Find("disabled").gameObject.SetActive(true);
            openButton.isEnabled = false;
            openButton.UpdateColor(true);
        }
    }

    public void SetAllClearRewardRecv()
    {
        // Sets the reward flag on the row data so later SetClearButtonEnable calls keep the button
        // disabled.
        _darkLairData.m_ReceivedReward = true;
        rewardItemIconSprite.spriteName = string.Format("{0}_open", _darkLairData.m_RewardIcon);
        allClearButton.isEnabled = false;
    }
    
    public void SetClearButtonEnable(bool isEnable)
    {
        // The enabled state is left alone only for a lair that is both cleared and already
        // rewarded, so a taken reward cannot be re-enabled here; the icon color and clear effect
        // still follow isEnable.
        if ( _darkLairData.m_QuestProcess != QuestProcess.CLEARED ||
            _darkLairData.m_ReceivedReward == false ) {
            allClearButton.isEnabled = isEnable;
        }

        if(isEnable) {
            rewardItemIconSprite.color = Color.white;
        }
        else {
            rewardItemIconSprite.color = Color.gray;
        }

        clearObject.SetActive(isEnable);
    }
}
