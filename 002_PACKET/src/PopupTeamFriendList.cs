/*
 * Shows a popup listing the friends that can go with a quest of a given elemental type, and lets
 * the player either pick one for the team window or open one friend's character in the user info
 * window. OnShowFriendList clears the grid and rebuilds it through GetFirendBox. GetFirendBox
 * creates a FriendBox from a prefab and wires its click to OnFriendSelect and its detail button to
 * OnDetailHandler. _selectFriendGUID remembers the last chosen friend, so the next rebuild selects
 * that box again. OnDetailHandler asks FriendManager for the friend's data and calls back into
 * OnDetail, which swaps the team window for the user info window; OnCloseUserInfoWindow undoes
 * that swap when the player backs out.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupTeamFriendList : MonoBehaviour
{
	//----- Private Variables -----//
	private UIButton _btnClose;
	private UIGrid _scrollGrid;
	private UIScrollView _scrollView;

	private List<FriendBox> _friendBoxList = new List<FriendBox>();
	/// <summary>
	/// Guid of the chosen friend, where DefaultValue means none; it is written by OnFriendSelect or
	/// through selectFriendGUID and read when the list is rebuilt.
	/// </summary>
	private PlayerKeyType _selectFriendGUID = PlayerKeyType.DefaultValue;
	//----- Protected Variables -----//
	//----- Public Variables -----//
	//----- Public Properties -----//
	public UIGrid scrollGrid
	{
		get
		{
			// Looked up by path on first use and cached, so the Window/Scroll View/Grid hierarchy
			// must exist under this object.
			if( _scrollGrid == null ) { _scrollGrid = this.transform.Find("Window/Scroll View/Grid").GetComponent<UIGrid>(); }
			return _scrollGrid;
		}
	}
	public UIScrollView scrollView
	{
		get
		{
			if( _scrollView == null ) { _scrollView = this.transform.Find("Window/Scroll View").GetComponent<UIScrollView>(); }
			return _scrollView;
		}
	}
	public PlayerKeyType selectFriendGUID
	{
		set { _selectFriendGUID = value; }
	}

	//----- Private Methods -----//
	//----- Protected Methods -----//
	void Awake()
	{
		if( _btnClose == null )
		{
			_btnClose = this.transform.Find( "Window/BtnClose" ).GetComponent<UIButton>();
			// The close handler is added only when onClick is empty, so handlers already set on
			// the button are kept and this one is never added twice.
			if( _btnClose.onClick == null )
			{
				_btnClose.onClick = new List<EventDelegate>();
			}

			if( _btnClose.onClick.Count == 0 )
			{
				_btnClose.onClick.Add( new EventDelegate( this, "OnClosePopupTeamFriendList" ) );
			}
		}
	}
	//----- Public Methods -----//
	private FriendBox GetFirendBox( FriendManager.FriendInfo friendInfo )
	{
		FriendBox friencBox = null;
		// Reuses a box whose friend guid matches and refreshes its data; OnShowFriendList clears
		// the list first, so within one rebuild a match is found only when the same guid appears
		// twice in the input.
		for( int i = 0; i < _friendBoxList.Count; ++i )
		{
			if( _friendBoxList[i].friendData.guid != friendInfo.guid ) { continue; }

			_friendBoxList[i].SetCharacterData( friendInfo );
			friencBox = _friendBoxList[i];
			break;
		}
		if( friencBox == null )
		{
			GameObject objectTemp = null;
			objectTemp = jRes.LoadData<GameObject>( "UI/M4_UI/ScrollViewItem/FriendBox", "None" );
			GameObject friendBoxObj = NGUITools.AddChild( scrollGrid.gameObject, objectTemp );
			friencBox = friendBoxObj.GetComponent<FriendBox>();
			friencBox.SetCharacterData( friendInfo );
			friencBox.OnDetailHandler = OnDetailHandler;

			UIButton btn = friencBox.boxButton;

			if( btn.onClick == null ) { btn.onClick = new List<EventDelegate>(); }

			EventDelegate eventItem = new EventDelegate( this, "OnFriendSelect" );
			// The box itself is passed as the delegate's parameter, so OnFriendSelect receives the
			// clicked box as its CharacterBox argument.
			eventItem.parameters[0] = new EventDelegate.Parameter( friencBox );

			btn.onClick.Add( eventItem );

			_friendBoxList.Add( friencBox );
		}

		return friencBox;
	}

	/// <summary>
	/// 친구 리스트를 출력한다.
	/// </summary>
	/// <param name="questInfo">Quest info.</param>
	public void OnShowFriendList( QuestInfo questInfo )
	{
		// 초기화
		_friendBoxList.Clear();
		scrollGrid.DeleteAllChild();

		List<FriendManager.FriendInfo> info = FriendManager.instance.GetAccompanyList( questInfo.elementalType );
		for( int i = 0 ; i < info.Count ; ++i )
		{
			FriendBox obj = GetFirendBox( info[i] );
			// Names are zero-padded so the Alphabetic sort keeps list order: index 12 becomes
			// "012" and sorts after "002", whereas "12" would sort before "2".
			obj.gameObject.name = string.Format ("{0:000}", i);
		}

		// Selects the previously chosen friend again if they are still in the new list.
		FriendBox frientBox = _friendBoxList.Find( x => x.guid == _selectFriendGUID );
		if( frientBox != null )
		{
			frientBox.OnSelectBox();
		}

		this.gameObject.SetActive( true );
		scrollGrid.sorting = UIGrid.Sorting.Alphabetic;
		// The grid's child list is refreshed before Reposition so the newly added boxes are laid
		// out, and ResetPosition then scrolls back to the start.
		scrollGrid.GetChildList();
		scrollGrid.Reposition();
		scrollView.ResetPosition();
	}

	public void OnFriendSelect( CharacterBox characterBox )
	{
		FriendBox selectItem = characterBox as FriendBox;

		// 친구 선택시
		if( !selectItem.IsAvailable() ) { return; }

		// Clears the one other selected box, if there is one, by calling OnSelectBox on it, which
		// is also how ResetSelectData turns a selection off.
		for( int i = 0; i < _friendBoxList.Count; ++i )
		{
			// 이전 선택 박스가 없는 경우
			if( !_friendBoxList[i].isSelected ) { continue; }
			// 이전 선택과 현재 선택이 같은 경우
			if( _friendBoxList[i].friendData.guid == selectItem.friendData.guid ) { continue; }

			_friendBoxList[i].OnSelectBox();
			break;
		}

		selectItem.OnSelectBox();

		// isSelected is read after the toggle, so clicking the box that was already selected
		// stores DefaultValue.
		_selectFriendGUID = selectItem.isSelected ? selectItem.friendData.guid : PlayerKeyType.DefaultValue;

		WindowTeam windowTeam = WindowManager.instance.GetWindow<WindowTeam>();
		windowTeam.UpdateFriendCharSlotData( selectItem.friendData );

		this.gameObject.SetActive( false );
	}

	public void OnDetailHandler( FriendManager.FriendInfo inFriendInfo )
	{
		// FriendManager loads the friend by userID and then calls OnDetail, which reads the loaded
		// actor from searchedPlayerActor.
		FriendManager.instance.ShowDetail( inFriendInfo.userID, OnDetail );
	}

	public void ResetSelectData()
	{
		// Turns off every selected box but leaves _selectFriendGUID as it is, so a later
		// OnShowFriendList selects that friend again.
		for( int i = 0; i < _friendBoxList.Count; ++i )
		{
			if( !_friendBoxList[i].isSelected )
			{
				continue;
			}

			_friendBoxList[i].OnSelectBox();
		}
	}

	void OnDetail()
	{
		if( FriendManager.instance.searchedPlayerActor != null )
		{
			PlayerActor currentPlayerActor = FriendManager.instance.searchedPlayerActor;
			// The friend's actor is added to team slot 0 here and removed again in
			// OnCloseUserInfoWindow.
			GameManager.instance.currentGameModeController.teamManager.AddActor( 0, currentPlayerActor );

			WindowManager.instance.GetCurrentMainWindow().SetWindowActive( false );
			WindowTeam windowTeam = WindowManager.instance.GetWindow<WindowTeam>();
			windowTeam.SetCloseInitData( false );

			windowTeam.SetWindowActive( false );
			WindowUserInfo windowCharInfo = WindowManager.instance.GetWindow<WindowUserInfo>();
			// Pressing back in the user info window runs OnCloseUserInfoWindow, which restores the
			// windows hidden here.
			windowCharInfo.OnBackOvrrideHandler = OnCloseUserInfoWindow;
			windowCharInfo.SetUserInfo( currentPlayerActor.actorController );
			windowCharInfo.gameObject.SetActive( true );

			// 보유무기 리스트를 안 보여주는 기능.
			PlayerActor myActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor( 1, GameManager.instance.playerData.selectedCharacterGuid );
			// The equipment list is shown only when the player's own selected character, taken
			// from team slot 1, is not the one selected in the team window.
			bool showEquipList = ( windowTeam.IsCharacterSelected( myActor.characterData ) == false );

			// 다른 유저 정보 보기(공헌도 랭킹)에서 왔을 때는 다른 유저 정보만 보이게 하려고 값을 true로 넘김
			( GameManager.instance.currentGameModeController as VillageModeController ).HideOtherUser( true, currentPlayerActor.actorController, showEquipList );
			CameraController.camera3d.SetUserInfoOn( currentPlayerActor.actorController );
			currentPlayerActor.transform.gameObject.SetActive( true );
			// Puts the friend's actor at the origin, turned 180 degrees around Y, playing its idle
			// animation for the info camera.
			currentPlayerActor.transform.position = Vector3.zero;
			currentPlayerActor.transform.rotation = Quaternion.Euler( new Vector3( 0.0f, 180.0f, 0.0f ) );
			currentPlayerActor.actorController.SetAnimation( ActionKind.IDLE, 0, 0.0f, 0.0f, 0.0f, null, null, true, true );

			VillageHud.instance.Hide3dCamera( false );
			VillageHud.instance.ShowUI( false );
		}
	}

	void OnCloseUserInfoWindow()
	{
		WindowManager.instance.GetCurrentMainWindow().SetWindowActive( true );
		WindowTeam windowTeam = WindowManager.instance.GetWindow<WindowTeam>();
		windowTeam.SetWindowActive( true );
		VillageHud.instance.Hide3dCamera( true );
		VillageHud.instance.ShowControlMoveUI( false );

		MainMenuButtonGroup mainMenuButtonGroup = WindowManager.instance.PeekWindow<MainMenuButtonGroup>();
		if( mainMenuButtonGroup != null ) { mainMenuButtonGroup.SetWindowActive( false ); }
		// Relies on searchedPlayerActor still holding the actor that OnDetail added, so it can
		// hide that actor and take it out of the team.
		FriendManager.instance.searchedPlayerActor.transform.gameObject.SetActive( false );
		GameManager.instance.currentGameModeController.teamManager.RemoveActor( FriendManager.instance.searchedPlayerActor.actorController.actor );
	}

	public void OnClosePopupTeamFriendList()
	{
		this.gameObject.SetActive( false );
	}
}
