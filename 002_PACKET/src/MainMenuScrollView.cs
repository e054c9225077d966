/*
 * Runs a vertically scrolling wheel of content buttons. Awake builds one item per Grid child and
 * wires each to OnClickBtn. Each time the panel's clip offset changes, Update rescales, fades and
 * shifts every item by its distance from the centre, and brings the nearest item forward with a
 * higher depth and its effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainMenuScrollView : MonoBehaviour
{
    public enum BUTTON_TYPE
    {
        Button_Quest,
        Button_Event,
        Button_Week,
        Button_Nest,
        Button_DarkLare,
        Button_Colosseum,
    }

    UIScrollView _scrollView;
    UIWrapContent _wrapContent;
    UIGrid _grid;
    bool initWrapContent;
    /// <summary>
    /// Starting at MaxValue guarantees that the first Update with a panel recomputes the layout.
    /// </summary>
    float _paneloffsetY = float.MaxValue;

    List<MainMenuScrollViewItem> _scrollViewItemList = new List<MainMenuScrollViewItem>();

    void Awake()
    {
        if (_scrollView == null && transform.parent != null)
        {
            _scrollView = transform.GetComponent<UIScrollView>();
        }

        if (_wrapContent == null)
        {
            _wrapContent = transform.Find("Grid").GetComponent<UIWrapContent>();
        }

        if (_grid == null)
        {
            _grid = transform.Find("Grid").GetComponent<UIGrid>();
            List<Transform> gridChildList = _grid.GetChildList();
            for (int i = 0; i < gridChildList.Count; i++)
            {
                MainMenuScrollViewItem item = gridChildList[i].GetComponent<MainMenuScrollViewItem>();
                if (item == null)
                {
                    item = gridChildList[i].gameObject.AddComponent<MainMenuScrollViewItem>();
                }

                // The child's name must be exactly a BUTTON_TYPE name, or Enum.Parse throws.
                BUTTON_TYPE type = (BUTTON_TYPE)System.Enum.Parse(typeof(BUTTON_TYPE), gridChildList[i].name);
                item.Init(type);

                EventDelegate onClick = new EventDelegate(this, "OnClickBtn");
                // The item is bound as OnClickBtn's single parameter, so one handler serves every
                // button.
                onClick.parameters[0] = new EventDelegate.Parameter(item);
                // Added only when the button has no handler, so prefab-assigned handlers are kept.
                if (item.clickButton.onClick.Count == 0)
                {
                    item.clickButton.onClick.Add(onClick);
                }

                _scrollViewItemList.Add(item);
            }
        }

        initWrapContent = false;
    }

    void Update()
    {
        if (initWrapContent == false && _wrapContent != null)
        {
            // WrapContent runs once, on the first frame, after all objects have woken.
            _wrapContent.WrapContent();
            initWrapContent = true;
        }

        if ( null == _scrollView.panel || _scrollViewItemList.Count == 0 )
            return;

        // Nothing moved since the last frame, so the previous layout still holds.
        if (_paneloffsetY == _scrollView.panel.clipOffset.y)
            return;

        _paneloffsetY = _scrollView.panel.clipOffset.y;

        ///////////////////////////////////////////////////////////
        // 중앙에 있는 버튼을 버튼메뉴 가장 위에 랜더링한다.
        ///////////////////////////////////////////////////////////
        const float _offsetDisappear = 0.3f;
        float _sortY = float.MaxValue;
        int _itemIndex = -1;

        MainMenuScrollViewItem item = null;
        for (int i = 0; i < _scrollViewItemList.Count; ++i)
        {
            item = _scrollViewItemList[i];
            if (false == item.gameObject.activeInHierarchy)
                continue;

            // 아이템 중앙 정렬 여부 판단
            float itemPosY = _scrollView.transform.localPosition.y + item.transform.localPosition.y;
            float size = item.titleTexture.drawingDimensions.z;

            // Example with cellHeight 100 and a combined y of -49: itemPosY becomes 50, _offset
            // 0.5, scale 0.85, alpha 0.5, and the item shifts right by half its title width. At
            // -50 the offset is 0.51, so the button is disabled; only items within about half a
            // cell of the centre take clicks.
            itemPosY = 0.0f > itemPosY ? -itemPosY : itemPosY;
            itemPosY += 1.0f;

            float _offset = itemPosY / _grid.cellHeight;
            float _scale = 1.0f - (_offset * _offsetDisappear);
            float alpha = 1.0f - _offset;

            if (_offset > 0.5f)
            {
                item.clickButton.enabled = false;
            }
            else
            {
                item.clickButton.enabled = true;
            }

            item.SetTitleTextureAlpha(alpha);
            item.buttonOnObj.transform.localScale = new Vector3(_scale, _scale, 1.0f);
            item.buttonOnObj.transform.localPosition = new Vector3(size * _offset, 0, 0);
  
            /////////////////////////////////////////////////////////
            // 가장 중앙에 위치한 버튼을 설정한다.
            /////////////////////////////////////////////////////////
            if(itemPosY < _sortY)
            {
                _sortY = itemPosY;
                _itemIndex = i;
            }
        }

        /////////////////////////////////////////////////////////
        // 가장 중앙에 위치한 버튼을 가장 높은 우선순위로 설정한다.
        /////////////////////////////////////////////////////////
        for (int i = 0; i < _scrollViewItemList.Count; i++)
        {
            // The nearest item gets depth 5 and the rest get 3. With no active item the index
            // stays -1, so all items get 3.
            if (i == _itemIndex)
            {
                _scrollViewItemList[i].objPanel.depth = 5;
            }
            else
            {
                _scrollViewItemList[i].objPanel.depth = 3;
            }
        }
        SetMainMenuEffect(_itemIndex);
    }

    void SetMainMenuEffect(int index)
    {
        for (int i = 0; i < _scrollViewItemList.Count; i++)
        {
            if (i == index)
            {
                // The effect is switched on only when off, and the title sprite is hidden while
                // the effect shows. Every other item is reset to its title.
                if (_scrollViewItemList[i].effectObj.activeSelf == false)
                { 
                    _scrollViewItemList[i].effectObj.SetActive(true);
                    _scrollViewItemList[i].titleSprite.gameObject.SetActive(false);
                }
            }
            else
            {
                _scrollViewItemList[i].effectObj.SetActive(false);
                _scrollViewItemList[i].titleSprite.gameObject.SetActive(true);
            }
        }
    }

    public void UpdateButtonState()
    {
        for (int i = 0; i < _scrollViewItemList.Count; i++)
        {
            // Quest is skipped here, matching OnClickBtn, which never treats Quest as locked.
            if (_scrollViewItemList[i].GetButtonType() == BUTTON_TYPE.Button_Quest)
                continue;

            _scrollViewItemList[i].UpdateLockIcon();
        }
    }

    public void OnClickBtn(MainMenuScrollViewItem item)
    {
        // A locked item shows the toast for its content ID and opens nothing.
        if (item.GetButtonType() != BUTTON_TYPE.Button_Quest && item.IsLock == true)
        {
            StaticFunction.OpenContentsToastMessage((OpenContentID)item.GetContentID());
            return;
        }

        switch (item.GetButtonType())
        {
            case BUTTON_TYPE.Button_Quest:
                VillageHud.instance.OnQuestMenu(false);
                break;
            case BUTTON_TYPE.Button_Week:
                WindowChallenge weekWindow = WindowManager.instance.PushWindow<WindowChallenge>();
                weekWindow.OnEnterWindow(E_MAIN_WINDOW_ID.MW_WEEKLY_QUEST);
                break;
            case BUTTON_TYPE.Button_Event:
                WindowChallenge eventWindow = WindowManager.instance.PushWindow<WindowChallenge>();
                eventWindow.OnEnterWindow(E_MAIN_WINDOW_ID.MW_EVENT_QUEST);
                break;
            case BUTTON_TYPE.Button_Nest:               
                // The nest type is set before the request; OnRecvNestQuestInfo then opens the nest
                // tab.
                SimulationManager.instance.nestType = NEST_TYPE.NEST;
                MetaNetworkManager.SendNestQuestList(OnRecvNestQuestInfo);
                break;
            case BUTTON_TYPE.Button_DarkLare:
                WindowManager.instance.PushWindow<WindowDarkLairMain>();
                break;
            case BUTTON_TYPE.Button_Colosseum:
                UIHelper.instance.PushColosseumWindow(true);
                break;
        }
    }

    void OnRecvNestQuestInfo(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktNestQuestList rep = (PktNestQuestList)req;
        // A failure is only logged. The list is still stored and the window still opens.
        if (!rep.response.success)
        {
            GLog.Debug.LogError(rep.response.err);
        }

        GameManager.instance.playerData.nestQuestList = rep.response.NestQuest;

        WindowChallenge challenge = WindowManager.instance.PushWindow<WindowChallenge>();
        challenge.OnEnterWindow(E_MAIN_WINDOW_ID.MW_NEST_QUEST);
    }
}
