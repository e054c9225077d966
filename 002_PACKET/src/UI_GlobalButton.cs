using UnityEngine;

/// <summary>
/// 전체적인 UI버튼의 기능 (사운드 등)을 수행
/// </summary>
public class UI_GlobalButton : MonoBehaviour {	
	public string clickSoundName;

	void OnClick()
	{
		// Plays clickSoundName on every click of this object; the second argument is passed as
		// false.
		SoundManager.instance.PlayUISound(clickSoundName, false);
	}
}
