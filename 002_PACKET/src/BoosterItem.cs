/*
 * Drives one selectable booster entry in a list. Each child widget is looked up by name under this
 * object on first use and then cached. SetItemData fills the count label from the given item, and
 * SetSelected keeps the selection flag and the check icon's visibility in step.
 */
using UnityEngine;

public class BoosterItem : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// Changed only by SetSelected, so after each call it matches whether the check icon is shown.
	/// </summary>
	bool _IsSelect = false;

	UILabel _description;
	UILabel _itemCount;

	UISprite _checkIcon;
	UISprite _background;
	UIButton _button;

	ItemData _itemData;

	#endregion Fields

	#region Public Pamas

	public bool IsSelect
	{
		get { return _IsSelect; }
	}

    /// <summary>
    /// Searches for the child named "Name" once and caches its label. If the child is absent it
    /// returns null without caching, so the next call searches again.
    /// </summary>
    public UILabel description
    {
        get
        {
            if (_description == null)
            {
                Transform trans = this.transform.Find("Name");
                if (trans == null)
                    return null;

                _description = trans.GetComponent<UILabel>();
            }

            return _description;
        }
    }

    public UILabel itemCount
    {
        get
        {
            if (_itemCount == null)
            {
                Transform trans = this.transform.Find("ItemCount");
                if (trans == null)
                    return null;

                _itemCount = trans.GetComponent<UILabel>();
            }

            return _itemCount;
        }
    }

    /// <summary>
    /// Looked up by the exact child name "ChackIcon". Returns null, uncached, when no such child
    /// exists.
    /// </summary>
    public UISprite checkIcon
    {
        get
        {
            if (_checkIcon == null)
            {
                Transform trans = this.transform.Find("ChackIcon");
                if (trans == null)
                    return null;

                _checkIcon = trans.GetComponent<UISprite>();
            }

            return _checkIcon;
        }
    }

    public UISprite background
    {
        get
        {
            if (_background == null)
            {
                Transform trans = this.transform.Find("BackGround");
                if (trans == null)
                    return null;

                _background = trans.GetComponent<UISprite>();
            }

            return _background;
        }
    }

	/// <summary>
	/// Unlike the widget getters, this reads the button from this object itself rather than from a
	/// child.
	/// </summary>
	public UIButton button
	{
		get
		{
			if( null ==_button)
			{
				_button = transform.GetComponent<UIButton>();
			}
			return _button;
		}
	}

	public ItemData itemData
	{
		get
		{
			return _itemData;
		}
	}
	#endregion Public Params

	#region Public Methods

	/// <summary>
	/// Shows the count over a fixed denominator of one: an item with itemCount 3 gives "3/1". A
	/// null userItem shows "0/1" and leaves any earlier itemData in place.
	/// </summary>
	public void SetItemData(string text, ItemData userItem)
	{
		int count = 0;
		if( null != userItem)
		{
			count = userItem.itemCount;
			_itemData = userItem;
		}

		itemCount.text = string.Format("{0}/1" , count);
	}

	/// <summary>
	/// checkIcon must resolve here, because its gameObject is used directly to show the icon for
	/// true and hide it for false.
	/// </summary>
	public void SetSelected(bool value)
	{
		_IsSelect = value;

		if (_IsSelect == true)
		{
			checkIcon.gameObject.SetActive(true);
		}
		else
		{
			checkIcon.gameObject.SetActive(false);
		}
	}
	#endregion Public Method
}
