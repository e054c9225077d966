/*
 * Presents one chapter card and plays its unlock sequence. SetChapter stores the chapter, loads a
 * background texture numbered by chapter ID, fills the title and chapter labels, then chooses the
 * locked or opened layout from the chapter's progress. OnOpenChapterEffect spawns the unlock
 * effect under EffectBox/OpenEffect and waits 1.5 seconds on a timer. It then plays the
 * background's color tween and, 1.5 seconds after the tween finishes, calls
 * GameUtility.LockTouch(false). Children are found by path under this transform, so the prefab
 * hierarchy must keep those names.
 */
using UnityEngine;

public class ChapterInfoItem : MonoBehaviour
{
	UILabel _uiChaterNameLabel;
	UILabel _uiChaterIDLabel;

	UITexture _uiChapterTexture;
	UIButton _uiButton;

	GameObject _openEffectObj = null;

	QuestTable.ChapterData _chapterData = null;

	#region Public Methods

	public UILabel uiChaterNameLabel
	{
		get
		{
			if (_uiChaterNameLabel == null)
			{
				// Checks the path before reading the component, so a missing child yields null
				// instead of an exception. The lookup repeats on every call until the child is
				// found.
				Transform trans = this.transform.Find("InfoBox/TitleLabel");
				if (trans == null)
					return null;

				_uiChaterNameLabel = transform.Find("InfoBox/TitleLabel").GetComponent<UILabel>();
			}

			return _uiChaterNameLabel;
		}

	}

	public UILabel uiChaterIDLabel
	{
		get
		{
			if (_uiChaterIDLabel == null)
			{
				Transform trans = this.transform.Find("InfoBox/ChapterBox/Label");
				if (trans == null)
					return null;

				_uiChaterIDLabel = transform.Find("InfoBox/ChapterBox/Label").GetComponent<UILabel>();
			}

			return _uiChaterIDLabel;
		}

	}



	public UITexture uiChapterTexture
	{
		get
		{
			if (_uiChapterTexture == null)
			{
				Transform trans = this.transform.Find("Background");
				if (trans == null)
					return null;

				_uiChapterTexture = transform.Find("Background").GetComponent<UITexture>();
			}
			return _uiChapterTexture;
		}
	}

	public UIButton uiButton
	{
		get
		{
			if (_uiButton == null)
			{
				_uiButton = this.transform.GetComponent<UIButton>();
			}
			return _uiButton;
		}
	}

    /// <summary>
    /// Loaded from the FX resources once and reused as the template for every unlock effect
    /// instance.
    /// </summary>
    GameObject openEffectObj
    {
        get
        {
            if (_openEffectObj == null)
            {
                _openEffectObj = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Unlock_Chapter_UI");
            }
            return _openEffectObj;
        }
    }

    public QuestTable.ChapterData chapterData
    {
        get
        {
            return _chapterData;
        }
    }

    public void SetChapter(QuestTable.ChapterData chapterData)
    {
		_chapterData = chapterData;
		// The ID is formatted with D2, so chapter 3 loads ".../chpter03" and chapter 12 loads
		// ".../chpter12".
		uiChapterTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/UITextures/ChapterImg/chpter" + _chapterData.chapterID.ToString("D2"));
		// Resizes the texture widget to the new texture's native pixel size.
		uiChapterTexture.MakePixelPerfect();

		uiChaterNameLabel.SetTextByLocalizedString(_chapterData.chapterDescID);
		uiChaterIDLabel.SetText("CHAPTER{0}", chapterData.chapterID);

        // Only LOCKED gets the locked layout; every other process value is shown as opened.
        if(chapterData.chapterProcess == QuestProcess.LOCKED)
        {
            LockedChapter();
        }
        else 
        {
            OpenedChapter();
        }
    }

	public void SetActive(bool value)
	{
		gameObject.SetActive(value);
	}

	public void SetChaterName(string stringKey)
	{
		uiChaterNameLabel.SetTextByLocalizedString(stringKey);
	}

	/// <summary>
	/// A black background tint and the close effect mark the chapter as locked, and the open effect
	/// stays hidden.
	/// </summary>
	public void LockedChapter()
	{
		this.gameObject.SetActive(true);
        transform.Find("Background").gameObject.SetActive(true);
        transform.Find("Background").GetComponent<UITexture>().color = Color.black;
        transform.Find("InfoBox").gameObject.SetActive(true);
		transform.Find("EffectBox").gameObject.SetActive(true);
        transform.Find("EffectBox/OpenEffect").gameObject.SetActive(false);
		transform.Find("EffectBox/CloseEffect").gameObject.SetActive(true);
	}

	/// <summary>
	/// A white tint shows the artwork in full colour. EffectBox itself is hidden, so its children's
	/// states only show once it is activated again.
	/// </summary>
	public void OpenedChapter()
	{
        this.gameObject.SetActive(true);
        transform.Find("Background").gameObject.SetActive(true);
        transform.Find("Background").GetComponent<UITexture>().color = Color.white;
        transform.Find("InfoBox").gameObject.SetActive(true);
        transform.Find("EffectBox").gameObject.SetActive(false);
        transform.Find("EffectBox/OpenEffect").gameObject.SetActive(false);
        transform.Find("EffectBox/CloseEffect").gameObject.SetActive(true);
	}

	/// <summary>
	/// Starts from the locked look with a black background so the later tween can reveal the
	/// artwork. Each call adds another effect instance under OpenEffect.
	/// </summary>
	public void OnOpenChapterEffect()
	{
        this.gameObject.SetActive(true);
        transform.Find("InfoBox").gameObject.SetActive(true);
        transform.Find("Background").gameObject.SetActive(true);
        transform.Find("Background").GetComponent<UITexture>().color = Color.black;
        transform.Find("EffectBox").gameObject.SetActive(true);

        GameObject _openEffectBox = transform.Find("EffectBox/OpenEffect").gameObject;

        NGUITools.AddChild(_openEffectBox, openEffectObj);
        _openEffectBox.SetActive(true);
        transform.Find("EffectBox/CloseEffect").gameObject.SetActive(false);


        // Waits 1.5 seconds on the timer type given here, then calls EffectWaitTimer.
        TimerManager.instance.AddTimer(TimerManager.TimerType.UNSCALED_TIMER, false, 1.5f, false,  EffectWaitTimer);
	}

	/// <summary>
	/// Removes its own timer first. It then clears earlier finish callbacks so only
	/// OpenEffectHandler runs when the tween ends, and plays the tween forward.
	/// </summary>
	void EffectWaitTimer(int timerId, object obj)
    {
        TimerManager.instance.RemoveTimer(timerId);

        TweenColor tweenColor = transform.Find("Background").GetComponent<TweenColor>();
		tweenColor.onFinished.Clear();
		tweenColor.AddOnFinished(OpenEffectHandler);
		tweenColor.Play(true);
    }

	/// <summary>
	/// Clears the callback so later plays of the same tween do not repeat this step, then waits
	/// another 1.5 seconds before re-enabling touch.
	/// </summary>
	void OpenEffectHandler()
	{
		TweenColor tweenColor = transform.Find("Background").GetComponent<TweenColor>();
		tweenColor.onFinished.Clear();

		TimerManager.instance.AddTimer(TimerManager.TimerType.UNSCALED_TIMER, false, 1.5f, false, LockTouchTimer);
	}

    /// <summary>
    /// Final step of the unlock sequence; touch is re-enabled only at this point.
    /// </summary>
    void LockTouchTimer(int timerId, object obj)
    {
        TimerManager.instance.RemoveTimer(timerId);

        GameUtility.LockTouch(false);
    }
}
#endregion Public Methods
