/*
 * Builds a character-selection window whose centered character drives the rest of the screen.
 * Awake finds child widgets by path and spawns one illustration per entry in the player's
 * character list into a scrolling grid. Init then builds one page icon per character and runs the
 * scroll-stop handler. That handler reads whichever illustration is centered and syncs the leader
 * marker, the player's selected-character GUID, the checked page icon and the equip set box. Equip
 * display type and leader changes are pushed to the equip box, game mode controller and menu
 * window through GameManager.instance.playerData.
 */
using UnityEngine;


[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowCharacter)]
public class WindowCharacter : BaseWindow
{

    private UIScrollView _characterScrollView;
    private UIGrid _characterBoxGrid;
    private UICenterOnChild _centerOnChild;
    /// <summary>
    /// Filled in characterDataList order, so slot i holds the illustration for character i and the
    /// grid child named i.
    /// </summary>
    private CharacterIllust[] _characterList;

    private UI_CheckBoxGroup _checkBoxGroup;
    private UIGrid _checkBoxGroupGrid;
    private GameObject _pageIconObj;

    private GameObject _selectSprite;
    private EquipSetBox _equipSetBox;
    private UILabel _displayLabel;

    private IconDisplayType _iconDisplayType;

    public UICenterOnChild centerOnChild { get { return _centerOnChild; } }
    public EquipSetBox equipSetBox { get { return _equipSetBox; } }
    public UICenterOnChild equipSetBoxCenter { get { return equipSetBox.centerOnChild; } }

    void Start() 
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Awake()
    {
        if(_characterScrollView == null)
        {
            _characterScrollView = transform.Find("CharacterBox/Scroll View").GetComponent<UIScrollView>();
            // Every time the scroll view stops, the centered character is re-read and the
            // dependent widgets are updated.
            _characterScrollView.onStoppedMoving = OnCharacterScrollStop;
        }
        if(_centerOnChild == null)
        {
            _centerOnChild = transform.Find("CharacterBox/Scroll View/Grid").GetComponent<UICenterOnChild>();
        }
        if(_selectSprite == null)
        {
            _selectSprite = transform.Find("CharacterBox/Panel/LeaderChange/Select").gameObject;
        }
        if(_characterBoxGrid == null)
        {
            _characterBoxGrid = transform.Find("CharacterBox/Scroll View/Grid").GetComponent<UIGrid>();
            // The grid is emptied before spawning, so its children are only the illustrations
            // created below.
            _characterBoxGrid.DeleteAllChild();

            _characterList = new CharacterIllust[GameManager.instance.playerData.characterDataList.Count];

            for(int i = 0; i < GameManager.instance.playerData.characterDataList.Count; i++)
            {
                GameObject characterObj = NGUITools.AddChild(_characterBoxGrid.gameObject, jRes.LoadData<GameObject>(
                    "UI/M4_UI/CharacterUI/Character2D", "None"));

                // The child's name is its index as text; OnCharacterScrollStop parses it back with
                // int.Parse, so any non-numeric name would throw there.
                characterObj.name = i.ToString();

                _characterList[i] = characterObj.GetComponent<CharacterIllust>();
                _characterList[i].SetCharacterData(GameManager.instance.playerData.characterDataList[i]);
            }

            _characterBoxGrid.Reposition();
        }
        if(_checkBoxGroup == null)
        {
            _checkBoxGroup = transform.Find("CharacterBox/Panel/PageIcon").GetComponent<UI_CheckBoxGroup>();
        }
        if(_checkBoxGroupGrid == null)
        {
            _checkBoxGroupGrid = transform.Find("CharacterBox/Panel/PageIcon").GetComponent<UIGrid>();
        }
        if (_pageIconObj == null)
        {
            _pageIconObj = jRes.LoadData<GameObject>("UI/M4_UI/PageIcon", "None");
        }

        if(_equipSetBox == null)
        {
            _equipSetBox = transform.Find("EquipBox").GetComponent<EquipSetBox>();
        }

        if(_displayLabel == null)
        {
            _displayLabel = transform.Find("ButtonInfo/LabelEquipType").GetComponent<UILabel>();
        }
    }
  
    public override void Init(object init)
    {
        SetPageIcon();

        OnCharacterScrollStop();
    }

    public override void Close()
    {
       
    }

    void OnEnable()
    {
        // Each time the window is enabled the display type returns to RARITY and the label shows
        // the enum name.
        _iconDisplayType = IconDisplayType.RARITY;
        _displayLabel.text = _iconDisplayType.ToString();
    }

