using System;
using UnityEngine;

using EnumFriendInfoType = FriendManager.INFO_TYPE;

/// <summary>
/// 파티원 선택창의 친구 목록에서 포팅되는 친구 데이터
/// </summary>
public class FriendBox : CharacterBox
{
    /// <summary>
    /// 속성 아이콘
    /// </summary>
    UISprite _elementalIcon;

    /// <summary>
    /// 추천 친구 아이콘
    /// </summary>
    GameObject _recommandObject;

    /// <summary>
    /// 해당 아이템 사용 불가능 상태일때 표시될 컨테이너
    /// </summary>
    GameObject _notAvailable;

    /// <summary>
    /// 해당 아이템의 쿨타임 잔여 시간 확인 레이블
    /// </summary>
    UILabel _cooltime;

    /// <summary>
    /// 친구 데이터
    /// </summary>
    FriendManager.FriendInfo _friendData;

    /// <summary>
    /// 친구 포팅 박스의 Properties
    /// </summary>
    public FriendManager.FriendInfo friendData { get { return _friendData; } }


    void Awake()
    {
        Initialize();
    }

    protected override void Initialize()
    {
        base.Initialize();

        if (_elementalIcon == null)
        {
            _elementalIcon = transform.Find("ElementalIcon").GetComponent<UISprite>();
        }

        if (_recommandObject == null)
        {
            _recommandObject = transform.Find("Recommend").gameObject;
        }

        if (_notAvailable == null)
        {
            _notAvailable = transform.Find("NotAvailable").gameObject;
        }

        if (_cooltime == null)
        {
            _cooltime = transform.Find("NotAvailable/Cooltime").GetComponent<UILabel>();
        }
    }

    /// <summary>
    /// data must be a FriendManager.FriendInfo. Any other type makes the cast null, and the next
    /// line throws. This overload does not refresh the cooldown display.
    /// </summary>
    public override void SetCharacterData(ITeamListData data)
    {
        _friendData = (data as FriendManager.FriendInfo);

        _nameLabel.text = _friendData.accountName;
        _characterIcon.SetCharacterData(_friendData);

        _recommandObject.SetActive(_friendData.infoType == EnumFriendInfoType.RECOMMANDED);
        // The sprite name is "icon_" plus the lowercased element name. An element named Fire would
        // need a sprite "icon_fire".
        _elementalIcon.spriteName = string.Format("icon_{0}",
            this.friendData.elementalType.ToString().ToLower());
    }

    public void SetCharacterData(FriendManager.FriendInfo friendData)
    {
        _friendData = friendData;

        _nameLabel.text = _friendData.accountName;
        _characterIcon.SetCharacterData(_friendData);

        _recommandObject.SetActive(_friendData.infoType == EnumFriendInfoType.RECOMMANDED);
        _elementalIcon.spriteName = string.Format("icon_{0}",
            this.friendData.elementalType.ToString().ToLower());

        SetCoolTime();
    }

    /// <summary>
    /// 코인을 사용하여 친구를 대동할 수 있을때까지 남은 시간을 표시할 레이블 텍스트를 설정
    /// </summary>
    void SetCoolTime()
    {
        var remain = FriendManager.instance.GetFellowCoolTimeLeft(_friendData.userID);
        // IsAvailable reads this object's active state, so it is only current after SetCoolTime
        // has run.
        _notAvailable.SetActive(remain > 0);

        // The value is handled as minutes. A value of 150 passes 150 / 60 to the hour string. A
        // value of 60 or less uses the minute string, which is written even when the container is
        // hidden.
        if (remain > 60)
        {
            _cooltime.text = string.Format(TableManager.instance.GetStringData("GameUI_WindowFriend_Hour"), 
                remain / 60);
        }
        else
        {
            _cooltime.text = string.Format(TableManager.instance.GetStringData("GameUI_WindowFriend_Min"),
                remain);
        }
    }

    /// <summary>
    /// 상세 정보를 조회할 수있는 버튼을 클릭시 호출
    /// </summary>
    public void OnClickDetail()
    {
        // TeamListBox assigns OnDetailHandler when it creates the box. It is null before that.
        OnDetailHandler(_friendData);
    }

    /// <summary>
    /// 해당 아이템이 현재 사용 가능한 상태인지 확인
    /// </summary>
    /// <returns>true :  과금 없이 대동 가능 false : false 상태 일때 표시될 notavailble 오브젝트가 활성화 된 경우</returns>
    public bool IsAvailable()
    {
        return !_notAvailable.activeSelf;
    }

    /// <summary>
    /// 친구에게 할당된 player guid
    /// </summary>
    public PlayerKeyType guid { get { return _friendData.guid; } }

    /// <summary>
    /// 선택한 친구에 대한 상세페이지를 표시할 함수
    /// </summary>
    public Action<FriendManager.FriendInfo> OnDetailHandler;
}
