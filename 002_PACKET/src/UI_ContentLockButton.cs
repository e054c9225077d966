/*
 * Locks a UI button behind a content-open check: while closed, the UIButton is disabled, the lock
 * indicator is shown and a click shows a toast for the content id. On enable it hands itself and
 * its id to ContentsOpenManager.Notify, and ChangeOpenState sets the open state. An id of 0 or
 * less turns all of this off.
 */
using UnityEngine;

public class UI_ContentLockButton : MonoBehaviour {

	[Tooltip ("OpenContentInfo 테이블의 id (int)")]
	public int openContentId;
	[Tooltip ("클릭을 막을 UIButton")]
	public UIButton lockButton;
	[Tooltip ("Lock상태를 표시하는 GameObject")]
	public GameObject contentLock;

	private bool _isOpen = true;
	
	private void OnEnable () 
	{
        if (0 >= openContentId)
        {
            return;
        }

		ContentsOpenManager.Notify (openContentId, this);
	}
		
	public void ChangeOpenState (bool isOpen)
	{
        if (0 >= openContentId)
        {
            return;
        }

		_isOpen = isOpen;
		
		if (null != lockButton)
		{
			lockButton.enabled = _isOpen;
		}

		if (null != contentLock)
		{
			contentLock.SetActive (!_isOpen);
		}
	}
		
	private void OnClick ()
	{
        if (0 >= openContentId)
        {
            return;
        }

		if (false == _isOpen)
		{
			StaticFunction.OpenContentsToastMessage ((OpenContentID)openContentId);
		}
	}
}
