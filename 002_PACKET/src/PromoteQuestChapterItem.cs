/*
 * Gives a chapter list entry cached access to its background sprite and two labels, found by child
 * name. It also exposes the button components on its own object and the chapter id and data that
 * PromoteQuestChapterBox assigns.
 */
using UnityEngine;

public class PromoteQuestChapterItem : MonoBehaviour
{
    UISprite _backImg;
    public UISprite backImg
    {
        get
        {
            if (null == _backImg)
            {
                // The first access searches the children by name, and later accesses return the
                // cached component.
                _backImg = transform.Find("BackGround").GetComponent<UISprite>();
            }

            return _backImg;
        }
    }

    UILabel _title;
    public UILabel title
    {
        get
        {
            if (null == _title)
            {
                _title = transform.Find("LabelChapterTitle").GetComponent<UILabel>();
            }

            return _title;
        }
    }
    UILabel _chapter;
    public UILabel chapter
    {
        get
        {
            if (null == _chapter)
            {
                _chapter = transform.Find("LabelChapter").GetComponent<UILabel>();
            }

            return _chapter;
        }
    }

    /// <summary>
    /// Holds the chapterID set by PromoteQuestChapterBox.
    /// </summary>
    public int key { get; set; }

    UI_ButtonOnOffDelay _buttonOnOffDelay;
    public UI_ButtonOnOffDelay buttonOnOffDelay
    {
        get
        {
            if (null == _buttonOnOffDelay)
            {
                // Looked up on this object, not on a child; a missing component is searched again
                // on each access.
                _buttonOnOffDelay = GetComponent<UI_ButtonOnOffDelay>();
            }

            return _buttonOnOffDelay;
        }
    }

    UIButton _button;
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

    QuestTable.ChapterData _chapterData;
    /// <summary>
    /// A plain stored value with no side effects, used as the source for the button's click
    /// parameter.
    /// </summary>
    public QuestTable.ChapterData chapterData
    {
        get
        {
            return _chapterData;
        }

        set
        {
            _chapterData = value;
        }
    }
}
