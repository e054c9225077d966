/*
 * Binds one quest's data to a row in the quest scroll list. The row has an optional View1 layout,
 * an optional View2 layout, or both. Each UI part is found lazily by child path and cached, and
 * most getters return null when the prefab lacks that child. SetData fills each view that exists,
 * and ChangeView chooses which one is visible.
 */
using UnityEngine;

// 퀘스트 리스트 UIScrollView Item
public class QuestListItem : MonoBehaviour, IQuestlistItem
{
    public enum QuestViewType : int
    {
        VIEW_1 = 0,
        VIEW_2
    }

	GameObject		_view1Obj = null;
	GameObject		_view2Obj = null;
	
	UILabel			_questType;
	UISprite		_elemantalType;	
	UILabel			_descriptionLabel;
	UILabel			_totalAttackLabel;
	UISprite		_backgroundSprite;
	UIButton		_button;
	UILabel			_questName;
	UILabel 		_apPointLabel;
	UISprite		_backGroundSprite;
	
	// view
	GameObject[]	_view1StarObjList;
	GameObject[]	_view2StarObjList;
	
	GameObject		_selectObject;

	int				_areaId = 0;

    
    public GameObject view1Obj
    {
        get 
		{ 
			// The existence check runs on every call, before the cache, so a missing View1 keeps
			// returning null.
			if ( null == base.transform.Find("View1") )
				return null;
			
			if ( null == _view1Obj )
				_view1Obj = this.transform.Find("View1").gameObject; 
			return _view1Obj;
		}
    }

    public GameObject view2Obj
    {
        get 
		{ 
			if ( null == base.transform.Find("View2") )
				return null;
			
			if ( null == _view2Obj )
				_view2Obj = this.transform.Find("View2").gameObject;
			return _view2Obj;
		}
    }
        
    public UILabel questType
    {
        get 
		{ 
			if ( null == _questType ) 
			{
				if ( null == base.transform.Find("LabelMissionTitle") )
					return null;
				
				_questType = this.transform.Find("LabelMissionTitle").GetComponent<UILabel>();
			}
			return _questType;
		}
    }

    public UISprite elementalType
    {
        get 
		{ 
			if ( _elemantalType == null ) 
			{
				Transform child = base.transform.Find("View1/ElementalIcon");
				if ( child == null )
					return null;
				
				_elemantalType = child.GetComponent<UISprite>();
			}
			return _elemantalType;
		}
    }

    public UILabel descriptionLabel
    {
        get 
		{ 
			if ( _descriptionLabel == null ) 
			{
				Transform child = base.transform.Find("LabelDifficulty");
				if ( child == null )
					return null;
				// Same lookup pattern as its neighbours: a null check on the path, then the
				// component is taken from a second Find.
				_descriptionLabel = this.transform.Find("LabelDifficulty").GetComponent<UILabel>();
			}
			return _descriptionLabel;
		}
    }

    public UILabel totalAttackLabel
    {
        get 
		{ 
			if ( _totalAttackLabel == null ) 
			{
				Transform child = base.transform.Find("AtkPointBox/AtkPoint");
				if ( child == null )
					return null;
				
				_totalAttackLabel = this.transform.Find("AtkPointBox/AtkPoint").GetComponent<UILabel>();
			}
			return _totalAttackLabel;
		}
    }
      
    /// <summary>
    /// Root-level BackGround, which is separate from backGroundSprite under View1.
    /// </summary>
    public UISprite backgroundSprite    // 양쪽 뷰 배경 스프라이트 처리
    {
        get {
			if ( _backgroundSprite == null ) 
			{
				Transform child = base.transform.Find("BackGround");
				if ( child == null )
					return null;
				
				_backgroundSprite = child.GetComponent<UISprite>();
			}
			return _backgroundSprite;
		}
    }

    public UIButton button
    {
        get { 
				if ( null == _button )
					_button = this.GetComponent<UIButton>();
					
				return _button;
			}
    }

    public UILabel questName
    {
        get 
		{ 
			if ( null == _questName )
			{
				Transform child = base.transform.Find("View1/LabelQuestTitle");
				if ( child == null )
					return null;
				
				_questName = this.transform.Find("View1/LabelQuestTitle").GetComponent<UILabel>();
			}
			return _questName;
		}
    }

    public UILabel apPointLabel
    {
        get 
		{ 
			if ( null == _apPointLabel )
			{
				Transform child = base.transform.Find("View1/LabelAPPoint");
				if ( child == null )
					return null;
				
				_apPointLabel = this.transform.Find("View1/LabelAPPoint").GetComponent<UILabel>();
			}
			return _apPointLabel;
		}
    }

