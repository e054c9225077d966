/*
 * Mode controller for character creation: Start loads the creation scene if it is not already
 * active, from an asset bundle when enabled and available, loads tables when not logged in, then
 * sets music, letterbox and camera before marking itself started.
 */
using UnityEngine;
using System.Collections;
using Valtevik;
using System.Collections.Generic;

using UnityEngine.SceneManagement;

public class CreateCharacterModeController : BaseModeController
{
	private CharacterCreate m_CreateUI = null;

	private IEnumerator Start()
	{
		if(SceneManager.GetActiveScene().name != "M5_Create")
		{
			if(GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle("M5_Create"))
			{
				yield return ABDownloader.Instance.LoadLevelAsync("M5_Create");
			}
			else
			{
				yield return SceneManager.LoadSceneAsync("M5_Create");
			}
		}

		if(!ApiClient.instance.loggedIn)
		{
			yield return GameManager.instance.LoadTablesAsync();
		}

		SoundManager.instance.PlayBGMCreateCharacter();

		LetterBox.instance.Refresh();
		CameraController.camera3d.InitCamera(CameraPropertyManager.CameraType.ARMY_FOCUS);

		_started = true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Actor objects are removed after the base cleanup has run.
		_teamManager.RemoveAllActorObjects();
	}

	protected override void Update()
	{
		// Base Update runs before the started check, so the team manager ticks even while Start is
		// still loading.
		base.Update();

		if(!_started)
		{
			return;
		}
	}

    public override void OnBackButton()
    {
        // The lookup is cached once found; while none exists, each back press searches again.
        if (m_CreateUI == null)
            m_CreateUI = FindObjectOfType<CharacterCreate>();
        
        if (m_CreateUI != null)
            m_CreateUI.OnBackButton();
    }
}
