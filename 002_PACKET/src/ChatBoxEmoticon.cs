/*
 * Shows an emoticon sprite with a scale-in tween and plays the tween backwards 3 seconds after the
 * last ShowEmoticon call, skipping the reverse when the parent object is inactive; repeated calls
 * restart the tween and the timer.
 */
using UnityEngine;

public class ChatBoxEmoticon : MonoBehaviour
{
	private float _checkEmoticonShowTime;

	private bool _isShow;

	public UISprite emoticonSprite;

	public TweenScale tweenScale;

	private void Start()
	{
	}

	private void Update()
	{
		if (!this._isShow)
		{
			return;
		}
		this._checkEmoticonShowTime += Time.deltaTime;
		if (this._checkEmoticonShowTime >= 3f)
		{
			this._checkEmoticonShowTime = 0f;
			this._isShow = false;
			if (base.transform.parent.gameObject.activeSelf)
			{
				this.tweenScale.PlayReverse();
			}
		}
	}

	public void ShowEmoticon(string spriteName)
	{
		this.emoticonSprite.spriteName = spriteName;
		if (this._isShow)
		{
			this.tweenScale.ResetToBeginning();
		}
		this.tweenScale.PlayForward();
		this._isShow = true;
		this._checkEmoticonShowTime = 0f;
	}
}
