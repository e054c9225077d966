/*
 * Captures a screenshot and saves it with no window of its own: the show and hide overrides are
 * empty, and results appear only as toast messages. StartCaptureAndSave runs a coroutine that
 * waits for the base class's ProcessCaptureScreenShot and then calls
 * SaveScreenShot_Android(false). On iOS, a denied album permission ends in a failure toast and
 * FinishedSaveScreenShot, which destroys this component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowSaveScreenShot)]
public class WindowSaveScreenShot : WindowScreenShot
{
    #region MonoBehaviour Methods

    private void Awake()
    {
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void Update()
    {
    }
    #endregion

	public override void Close()
	{
	}

	public override void SetWindowActive(bool _active)
	{
	}

	public override void OnClickBackButton()
	{
	}

	public void StartCaptureAndSave()
	{
		StartCoroutine( CaptureAndSaveAsync() );
	}

	protected System.Collections.IEnumerator CaptureAndSaveAsync()
	{
		yield return ProcessCaptureScreenShot();

		SaveScreenShot_Android(false);

	}

	private void CheckAlbumWritePermission_iOS()
	{
		PlatformManager.Instance.CheckAlbumWritePemission(OnGetAlbumWritePermission);
	}

	private void OnGetAlbumWritePermission(string bchecked)
	{
		// The permission result arrives as text and bool.Parse accepts only True or False in any
		// case; if granted, the iOS save is tried again.
		bool ischecked = bool.Parse(bchecked);
		if (ischecked)
		{
			// start save again
			SaveScreenShot_iOS();
		}
		else
		{
			ShowFailedToSave();
			FinishedSaveScreenShot();
		}
	}


	protected override void ShowTouchEffect(bool bShow)
	{
	}

	protected override void ShowCaptureWindow(bool bShow)
	{
	}

	protected override void ShowBackButton(bool bShow)
	{
	}

	protected override void ShowResultWindow(bool bShow)
	{
	}

	protected override void ShowSuccessToSave()
	{
		Overlay.instance.ActivateToastMessageLocalized("GameUI_FB_Saved_ScreenShot");
	}

	protected override void ShowFailedToSave()
	{
		Overlay.instance.ActivateToastMessageLocalized("GameUI_FB_Error_SaveScreenShot");
	}

	protected override void SetPauseTime(bool paused )
	{
	}

	protected override void FinishedSaveScreenShot()
	{
		// Destroys only this component, not the GameObject it is attached to.
		UnityEngine.Object.Destroy(this);
	}

}
