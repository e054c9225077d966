/*
 * Exposes the child widgets of one chapter list item. Each widget is found by child path or
 * component lookup on first access and cached in a private field after that. QuestChapterBox fills
 * these widgets, the progress slider and its label, and sets key and chapterData whenever it
 * rebuilds the chapter list.
 */
using UnityEngine;


public class QuestChapterItem : MonoBehaviour
{
    private UISprite _backImg;
    private UILabel _title;
    private UILabel _chapter;
    private UI_ButtonOnOffDelay _buttonOnOffDelay;
    private UIButton _button;
    private UISlider _Slider;
    private UILabel _SliderLabel;
    private GameObject _selectObject;

    private QuestTable.ChapterData _chapterData;
    public UISprite backImg
    {
        get
        {

            // The lookup runs only while the cache is null. A missing child path therefore throws
            // on first access to the property, not when the item loads.
            if (null == _backImg)
            {
                _backImg = transform.Find("BackGround").GetComponent<UISprite>();

            }
            return _backImg;
        }
    }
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

    public UI_ButtonOnOffDelay buttonOnOffDelay
    {
        get
        {

            if (null == _buttonOnOffDelay)
            {
                _buttonOnOffDelay = GetComponent<UI_ButtonOnOffDelay>();

            }
            return _buttonOnOffDelay;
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

    /// <summary>
    /// QuestChapterBox sets this to the chapter's ID.
    /// </summary>
    public int key
    {
        get;
        set;
    }

    public UISlider Slider
    {
        get
        {

            if (null == _Slider)
            {
                _Slider = transform.Find("GaugeBox").GetComponent<UISlider>();
            }
            return _Slider;
        }
    }

    public UILabel SliderLabel
    {
        get
        {

            if (null == _SliderLabel)
            {
                // The count label is nested under the gauge rather than being a direct child.
                _SliderLabel = transform.Find("GaugeBox/LabelCount").GetComponent<UILabel>();
            }
            return _SliderLabel;
        }
    }
    public GameObject selectObject
    {
        get
        {
            if (_selectObject == null)
            {
                _selectObject = transform.Find("Select").gameObject;
            }
            return _selectObject;
        }
    }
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