    public void OnDisplayType()
    {
        int value = (int)_iconDisplayType + 1;
        // Steps through the enum by integer value: from value 4 the step gives 5 and wraps to
        // RARITY, otherwise the next value is cast directly.
        if (value >= 5)
        {
            _iconDisplayType = IconDisplayType.RARITY;
        }
        else
        {
            _iconDisplayType = (IconDisplayType)value;
        }
        _displayLabel.text = _iconDisplayType.ToString();

        _equipSetBox.ChangeDisplayType(_iconDisplayType);
    }

    public void SetCharacterBoxList()
    {

    }

    /// <summary>
    /// Opens the info window by activating it; nothing about the selected character is passed here.
    /// </summary>
    public void OnClickInfo()
    {
        WindowCharacterInfo window = WindowManager.instance.GetWindow<WindowCharacterInfo>();
        window.gameObject.SetActive(true);
    }

    private void SetPageIcon()
    {
        // Old icons are destroyed and the list cleared so repeated Init calls don't stack icons;
        // list position i then matches character i.
        NGUITools.DestroyChildren(_checkBoxGroupGrid.transform);
        _checkBoxGroup.checkBoxGroupList.Clear();

        for (int i = 0; i < GameManager.instance.playerData.characterDataList.Count; i++)
        {
            GameObject obj = NGUITools.AddChild(_checkBoxGroupGrid.gameObject, _pageIconObj);
            _checkBoxGroup.checkBoxGroupList.Add(obj.GetComponent<UI_CheckBox>());
        }

        _checkBoxGroupGrid.Reposition();
    }

    public void OnChangeLeader()
    {
        CharacterIllust illust = _centerOnChild.centeredObject.GetComponent<CharacterIllust>();

        // Only a different character triggers the mode controller change and the leader update;
        // re-selecting the current leader just refreshes the menu below.
        if (illust.characterGUID != GameManager.instance.playerData.leaderCharacterGuid)
        {
            // Direct cast, so this expects the current game mode controller to be a
            // VillageModeController.
            VillageModeController controller = (VillageModeController)GameManager.instance.currentGameModeController;
            controller.ChangeMainCharacter(illust.characterGUID);

            //항상 메뉴윈도우와 캐릭터윈도우는 같은 캐릭터를 대표캐릭터로 등록한다.
            GameManager.instance.playerData.leaderCharacterGuid = illust.characterGUID;

            // The centered character is now the leader, so its select marker is shown.
            _selectSprite.SetActive(true);
        }

        WindowCharacterMenu window = WindowManager.instance.GetWindow<WindowCharacterMenu>();
        window.RefreshMainCharacterInfo();
    }

    public void OnCharacterScrollStop()
    {
        // When nothing is centered yet, as on the first Init, Recenter is asked to choose one
        // before centeredObject is read below.
        if(_centerOnChild.centeredObject == null)
        {
            _centerOnChild.Recenter();
        }

        CharacterIllust illust = _centerOnChild.centeredObject.GetComponent<CharacterIllust>();
        _selectSprite.SetActive(illust.characterGUID == GameManager.instance.playerData.leaderCharacterGuid);

        GameManager.instance.playerData.selectedCharacterGuid = illust.characterGUID;

        // Recovers the grid index from the name set in Awake, e.g. child "2" checks the third page
        // icon.
        int indexValue = int.Parse(_centerOnChild.centeredObject.name);
        
        _checkBoxGroup.SetCheckBoxState(indexValue, true);

        // A newly centered character always starts its equip set box at index 0.
        _equipSetBox.SetEquipSetBoxList(illust.characterGUID, 0);
    }

    public void RefreshEquipSetBoxList(int index)
    {
        CharacterIllust illust = _centerOnChild.centeredObject.GetComponent<CharacterIllust>();
        // Unlike the scroll-stop path, this keeps the caller's equip set index for the same
        // centered character.
        _equipSetBox.SetEquipSetBoxList(illust.characterGUID, index);

        //장착한 장비의 변화가 생겼을 수 있으므로 업데이트
        int selectedCharacterIndex = 0;
        selectedCharacterIndex = GameManager.instance.playerData.GetSelectedCharacterIndex();
        // Relies on GetSelectedCharacterIndex matching the position in _characterList, which
        // follows characterDataList order.
        _characterList[selectedCharacterIndex].SetCharacterData(GameManager.instance.playerData.GetSelectedCharacterData());
    }

    public override void OnBack()
    {
        base.OnBack();

        // After the base back handling, the window hides itself by deactivating its GameObject.
        gameObject.SetActive(false);
    }
}
