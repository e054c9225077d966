/*
 * Drives the item main menu: buttons push the level-up, grade-up, rarity-up, promotion, socket,
 * compose, make and break windows, and the ActiveXInventory helpers swap this menu for an
 * inventory window. m_LastItemMenuType records which inventory was opened so OnResumeWindow can
 * reopen it; back navigation and ResetUtilWindowOpenState clear it. OnEnable and OnDisable pair a
 * subscription to RotationManager orientation changes, which re-lay out the window for landscape
 * or portrait. Awake must run first, because the layout, scroll and icon code all use the
 * references it resolves. Update shows or hides the up and down scroll hints from the scroll bar
 * value.
 */
using System;
using CallbackDefs;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowItemMenu)]
public class WindowItemMenu : BaseMainWindow
{
    private ItemMenuType m_LastItemMenuType;
    private GameObject _inventoryButtonEquipObj;
    private GameObject _inventoryButtonAvatarObj;
    private GameObject _inventoryButtonEtcObj;
    private TweenPosition _npcTweenPos;
    private GameObject _menuButtonListObj;
    private GameObject _titleObj;
    private UITexture _backGroundTexture;
    private UISprite _buttonListBG;
    private GameObject _downIconObj;
    private GameObject _upIconObj;
    public GameObject[] _blindObj;
    private UIScrollBar _scrollBar;
    private Transform _scrollViewTf;
    private float _scrollViewBaseY;

