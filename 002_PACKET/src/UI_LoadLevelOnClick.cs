/*
 * Loads the scene named by levelName on click, through the asset bundle loader when bundle maps
 * are on and the bundle has that level, else through SceneManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_LoadLevelOnClick : MonoBehaviour
{
    public string	levelName;
	private bool	IsLoading = false;

	private void OnClick ()	
	{
		if (IsLoading)
			return;

		if (!string.IsNullOrEmpty(levelName))
		{
            // Never cleared, so later clicks are ignored.
            IsLoading = true;
            
			if ( GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(levelName) == true )
			{
				ABDownloader.Instance.LoadLevelAsync(levelName);
			}
			else
			{
                SceneManager.LoadSceneAsync(levelName);
			}
		}
	}
}
