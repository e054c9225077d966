using UnityEngine;

/// <summary>
/// Static helpers for the scenario's centre window: the full-screen background (with a
/// cross-fade copy in Texture_BG_Fade), the stage title, a centred illustration (Texture_Img) and
/// a white flash. Times come from scenario data in seconds; 0 means at once.
/// </summary>
public class ScenarioScript_BG : ScriptableObject
{
	private const string BG_PATH = "UI/Texture/Scenario_BG/";
	private const string ITEM_PATH = "UI/Texture/Scenario_Illust/";

	/// <summary>
	/// Hides every part of the centre window.
	/// </summary>
	public static void Init(GameObject windowCenter)
	{
		SetActive(windowCenter, "Texture_BG", false);
		SetActive(windowCenter, "Texture_BG_Fade", false);
		SetActive(windowCenter, "StageTitle", false);
		SetActive(windowCenter, "Texture_Img", false);
	}

	/// <summary>
	/// Shows background TargetID, fading in over VectorType1.x. With BooleanType1 the background
	/// shown before fades out on top of it at the same time.
	/// </summary>
	public static void ActiveScenesOn(GameObject windowCenter, sDataInfo data)
	{
		UITexture bg = windowCenter.transform.Find("Texture_BG").GetComponent<UITexture>();
		UITexture fade = windowCenter.transform.Find("Texture_BG_Fade").GetComponent<UITexture>();
		float fadeTime = data.VectorType1.x;

		if (data.BooleanType1 && bg.gameObject.activeSelf && null != bg.mainTexture)
		{
			fade.mainTexture = bg.mainTexture;
			fade.color = Color.white;
			SetBackgroundSize(fade);
			fade.gameObject.SetActive(true);
			FadeOut(fade, fadeTime);
		}

		Texture texture = jRes.LoadData_UI<Texture>(BG_PATH + data.TargetID);
		if (null == texture)
			GLog.Debug.LogWarning("ScenarioScript_BG: no background " + data.TargetID);
		bg.mainTexture = texture;
		SetBackgroundSize(bg);
		bg.gameObject.SetActive(true);
		FadeIn(bg, fadeTime);
	}

	/// <summary>
	/// Fades the background out over VectorType1.x and hides it.
	/// </summary>
	public static void ActiveScenesOff(GameObject windowCenter, sDataInfo data)
	{
		UITexture bg = windowCenter.transform.Find("Texture_BG").GetComponent<UITexture>();
		if (bg.gameObject.activeSelf)
			FadeOut(bg, data.VectorType1.x);
	}

	/// <summary>
	/// Shows the stage title; Text is a string-table key.
	/// </summary>
	public static void ActiveStageTitle(GameObject windowCenter, sDataInfo data)
	{
		Transform title = windowCenter.transform.Find("StageTitle");
		title.gameObject.SetActive(true);
		UILabel label = title.GetComponentInChildren<UILabel>(true);
		if (null != label)
			label.SetTextByLocalizedString(data.Text);
	}

	/// <summary>
	/// Shows illustration TargetID in the centre, VectorType1.x by VectorType1.y in size when given
	/// (else the texture's own size).
	/// </summary>
	public static void ActiveCenterItemOn(GameObject windowCenter, sDataInfo data)
	{
		UITexture img = windowCenter.transform.Find("Texture_Img").GetComponent<UITexture>();
		Texture texture = jRes.LoadData_UI<Texture>(ITEM_PATH + data.TargetID);
		if (null == texture)
			GLog.Debug.LogWarning("ScenarioScript_BG: no illustration " + data.TargetID);
		img.mainTexture = texture;

		if (data.VectorType1.x > 0f && data.VectorType1.y > 0f)
		{
			img.width = (int)data.VectorType1.x;
			img.height = (int)data.VectorType1.y;
		}
		else if (null != texture && texture.width > 0 && texture.height > 0)
		{
			img.width = texture.width;
			img.height = texture.height;
		}

		img.gameObject.SetActive(true);
		FadeIn(img, 0f);
	}

	/// <summary>
	/// Fades the illustration out over VectorType1.x and hides it.
	/// </summary>
	public static void ActiveCenterItemOff(GameObject windowCenter, sDataInfo data)
	{
		UITexture img = windowCenter.transform.Find("Texture_Img").GetComponent<UITexture>();
		if (img.gameObject.activeSelf)
			FadeOut(img, data.VectorType1.x);
	}

	/// <summary>
	/// A white flash over the background: up over VectorType1.x, held for VectorType1.y, down over
	/// VectorType1.z.
	/// </summary>
	public static void ActiveBgFlash(GameObject windowCenter, sDataInfo data)
	{
		UITexture fade = windowCenter.transform.Find("Texture_BG_Fade").GetComponent<UITexture>();
		fade.mainTexture = null;
		fade.color = new Color(1f, 1f, 1f, 0f);
		SetBackgroundSize(fade);
		fade.gameObject.SetActive(true);

		float upTime = data.VectorType1.x;
		float holdTime = data.VectorType1.y;
		float downTime = data.VectorType1.z;

		TweenAlpha up = TweenAlpha.Begin(fade.gameObject, upTime, 1f);
		up.from = 0f;
		up.delay = 0f;
		up.onFinished.Clear();
		up.AddOnFinished(delegate ()
		{
			TweenAlpha down = TweenAlpha.Begin(fade.gameObject, downTime, 0f);
			down.from = 1f;
			down.delay = holdTime;
			down.onFinished.Clear();
			down.AddOnFinished(delegate () { fade.gameObject.SetActive(false); });
		});
	}

	/// <summary>
	/// Sizes a background to cover the whole UI root, keeping the texture's proportions (a
	/// texture-less one just fills it).
	/// </summary>
	public static void SetBackgroundSize(UITexture texture)
	{
		if (null == texture)
			return;

		int rootWidth = RotationManager.Instance.uirootWidth;
		int rootHeight = RotationManager.Instance.uirootHeight;
		Texture tex = texture.mainTexture;

		if (null == tex || tex.width <= 0 || tex.height <= 0)
		{
			texture.width = rootWidth;
			texture.height = rootHeight;
			return;
		}

		float scale = Mathf.Max((float)rootWidth / tex.width, (float)rootHeight / tex.height);
		texture.width = Mathf.CeilToInt(tex.width * scale);
		texture.height = Mathf.CeilToInt(tex.height * scale);
	}

	private static void SetActive(GameObject windowCenter, string childName, bool active)
	{
		Transform child = windowCenter.transform.Find(childName);
		if (null != child)
			child.gameObject.SetActive(active);
	}

	private static void FadeIn(UIWidget widget, float time)
	{
		if (time <= 0f)
		{
			StopTween(widget);
			widget.alpha = 1f;
			return;
		}

		TweenAlpha tween = TweenAlpha.Begin(widget.gameObject, time, 1f);
		tween.from = 0f;
		tween.delay = 0f;
		tween.onFinished.Clear();
		widget.alpha = 0f;
	}

	private static void FadeOut(UIWidget widget, float time)
	{
		if (time <= 0f)
		{
			StopTween(widget);
			widget.gameObject.SetActive(false);
			return;
		}

		TweenAlpha tween = TweenAlpha.Begin(widget.gameObject, time, 0f);
		tween.from = widget.alpha;
		tween.delay = 0f;
		tween.onFinished.Clear();
		GameObject go = widget.gameObject;
		tween.AddOnFinished(delegate () { go.SetActive(false); });
	}

	private static void StopTween(UIWidget widget)
	{
		TweenAlpha tween = widget.GetComponent<TweenAlpha>();
		if (null != tween)
			tween.enabled = false;
	}
}
