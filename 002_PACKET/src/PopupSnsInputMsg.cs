/*
 * A text-entry popup. Show clears the box, sets the character limit and binds both buttons. OK
 * copies the typed text into the static inputText and Cancel empties it, so a reader after the
 * popup never sees text left over from an earlier use.
 */
using UnityEngine;

[PopupPrefab(PopupPrefabPath.M4_UI__PopupUI__PopSnsInputMsg)]
public class PopupSnsInputMsg : BasePopup
{
	private UIButton _okButton;
	private UIButton _cancelButton;
	private UIInput _input;

	public static string inputText
	{
		get;
		private set;
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	public override void Init(object init)
	{
	}

	public override void Close()
	{
	}

	public void Show(int textLength)
	{
		if (_okButton == null)
		{
			_okButton = transform.Find("Window/BtnYes").GetComponent<UIButton>();
		}
		if (_cancelButton == null)
		{
			_cancelButton = transform.Find("Window/BtnNo").GetComponent<UIButton>();
		}
		if (_input == null)
		{
			_input = transform.Find("Window/InputBox").GetComponent<UIInput>();
			// The placeholder is set only once, when the input is first found.
			_input.defaultText = TableManager.instance.GetStringData("GameUI_Common_SnsMsgTitle");
		}
		_input.value = string.Empty;
		_input.characterLimit = textLength;
		EventDelegate.Set(_okButton.onClick, OnClickOkButton);
		EventDelegate.Set(_cancelButton.onClick, OnClickCloseButton);
		base.gameObject.SetActive(true);
	}

	private void OnClickOkButton()
	{
		// The value is stored before the manager is notified, so it is ready for anything the OK
		// triggers.
		inputText = _input.value;
		PopupManager.instance.OnClickOkButton();
	}

	private void OnClickCloseButton()
	{
		inputText = string.Empty;
		PopupManager.instance.OnClickCancelButton();
	}
}