    /// <summary>
    /// Expects View1/BackGround to exist in the prefab. This is the sprite exposed through
    /// BackgroundSprite.
    /// </summary>
    public UISprite backGroundSprite
    {
        get { 
				if ( null == _backGroundSprite )
					_backGroundSprite = this.transform.Find("View1/BackGround").GetComponent<UISprite>();
				
				return _backGroundSprite; 
			}
    }

    public GameObject[] view1StarObjList
    {
        get { 
				if ( _view1StarObjList == null )
				{
					// Only Rank1 is checked. Rank2 and Rank3 are then expected to exist alongside
					// it.
					Transform child = base.transform.Find("View1/StarIcon/Rank1");
					if ( child == null )
						return null;
					
					_view1StarObjList = new GameObject[3];
				    _view1StarObjList[0] = this.transform.Find("View1/StarIcon/Rank1").gameObject;
					_view1StarObjList[1] = this.transform.Find("View1/StarIcon/Rank2").gameObject;
					_view1StarObjList[2] = this.transform.Find("View1/StarIcon/Rank3").gameObject;	
				}
				return _view1StarObjList; 
			}
    }

    public GameObject[] view2StarObjList
    {
        get { 
				if ( _view2StarObjList == null )
				{
					Transform child = base.transform.Find("View2/StarIcon/Rank1");
					if ( child == null )
						return null;
					
					_view2StarObjList = new GameObject[3];
				    _view2StarObjList[0] = this.transform.Find("View2/StarIcon/Rank1").gameObject;
					_view2StarObjList[1] = this.transform.Find("View2/StarIcon/Rank2").gameObject;
					_view2StarObjList[2] = this.transform.Find("View2/StarIcon/Rank3").gameObject;
				}
				return _view2StarObjList; 
			}
    }

    /// <summary>
    /// Expects a Select child to exist.
    /// </summary>
    public GameObject selectObject
    {
        get { 
				if ( _selectObject == null )
					_selectObject = this.transform.Find("Select").gameObject;
				return _selectObject; 
			}
    }
    
    public int areaId
    {
        get { return _areaId; }
    }

    // 텍스트 및 하위 UI 초기화
    public void SetData(QuestInfo data)
    {
        SetView1(data);
        SetView2(data);
    }

    // 1-1 정보 작성
    void SetView1(QuestInfo data)
    {
        if( view1StarObjList != null )
        {
            // Each clear rank maps by index onto the three star objects, so questClearRankList
            // must hold at most three entries. A star is shown when that rank's clear count is
            // above zero.
            for( int i = 0 ; i < data.questClearRankList.Count ; ++i )
                view1StarObjList[i].SetActive( (data.questClearRankList[i].clear > 0 ? true : false ) );
        }
		
		if( apPointLabel )
			apPointLabel.text = data.requireAP.ToString();
        if( elementalType )
            elementalType.spriteName = string.Format("icon_{0}", data.elementalType.ToString().ToLower());
		// Stored so the owner can read it back through areaId, for example to focus the map on
		// this quest's area.
		_areaId = data.areaID;
    }

    // 1-2 정보 작성
    void SetView2(QuestInfo data)
    {
        if (view2StarObjList == null)
            return;
               
        for (int i = 0; i < data.questClearRankList.Count; ++i)
        {
            view2StarObjList[i].SetActive( (data.questClearRankList[i].clear > 0 ? true : false ) );
            // Rank i fills the label named LabelCondition{i + 1}, so rank 0 goes to
            // LabelCondition1. Each label must exist under View2 for every rank in the list.
            UILabel conditionLabel = view2Obj.transform.Find(string.Format("LabelCondition{0}", i + 1)).GetComponent<UILabel>();
			
			// The label is cleared first, so a rank with type None shows no leftover text when the
			// row is reused.
			conditionLabel.text = string.Empty;
            if (data.questClearRankList[i].type != QuestRankType.None)
                conditionLabel.SetTextByLocalizedString(string.Format("GameUI_QuestInfo_{0}", data.questClearRankList[i].type.ToString()));
        }
    }

    public void ChangeView(QuestViewType type)
    {
        if (view1Obj)
        {
            // With only View1 present, it stays visible whatever type is asked for. With both
            // present, exactly one view is active.
            if (view2Obj == null)
                view1Obj.SetActive(true);
            else
                view1Obj.SetActive(type == QuestViewType.VIEW_1 ? true : false);
        }
        if (view2Obj)
            view2Obj.SetActive(type == QuestViewType.VIEW_2 ? true : false);
    }

    /// <summary>
    /// Capitalised accessors that forward to the lazy getters. BackgroundSprite returns the View1
    /// background.
    /// </summary>
    public UILabel QuestName
    {
        get { return questName; }
    }

    public UILabel QuestType
    {
        get { return questType; }
    }

    public UISprite BackgroundSprite
    {
        get { return backGroundSprite; }
    }
}
