/*
 * Paged picker of the player's emoticon sets: each page is one permanent emoticon item whose table
 * entry lists sprite names, laid out as buttons in a scrolling grid. Show toggles the window and
 * reloads the item list, the two paging methods move the shared page index, and SetEmoticonData
 * rebuilds the page from it. An item whose time window has not started or has ended is removed
 * when its page is built or clicked, and the page is rebuilt. A clicked emoticon's name goes to
 * the chat window to be sent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 이모티콘창
/// </summary>
public class EmoticonWindow : MonoBehaviour
{
	/// <summary>
	/// 이모티콘 그리드
	/// </summary>
	private UIGrid _emoticonGrid;

	/// <summary>
	/// 이모티콘 prefab
	/// </summary>
	private GameObject _emoticonPrefab;

	/// <summary>
	/// 스크롤 view
	/// </summary>
	private UIScrollView _scrollView;

	/// <summary>
	/// 이모티콘 이름
	/// </summary>
	private UILabel _emoticonNameLabel;

	/// <summary>
	/// 이모티콘 사용 시간
	/// </summary>
	private UILabel _useTimeLabel;

	/// <summary>
	/// 이모티콘 페이지 label
	/// </summary>
	private UILabel _pageLabel;

	/// <summary>
	/// 이모티콘 페이지
	/// </summary>
	private int _selectPageIndex;

	/// <summary>
	/// 이모티콘 아이템 리스트
	/// </summary>
	private List<PermanentItemData> _emoticonItemList = new List<PermanentItemData>();

	/// <summary>
	/// Widgets are found by child path only while their fields are null; the grid's prefab children
	/// are destroyed, and the button prefab used for every emoticon is loaded.
	/// </summary>
	private void Awake()
	{
		if (this._emoticonGrid == null)
		{
			this._emoticonGrid = base.transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
			NGUITools.DestroyChildren(this._emoticonGrid.transform);
		}
		if (this._emoticonNameLabel == null)
		{
			this._emoticonNameLabel = base.transform.Find("EmoticonName").GetComponent<UILabel>();
		}
		if (this._useTimeLabel == null)
		{
			this._useTimeLabel = base.transform.Find("UseTime").GetComponent<UILabel>();
		}
		if (this._pageLabel == null)
		{
			this._pageLabel = base.transform.Find("PageBox/Number").GetComponent<UILabel>();
		}
		if (this._scrollView == null)
		{
			this._scrollView = base.transform.Find("Scroll View").GetComponent<UIScrollView>();
		}
		this._emoticonPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/Emoticon", "None");
	}

	/// <summary>
	/// 초기화
	/// </summary>
	private void Init()
	{
		this._emoticonGrid.DeleteAllChild();
		this._pageLabel.text = string.Empty;
		this._emoticonNameLabel.text = string.Empty;
		this._selectPageIndex = 0;
	}

	/// <summary>
	/// 보여준다
	/// </summary>
	public void Show()
	{
		// Visibility is toggled, but the list is reloaded and the page rebuilt on both opening and
		// closing.
		base.gameObject.SetActive(!base.gameObject.activeSelf);
		this._emoticonItemList = GameManager.instance.playerData.GetPermanentItemTypeList(PermanentItemType.EmoticonItem);
		// The saved page index survives a reload only while it is in range for the new list;
		// otherwise it goes back to 0.
		if (this._selectPageIndex < 0 || this._emoticonItemList == null || this._selectPageIndex >= this._emoticonItemList.Count)
		{
			this._selectPageIndex = 0;
		}
		this.SetEmoticonData();
	}

	/// <summary>
	/// 이모티콘 데이터 셋팅
	/// </summary>
	private void SetEmoticonData()
	{
		if (this._emoticonItemList == null || this._emoticonItemList.Count == 0)
		{
			this.Init();
			return;
		}
		// An item outside its period is removed and the method recurses; Init resets the index to
		// 0, so removing the item on page 3 of 4 rebuilds page 1 of 3. Each pass removes one item,
		// so this ends at a valid item or an empty list.
		if (this.RefreshState())
		{
			this._emoticonItemList.Remove(this._emoticonItemList[this._selectPageIndex]);
			this.Init();
			this.SetEmoticonData();
			return;
		}
		List<string> emoticonTable = TableManager.instance.GetTable<EmoticonTable>().GetEmoticonTable(this._emoticonItemList[this._selectPageIndex].TableName);
		GameObject gameObject = null;
		UIButton uIButton = null;
		this._emoticonGrid.DeleteAllChild();
		for (int i = 0; i < emoticonTable.Count; i++)
		{
			if (this._emoticonPrefab)
			{
				gameObject = NGUITools.AddChild(this._emoticonGrid.gameObject, this._emoticonPrefab);
				gameObject.name = emoticonTable[i];
				uIButton = gameObject.GetComponent<UIButton>();
				if (!(uIButton == null))
				{
					if (uIButton.onClick == null)
					{
						uIButton.onClick = new List<EventDelegate>();
					}
					// A click delegate to OnEmoticonClick is added only when the prefab button has
					// none; its first parameter then carries this button's sprite name.
					if (uIButton.onClick.Count == 0)
					{
						uIButton.onClick.Add(new EventDelegate(this, "OnEmoticonClick"));
					}
					uIButton.onClick[0].parameters[0].value = emoticonTable[i];
					gameObject.transform.Find("Icon").GetComponent<UISprite>().spriteName = emoticonTable[i];
				}
			}
		}
		// Reposition lays out the new children and the drag reset returns the scroll view to its
		// start.
		this._emoticonGrid.Reposition();
		this._scrollView.SetDragAmount(0f, 0f, false);
		string[] itemStringData = TableManager.instance.GetTable<String2Table>().GetItemStringData(this._emoticonItemList[this._selectPageIndex].NameStringID);
		this._emoticonNameLabel.SetText(itemStringData[0], new object[0]);
		// Items lacking either a start or an end time show no period; otherwise the end time's
		// month, day, hour and minute fill the localized period text.
		if (string.IsNullOrEmpty(this._emoticonItemList[this._selectPageIndex].StartTime) || string.IsNullOrEmpty(this._emoticonItemList[this._selectPageIndex].EndTime))
		{
			this._useTimeLabel.text = string.Empty;
		}
		else
		{
			DateTime dateTime = DateTime.Parse(this._emoticonItemList[this._selectPageIndex].EndTime);
			this._useTimeLabel.SetTextByLocalizedString("GameUI_Common_Period", new object[]
			{
				dateTime.Month,
				dateTime.Day,
				dateTime.Hour,
				dateTime.Minute
			});
		}
		// Shown one-based, e.g. index 0 of 5 items reads "1 / 5".
		this._pageLabel.text = string.Format("{0} / {1}", this._selectPageIndex + 1, this._emoticonItemList.Count);
	}

	/// <summary>
	/// 이모티콘 이전 셋 보여줌
	/// </summary>
	public void beforeEmoticonSet()
	{
		if (this._selectPageIndex <= 0)
		{
			this._selectPageIndex = 0;
			return;
		}
		this._selectPageIndex--;
		this.SetEmoticonData();
	}

	/// <summary>
	/// 이모티콘 다음 셋 보여줌
	/// </summary>
	public void NextEmoticonSet()
	{
		if (this._selectPageIndex + 1 >= this._emoticonItemList.Count)
		{
			this._selectPageIndex = this._emoticonItemList.Count - 1;
			return;
		}
		this._selectPageIndex++;
		this.SetEmoticonData();
	}

	/// <summary>
	/// 이모티콘 유효 기간 체크
	/// </summary>
	private bool RefreshState()
	{
		// Returns true when the current item must be dropped: an empty list, or a server time not
		// strictly between start and end, so equal to either bound counts as outside. Items
		// missing either time never expire.
		if (this._emoticonItemList == null || this._emoticonItemList.Count == 0)
		{
			return true;
		}
		if (string.IsNullOrEmpty(this._emoticonItemList[this._selectPageIndex].StartTime) || string.IsNullOrEmpty(this._emoticonItemList[this._selectPageIndex].EndTime))
		{
			return false;
		}
		DateTime serverTime = TimerManager.instance.GetServerTime();
		DateTime dateTime = DateTime.Parse(this._emoticonItemList[this._selectPageIndex].StartTime);
		DateTime dateTime2 = DateTime.Parse(this._emoticonItemList[this._selectPageIndex].EndTime);
		return serverTime.Ticks <= dateTime.Ticks || serverTime.Ticks >= dateTime2.Ticks;
	}

	/// <summary>
	/// 이모티콘 클릭시 처리
	/// </summary>
	public void OnEmoticonClick(string emoticonName)
	{
		// The period is checked again at click time, so an item that lapsed while the window was
		// open is removed and the page rebuilt instead of sending.
		if (this.RefreshState())
		{
			this._emoticonItemList.Remove(this._emoticonItemList[this._selectPageIndex]);
			this.Init();
			this.SetEmoticonData();
			return;
		}
		WindowChat window = WindowManager.instance.GetWindow<WindowChat>();
		window.SendEmoticon(emoticonName);
	}
}
