/*
 * Types a chat message into a label one character per frame and hides itself 3 seconds after
 * typing ends. UpdateText strips NGUI symbols, removes literal backslash-n sequences and inserts a
 * line break every 18 characters before restarting the typing coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class TextBalloon : MonoBehaviour
{
	public UILabel textLabel;

	public float m_TalkSpeed = 0.1f;

	private string m_Talk;

	private bool m_TalkUpdate;

	private float checkShowTime;

	private bool isShow;

	private bool _printedError;

	private Vector3 _textPos;

	private void Start()
	{
	}

	private void Update()
	{
		if (this.isShow)
		{
			this.checkShowTime += Time.deltaTime;
			if (this.checkShowTime >= 3f)
			{
				this.checkShowTime = 0f;
				this.isShow = false;
				this.textLabel.text = string.Empty;
				base.gameObject.SetActive(false);
			}
		}
	}

	public void UpdateText(string text)
	{
		string text2 = NGUIText.StripSymbols(text);
		string text3 = text2.Replace("\\n", string.Empty);
		// Breaks go at each multiple of 18 short of the end: 36 characters give 2 minus 1, one
		// break at 18; 40 give breaks at 36 and 18. Inserting from the highest position down keeps
		// lower positions valid.
		int num = text3.Length / 18;
		if (num > 0 && text3.Length % 18 == 0)
		{
			num--;
		}
		for (int i = num; i > 0; i--)
		{
			text3 = text3.Insert(18 * i, "\n");
		}
		this.m_Talk = text3;
		this.m_TalkUpdate = true;
		// Calling this again while text is typing replaces the text being typed.
		base.StopAllCoroutines();
		base.StartCoroutine(this.TalkUpdate());
	}

	private IEnumerator TalkUpdate()
	{
		float nextProcessT = 0f;
		char[] data = null;
		int count = 0;
		data = this.m_Talk.ToCharArray();
		// Typing starts from an empty label and a zeroed timer; isShow is set only once the text
		// is complete.
		this.textLabel.text = string.Empty;
		this.checkShowTime = 0f;
		nextProcessT = Time.unscaledTime;
		while (this.m_TalkUpdate)
		{
			// Yielding first means the first character appears one frame after the coroutine
			// starts.
			yield return null;
			if (data.Length <= count)
			{
				break;
			}
			UILabel uILabel = this.textLabel;
			uILabel.text += data[count];
			count++;
		}
		this.m_TalkUpdate = false;
		this.isShow = true;
		yield break;
	}
}
