using UnityEngine;

/// <summary>
/// Keeps a UI object (a tutorial indicator) on its target every frame. In 2D mode the target is
/// another UI object and its position is taken as it is; in 3D mode the target is a world object,
/// projected through the main camera onto the screen and back into the UI camera's space,
/// 'yoffset' world units above the target.
/// </summary>
public class UpdatePositionToTarget : MonoBehaviour
{
	public static float yoffset = 0f;

	public Transform m_Target = null;

	private bool _is3DMode = false;

	public void Set2DMode()
	{
		_is3DMode = false;
	}

	public void Set3DMode()
	{
		_is3DMode = true;
	}

	void LateUpdate()
	{
		UpdatePosition();
	}

	public void UpdatePosition()
	{
		if (null == m_Target)
			return;

		if (!_is3DMode)
		{
			transform.position = m_Target.position;
			return;
		}

		Camera worldCamera = Camera.main;
		Camera uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		if (null == worldCamera || null == uiCamera)
			return;

		Vector3 screenPos = worldCamera.WorldToScreenPoint(m_Target.position + new Vector3(0f, yoffset, 0f));
		Vector3 uiPos = uiCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
		uiPos.z = transform.position.z;
		transform.position = uiPos;
	}
}
