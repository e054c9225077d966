/*
 * Fills one row of the promote-quest list from a PromoteQuestInfo. It shows the AP cost, the
 * required class and the required class level, and it stores the quest's area id. Most child
 * widgets are found lazily by hierarchy path and cached on first access. Those getters return null
 * when the child is missing, so SetView1 skips any widget that the row's prefab lacks. The three
 * capitalised properties at the end expose the lazy getters through IQuestlistItem.
 */
using System;
using UnityEngine;

// 승급퀘스트 리스트 아이템.
public class PromoteQuestListItem : MonoBehaviour, IQuestlistItem
{
    private GameObject _view1Obj;
    private UILabel _questType;
    private UIButton _button;
    private UILabel _questName;
    private UILabel _apPointLabel;
    private GameObject _apIcon;
    private UILabel _classNameLabel;
    private UILabel _classLevelLabel;
    private UISprite _backGroundSprite;
    private GameObject _noMoreRepeatObject;
    private GameObject _notEnoughObject;

    /// <summary>
    /// Runs Find on every access, even after caching, so a row without a View1 child always returns
    /// null.
    /// </summary>
    public GameObject view1Obj
    {
        get
        {
            if (transform.Find("View1") == null)
            {
                return null;
            }

            if (null == _view1Obj)
            {
                _view1Obj = transform.Find("View1").gameObject;
            }

            return _view1Obj;
        }
    }

    /// <summary>
    /// Returns null when the child is missing and caches nothing, so the lookup is retried on the
    /// next access.
    /// </summary>
    public UILabel questType
    {
        get
        {
            if (null == _questType)
            {
                if (transform.Find("LabelMissionTitle") == null)
                {
                    return null;
                }
                _questType = transform.Find("LabelMissionTitle").GetComponent<UILabel>();
            }

            return _questType;
        }
    }

    public UIButton button
    {
        get
        {
            if (null == _button)
            {
                _button = GetComponent<UIButton>();
            }

            return _button;
        }
    }

    public UILabel questName
    {
        get
        {
            if (null == _questName)
            {
                if (transform.Find("View1/LabelQuestTitle") == null)
                {
                    return null;
                }
                _questName = transform.Find("View1/LabelQuestTitle").GetComponent<UILabel>();
            }

            return _questName;
        }
    }

    public UILabel apPointLabel
    {
        get
        {
            if (null == _apPointLabel)
            {
                if (transform.Find("View1/LabelAPPoint") == null)
                {
                    return null;
                }

                _apPointLabel = transform.Find("View1/LabelAPPoint").GetComponent<UILabel>();
            }

            return _apPointLabel;
        }
    }

    public GameObject apIcon
    {
        get
        {
            if (null == _apIcon)
            {
                if (transform.Find("View1/IconAp") == null)
                {
                    return null;
                }

                _apIcon = transform.Find("View1/IconAp").gameObject;
            }

            return _apIcon;
        }
    }

    public UILabel classNameLabel
    {
        get
        {
            if (null == _classNameLabel)
            {
                if (transform.Find("View1/LabelClassName") == null)
                {
                    return null;
                }

                _classNameLabel = transform.Find("View1/LabelClassName").GetComponent<UILabel>();
            }

            return _classNameLabel;
        }
    }

    public UILabel classLevelLabel
    {
        get
        {
            if (null == _classLevelLabel)
            {
                if (transform.Find("View1/LabelClassLevel") == null)
                {
                    return null;
                }

                _classLevelLabel = transform.Find("View1/LabelClassLevel").GetComponent<UILabel>();
            }

            return _classLevelLabel;
        }
    }

    /// <summary>
    /// Unlike the other getters, this one does no missing-child check, so Find must succeed for
    /// this row's prefab.
    /// </summary>
    public UISprite backGroundSprite
    {
        get
        {
            if (null == _backGroundSprite)
            {
                _backGroundSprite = transform.Find("View1/BackGround").GetComponent<UISprite>();
            }

            return _backGroundSprite;
        }
    }

    public GameObject noMoreRepeatObject
    {
        get
        {
            if (_noMoreRepeatObject == null)
            {
                if (transform.Find("NoMore") == null)
                {
                    return null;
                }

                _noMoreRepeatObject = transform.Find("NoMore").gameObject;
            }

            return _noMoreRepeatObject;
        }
    }

    public GameObject notEnoughObject
    {
        get
        {
            if (_notEnoughObject == null)
            {
                if (transform.Find("NotEnough") == null)
                {
                    return null;
                }

                _notEnoughObject = transform.Find("NotEnough").gameObject;
            }

            return _notEnoughObject;
        }
    }

	/// <summary>
	/// Holds the area id from the last SetData call, and stays 0 until SetData runs.
	/// </summary>
	private int _areaId = 0;
	public int areaId
	{
		get
		{
			return _areaId;
		}
	}

    
    
    public void SetData(PromoteQuestInfo data)
    {
        SetView1(data);
    }

    /// <summary>
    /// Each "if (widget)" uses Unity's object-to-bool conversion, so a widget that is missing or
    /// destroyed is skipped rather than written to.
    /// </summary>
    private void SetView1(PromoteQuestInfo data)
    {

        if (apPointLabel)
        {
            apPointLabel.text = data.requireAP.ToString();
        }

        // Empties the AP icon's children and adds nothing new in their place.
        if (apIcon)
        {
            NGUITools.DestroyChildren(apIcon.transform);
        }



        if (classLevelLabel)
        {
            classLevelLabel.text = string.Format("LV {0}", data.enterClassLevel);
        }

        if (classNameLabel)
        {
            // Uses the lowercased name of the class enum member as the localization key, so a
            // member named Foo looks up "foo".
            classNameLabel.SetTextByLocalizedString(((CharacterClassType)data.enterClassType).ToString().ToLower());
        }

		_areaId = data.areaID;
    }

    public UILabel QuestName { get { return questName; } }
    public UILabel QuestType { get { return questType; } }
    public UISprite BackgroundSprite { get { return backGroundSprite; } }
}
