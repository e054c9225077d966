/*
 * Builds a swipeable character picker. Awake caches the scroll view, grid, centering helper and
 * page-dot controls, and each OnEnable rebuilds one illustration and one page dot per character in
 * the player's data. When scrolling stops, the centered illustration becomes the selected
 * character, its dot is checked and _onChangeCharacter fires.
 */
using UnityEngine;

public class CharacterListBox : MonoBehaviour
{
	private CharacterIllust[] _characterList;
	UIScrollView _characterScrollView;
	UIGrid _grid;
	UICenterOnChild _centerOnChild;
	GameObject _pageIconObj;
	UIGrid _checkBoxGroupGrid;
	UI_CheckBoxGroup _checkBoxGroup;
	
	/// <summary>
	/// Raised at the end of every Init and whenever scrolling settles on a different character;
	/// when null, nothing is notified.
	/// </summary>
	public OnChangeCharacter _onChangeCharacter;
	public delegate void OnChangeCharacter();
	
	public UICenterOnChild centerOnChild
	{
		get { return _centerOnChild; }
	}

	/// <summary>
	/// Set by ActiveSkillPointLabel and never cleared, so every later Init reapplies the label to
	/// the freshly rebuilt illustrations.
	/// </summary>
	bool _skillPointLabel = false;

	
	void Start()
	{	
	}
	
	void Update()
	{
	}
	

	void Awake()
	{
		if(_characterScrollView == null)
		{
			_characterScrollView = transform.Find("Scroll View").GetComponent<UIScrollView>();
			_characterScrollView.onStoppedMoving = OnCharacterScrollStop;
		}
		
		//캐릭터 리스트 페이지 셋팅
		if(_grid == null)
		{
			_grid = transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
			_grid.DeleteAllChild();
		}
		
		//페이지 넘값 아이콘 로드
		if( _pageIconObj == null )
		{
			_pageIconObj = jRes.LoadData<GameObject>("UI/M4_UI/PageIcon");
		}
		if(_centerOnChild == null)
		{
			_centerOnChild = transform.Find("Scroll View/Grid").GetComponent<UICenterOnChild>();
		}
		
		if(_checkBoxGroup == null)
		{
			_checkBoxGroup = transform.Find("Panel/PageIcon").GetComponent<UI_CheckBoxGroup>();
		}
		if(_checkBoxGroupGrid == null)
		{
			_checkBoxGroupGrid = transform.Find("Panel/PageIcon").GetComponent<UIGrid>();
		}

	}


	void OnEnable()
	{
		Init();
	}

	public void Init()
	{
		//캐릭터 페이지 셋팅
		SetPageIcon();
		//UI들 다시 셋팅 (Resource Reload)
		NGUITools.DestroyChildren(_grid.transform);
		
		// The array length matches the data list, and each child is named by its index so
		// OnCharacterScrollStop can parse that name back into a page dot index.
		_characterList = new CharacterIllust[GameManager.instance.playerData.characterDataList.Count];
		for(int i=0; i<GameManager.instance.playerData.characterDataList.Count; i++)
		{
			GameObject _gm = NGUITools.AddChild(_grid.gameObject, jRes.LoadData<GameObject>("UI/M4_UI/CharacterUI/Character2D"));
			_gm.name = i.ToString();
			_characterList[i] = _gm.GetComponent<CharacterIllust>();
			_characterList[i].SetCharacterData(GameManager.instance.playerData.characterDataList[i]);
		}
		_grid.Reposition();

		//ACTIVE SKILLPOINT LABEL
		if(_skillPointLabel)
		{	
			ActiveSkillPointLabel();
		}

		if(_onChangeCharacter != null)
		{	_onChangeCharacter();	}
	}
	
	public void ActiveSkillPointLabel()
	{
		_skillPointLabel = true;

		// Before the first Init only the flag is stored, and the labels appear once Init builds
		// the list.
		if(_characterList == null)
			return;

		for(int i=0; i<GameManager.instance.playerData.characterDataList.Count; i++)
		{
			_characterList[i].ActiveSkillPointLabel();
		}
	}
	
	//페이지 넘값 아이콘 생성
	void SetPageIcon()
	{
		NGUITools.DestroyChildren(_checkBoxGroupGrid.transform);
		_checkBoxGroup.checkBoxGroupList.Clear();
		for(int i=0; i<GameManager.instance.playerData.characterDataList.Count; i++)
		{
			GameObject _gm = NGUITools.AddChild(_checkBoxGroupGrid.gameObject, _pageIconObj);
			_checkBoxGroup.checkBoxGroupList.Add(_gm.GetComponent<UI_CheckBox>());
		}
		// The first dot is checked on every rebuild, whichever character is currently selected.
		_checkBoxGroup.SetCheckBoxState(0, true);
		_checkBoxGroupGrid.Reposition();
	}
	
	public void OnCharacterScrollStop()
	{
		if(_centerOnChild.centeredObject == null)
		{
			_centerOnChild.Recenter();
		}
		
		CharacterIllust currentIllust = _centerOnChild.centeredObject.GetComponent<CharacterIllust>();

		// Scrolls that settle on the already selected character change nothing and raise no
		// callback.
		if( GameManager.instance.playerData.selectedCharacterGuid == currentIllust.characterGUID)
		{	return;	}

		GameManager.instance.playerData.selectedCharacterGuid = currentIllust.characterGUID;

		// The third illustration, for example, is named "2" and checks dot 2.
		int selectedIndex = int.Parse(_centerOnChild.centeredObject.name);
		_checkBoxGroup.SetCheckBoxState(selectedIndex, true);	
		
		if(_onChangeCharacter != null)
		{	_onChangeCharacter();		}
	}
}