    public WindowItemMenu()
    {
    }

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
      return E_MAIN_WINDOW_ID.MW_ITEM_MENU;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
      return E_MAIN_WINDOW_GROUP.WG_ITEM;
    }

    private void Start()
    {
    }

    private void Update()
    {
      if (!((UnityEngine.Object) this._scrollBar != (UnityEngine.Object) null))
        return;
      if ((double) this._scrollBar.value < 0.00999999977648258 && this._upIconObj.activeSelf)
        this._upIconObj.SetActive(false);
      else if ((double) this._scrollBar.value > 0.00999999977648258 && !this._upIconObj.activeSelf)
        this._upIconObj.SetActive(true);
      if ((double) this._scrollBar.value > 0.99000000953674316 && this._downIconObj.activeSelf)
        this._downIconObj.SetActive(false);
      else
      {
        if ((double) this._scrollBar.value >= 0.99000000953674316 || this._downIconObj.activeSelf)
          return;
        this._downIconObj.SetActive(true);
      }
    }

    private void OnEnable()
    {
      // The subscription is undone in OnDisable; without that, each enable would add another
      // handler. The direct call lays out the window for the current orientation, because no
      // change event arrives on enable.
      RotationManager.Instance.OnOrientationChanged += new RotationManager.OrientationChangedListener(this.OnOrientationChanged);
      this.OnOrientationChanged();
      // Each blind overlay is hidden once its content is open and shown while it is locked.
      // Overlays whose parent name maps to NONE are left as they are.
      if (this._blindObj == null)
        return;
      for (int i = 0; i < this._blindObj.Length; ++i)
      {
        OpenContentID blindObjOpenContentId = this.GetBlindObjOpenContentID(this._blindObj[i]);
        if (blindObjOpenContentId != OpenContentID.NONE)
        {
          if (StaticFunction.OpenContentsInfo(blindObjOpenContentId))
            this._blindObj[i].SetActive(false);
          else
            this._blindObj[i].SetActive(true);
        }
      }
    }

    private OpenContentID GetBlindObjOpenContentID(GameObject obj)
    {
      OpenContentID openContentId = OpenContentID.NONE;
      switch (obj.transform.parent.name)
      {
        case "ButtonLevelUp":
          openContentId = OpenContentID.EQUIP_LEVELUP_QUEST;
          break;
        case "ButtonGradeUp":
          openContentId = OpenContentID.EQUIP_GRADEUP_QUEST;
          break;
        case "ButtonRarityUp":
          openContentId = OpenContentID.EQUIP_RARITYUP_QUEST;
          break;
        case "ButtonSocket":
          openContentId = OpenContentID.EQUIP_SOCKETUP_QUEST;
          break;
        case "ButtonSocketMix":
          openContentId = OpenContentID.ITEM_COMPOSE_QUEST;
          break;
        case "ButtonItemMake":
          openContentId = OpenContentID.EQUIP_MAKE_QUEST;
          break;
        case "ButtonItemPromotion":
          openContentId = OpenContentID.EQUIP_PROMOTIONUP_QUEST;
          break;
        case "ButtonItemBreak":
          openContentId = OpenContentID.EQUIP_BREAK;
          break;
      }
      return openContentId;
    }

    public void OnBlindClick(GameObject obj)
    {
      OpenContentID blindObjOpenContentId = this.GetBlindObjOpenContentID(obj);
      if (blindObjOpenContentId == OpenContentID.NONE)
        return;
      StaticFunction.OpenContentsToastMessage(blindObjOpenContentId);
    }

    private void OnDisable()
    {
      RotationManager.Instance.OnOrientationChanged -= new RotationManager.OrientationChangedListener(this.OnOrientationChanged);
    }

    private void Awake()
    {
      if ((UnityEngine.Object) this._npcTweenPos == (UnityEngine.Object) null)
        this._npcTweenPos = this.transform.Find("Npc").GetComponent<TweenPosition>();
      if ((UnityEngine.Object) this._menuButtonListObj == (UnityEngine.Object) null)
        this._menuButtonListObj = this.transform.Find("MenuButtonList").gameObject;
      if ((UnityEngine.Object) this._titleObj == (UnityEngine.Object) null)
        this._titleObj = this.transform.Find("TitleBox").gameObject;
      if ((UnityEngine.Object) this._backGroundTexture == (UnityEngine.Object) null)
        this._backGroundTexture = this.transform.Find("BackGround").GetComponent<UITexture>();
      if ((UnityEngine.Object) this._buttonListBG == (UnityEngine.Object) null)
        this._buttonListBG = this.transform.Find("MenuButtonList/back").GetComponent<UISprite>();
      if ((UnityEngine.Object) this._scrollViewTf == (UnityEngine.Object) null)
      {
        this._scrollViewTf = this._menuButtonListObj.transform.Find("Scroll View");
        // This is the scroll view's resting Y, captured before any scrolling.
        // ShowMenuButtonAtIndex measures every scroll offset from it.
        this._scrollViewBaseY = this._scrollViewTf.localPosition.y;
      }
      if ((UnityEngine.Object) this._scrollBar == (UnityEngine.Object) null)
        this._scrollBar = this.transform.Find("MenuButtonList/IconBox").GetComponent<UIScrollBar>();
      if ((UnityEngine.Object) this._downIconObj == (UnityEngine.Object) null)
        this._downIconObj = this.transform.Find("MenuButtonList/IconBox/DownIcon").gameObject;
      if (!((UnityEngine.Object) this._upIconObj == (UnityEngine.Object) null))
        return;
      this._upIconObj = this.transform.Find("MenuButtonList/IconBox/UpIcon").gameObject;
    }

    public override void Close()
    {
    }

    public void OnLevelUp()
    {
      // The same pattern repeats for each upgrade button: push the window, mark this menu as the
      // window to return to, and pass null as the equipment.
      WindowLevelUp window = Singleton<WindowManager>.instance.PushWindow<WindowLevelUp>();
      window.preActiveWindow = typeof (WindowItemMenu);
      window.Init((EquipData) null);
    }

    public void OnGradeUp()
    {
      WindowGradeUp window = Singleton<WindowManager>.instance.PushWindow<WindowGradeUp>();
      window.preActiveWindow = typeof (WindowItemMenu);
      window.Init((EquipData) null);
    }

    public void OnRarityUp()
    {
      WindowRarityUp window = Singleton<WindowManager>.instance.PushWindow<WindowRarityUp>();
      window.preActiveWindow = typeof (WindowItemMenu);
      window.Init((EquipData) null);
    }

    public void OnPromotionUp()
    {
      WindowPromotionUp window = Singleton<WindowManager>.instance.PushWindow<WindowPromotionUp>();
      window.preActiveWindow = typeof (WindowItemMenu);
      window.Init((EquipData) null);
    }

    public void OnSocket()
    {
      WindowSocketUp window = Singleton<WindowManager>.instance.PushWindow<WindowSocketUp>();
      window.preActiveWindow = typeof (WindowItemMenu);
      window.Init((EquipData) null);
    }

    public void OnJewelMix()
    {
      // Clearing the last menu type means that resuming after the compose window does not reopen
      // an inventory.
      this.m_LastItemMenuType = ItemMenuType.NONE;
      Singleton<WindowManager>.instance.PushWindow<WindowCompose>();
    }

    public void OnEquipMake()
    {
      WindowEquipMakeBossSelect window = Singleton<WindowManager>.instance.PushWindow<WindowEquipMakeBossSelect>();
      window.Init();
    }

    public void OnEquipBreak()
    {
      WindowEquipBreak window = Singleton<WindowManager>.instance.PushWindow<WindowEquipBreak>();
      window.preActiveWindow = typeof (WindowItemMenu);
      window.Init((EquipData) null);
    }

    private void ActiveEquipInventory(ItemMenuType type)
    {
      WindowInventory window = Singleton<WindowManager>.instance.GetWindow<WindowInventory>();
      window.GetInventoryBox().selectMaxCount = 8;
      window.SetInventory(type);
      switch (type)
      {
        case ItemMenuType.LEVELUP:
          window.GetInventoryBox().SetInventoryItem(null, CharacterEquipParts.None, CharacterClassType.NONE, IconDisplayType.LEVEL, ElementalType.NONE, true);
          break;
        case ItemMenuType.GRADEUP:
          window.GetInventoryBox().SetInventoryItem(null, CharacterEquipParts.None, CharacterClassType.NONE, IconDisplayType.GRADE, ElementalType.NONE, true);
          break;
        case ItemMenuType.RARITYUP:
          window.GetInventoryBox().SetInventoryItem(null, CharacterEquipParts.None, CharacterClassType.NONE, IconDisplayType.RARITY, ElementalType.NONE, true);
          break;
        case ItemMenuType.PROMOTIONUP:
          window.GetInventoryBox().SetInventoryItem(null, CharacterEquipParts.None, CharacterClassType.NONE, IconDisplayType.RARITY, ElementalType.NONE, true);
          break;
        case ItemMenuType.SOCKET:
          window.GetInventoryBox().SetInventoryItem(null, CharacterEquipParts.None, CharacterClassType.NONE, IconDisplayType.SOCKET, ElementalType.NONE, true);
          break;
        default:
          window.GetInventoryBox().SetInventoryItem(null, CharacterEquipParts.None, CharacterClassType.NONE, IconDisplayType.RARITY, ElementalType.NONE, true);
          break;
      }
      window.SetWindowActive(true);
      this.m_LastItemMenuType = type;
      this.SetWindowActive(false);
    }

    private void ActiveAvatarInventory(ItemMenuType type)
    {
      WindowInventory window = Singleton<WindowManager>.instance.GetWindow<WindowInventory>();
      window.GetInventoryBox().selectMaxCount = 8;
      window.SetInventory(type);
      window.GetInventoryBox().SetAvatarInventoryItem(null, CharacterAvatarParts.None, CharacterClassType.NONE, IconDisplayType.RARITY, type != ItemMenuType.AVATAR_SELL, true);
      window.SetWindowActive(true);
      this.m_LastItemMenuType = type;
      this.SetWindowActive(false);
    }

    private void ActiveEtcInventory(ItemMenuType type)
    {
      WindowEtcInventory window = Singleton<WindowManager>.instance.GetWindow<WindowEtcInventory>();
      window.SetInventory(type, EtcItemUseType.ALL, false);
      window.SetWindowActive(true);
      this.m_LastItemMenuType = type;
      this.SetWindowActive(false);
    }

    public override void ResetUtilWindowOpenState()
    {
      this.m_LastItemMenuType = ItemMenuType.NONE;
      this.UpdateNavigatorIcon();
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
      this.ResetUtilWindowOpenState();
    }

    public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
    {
      bool flag = false;
      if (this.IsActiveWindow<WindowInventory>())
      {
        this.HideActiveWindow<WindowInventory>();
        flag = true;
        if (saveState)
          this.m_LastItemMenuType = ItemMenuType.NONE;
        if (hideOnlyFirst)
          return true;
      }
      if (this.IsActiveWindow<WindowEtcInventory>())
      {
        this.HideActiveWindow<WindowEtcInventory>();
        flag = true;
        if (saveState)
          this.m_LastItemMenuType = ItemMenuType.NONE;
        if (hideOnlyFirst)
          return true;
      }
      return flag;
    }

    public override void OnExitWindow()
    {
      this.HideUtilWindowsForExit();
    }

    public override void OnPauseWindow()
    {
      this.HideUtilWindowsForPause();
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
      if (this.m_LastItemMenuType != ItemMenuType.NONE)
      {
        switch (this.m_LastItemMenuType)
        {
          case ItemMenuType.LEVELUP:
          case ItemMenuType.GRADEUP:
          case ItemMenuType.RARITYUP:
          case ItemMenuType.SOCKET:
          case ItemMenuType.EQUIP_SELL:
          case ItemMenuType.PROMOTIONUP:
            this.ActiveEquipInventory(this.m_LastItemMenuType);
            break;
          case ItemMenuType.ETC_SELL:
            this.ActiveEtcInventory(ItemMenuType.ETC_SELL);
            break;
        }
      }
      this.UpdateNavigatorIcon();
    }

    public override void OnClickBackButton()
    {
      if (this.HideUtilWindows(true, false))
      {
        this.ResetUtilWindowOpenState();
        this.SetWindowActive(true);
      }
      else if (!this.TryToPopWindow())
        WindowManager.instance.GotoHome();
    }

    public void UpdateNavigatorIcon()
    {
      MainMenuButtonGroup window = Singleton<WindowManager>.instance.PeekWindow<MainMenuButtonGroup>();
      // The navigator button group may be absent, in which case nothing is updated.
      if (!((UnityEngine.Object) window != (UnityEngine.Object) null))
        return;
      window.UpdateNavigatorIcon();
    }

    public void OnOrientationChanged()
    {
      if (RotationManager.Instance.isLandscape)
      {
        this._backGroundTexture.width = RotationManager.Instance.uirootWidth;
        this._backGroundTexture.height = RotationManager.Instance.uirootHeight;
        this._titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327f);
        this._backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 0.0f);
        this._menuButtonListObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(183f, 0.0f);
        this._npcTweenPos.transform.localScale = new Vector3(1f, 1f, 1f);
        this._npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000f, 0.0f);
        this._npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400f, 0.0f);
        this._backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
        this._buttonListBG.height = 600;
      }
      else
      {
        this._backGroundTexture.width = 1280;
        this._backGroundTexture.height = 720;
        this._titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 605f);
        this._backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 278f);
        this._menuButtonListObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, -190f);
        this._npcTweenPos.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        this._npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580f, 341f);
        this._npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-182f, 341f);
        this._backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
        this._backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
        this._buttonListBG.height = 614;
      }
      // Turning these objects off and back on runs their disable and enable callbacks again after
      // the new positions and tween endpoints are set.
      this._npcTweenPos.gameObject.SetActive(false);
      this._npcTweenPos.gameObject.SetActive(true);
      this._menuButtonListObj.gameObject.SetActive(false);
      this._menuButtonListObj.gameObject.SetActive(true);
    }

    public void ShowMenuButtonAtIndex(int index)
    {
      float scrollViewBaseY = this._scrollViewBaseY;
      float num1 = this._scrollViewTf.localPosition.y;
      float buttonHeight = 110f;
      float buttonCount = (float) this._scrollViewTf.Find("Grid").childCount;
      float maxScroll = Mathf.Clamp(buttonCount - 5f, 0.0f, buttonCount - 5f) * buttonHeight;
      float localPositionY = Mathf.Clamp(scrollViewBaseY + (float) index * buttonHeight, scrollViewBaseY, scrollViewBaseY + maxScroll);
      this._scrollViewTf.GetComponent<UIScrollView>().MoveRelative(new Vector3(0.0f, localPositionY - this._scrollViewTf.localPosition.y, 0.0f));
    }
}
