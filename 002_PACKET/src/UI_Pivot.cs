/*
 * Places up to six anchor objects at the corners and top or bottom midpoints of the UI root
 * rectangle, centred on the local origin. A 1280 by 720 root puts TopLeft at (-640, 360) and
 * BottomCenter at (0, -360). It listens for orientation changes only while enabled and repositions
 * at once on enable, so anchors are right even if the orientation changed while it was off.
 */
using UnityEngine;


// 오브젝트에서 기준 잡기..
public class UI_Pivot : MonoBehaviour {

	public GameObject	TopLeft					=	null;
	public GameObject	TopCenter				=	null;
	public GameObject	TopRight				=	null;
	public GameObject	BottomLeft				=	null;
	public GameObject	BottomCenter			=	null;
	public GameObject	BottomRight				=	null;
	
	void OnEnable()
	{
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
		OnOrientationChanged();
	}
	
	void OnDisable()
	{
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}
	
	public void OnOrientationChanged()
	{
		// Null anchors are skipped, and z is always set to 0.
		if(TopLeft != null)
		{
			TopLeft.transform.localPosition		=	new Vector3((float)(-RotationManager.Instance.uirootWidth / 2), (float)(RotationManager.Instance.uirootHeight / 2));
		}
		if(TopCenter != null)
		{
			TopCenter.transform.localPosition		=	new Vector3( 0.0f, (float)(RotationManager.Instance.uirootHeight / 2));
		}
		if(TopRight != null)
		{
			TopRight.transform.localPosition		=	new Vector3( (float)(RotationManager.Instance.uirootWidth / 2), (float)(RotationManager.Instance.uirootHeight / 2));
		}
		if(BottomLeft != null)
		{
			BottomLeft.transform.localPosition		=	new Vector3( (float)(-RotationManager.Instance.uirootWidth / 2), (float)(-RotationManager.Instance.uirootHeight / 2));
		}
		if(BottomCenter != null)
		{
			BottomCenter.transform.localPosition		= new Vector3(0.0f, (float)(-RotationManager.Instance.uirootHeight / 2));
		}
		if(BottomRight != null)
		{
			BottomRight.transform.localPosition		=	new Vector3((float)(RotationManager.Instance.uirootWidth / 2), (float)(-RotationManager.Instance.uirootHeight / 2));
		}
	}
}
