/// <summary>
/// Mission result window that gives WindowResult its tutorial window name and result character
/// prefab path, and lays itself out again on rotation. It is subscribed to RotationManager only
/// while enabled. In landscape it uses full scale at the origin, in portrait 95% scale moved to
/// (-250, -290), and each time it re-enables the result button's UIAnchor so the button is placed
/// again.
/// </summary>
[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowResult_Mission)]
public class WindowResultMission : WindowResult
{
    public override string GetTutorialWindowName()
    {
        return "WINDOW_MISSION_RESULT";
    }
    public override string GetResultCharacterPath()
    {
        return "UI/M4_UI/ScrollViewItem/ResultCharacter_Mission";
    }

    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape == true)
        {
            transform.localScale = UnityEngine.Vector3.one;
            transform.localPosition = UnityEngine.Vector3.zero;
        }
        else
        {
            transform.localScale = UnityEngine.Vector3.one * 0.95f;
            transform.localPosition = new UnityEngine.Vector3(-250.0f, -290f, 0.0f);
        }

        if (null != _resultButtonObj)
        {
            _resultButtonObj.GetComponent<UIAnchor>().enabled = true;
        }
    }

    private void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
    }

    private void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }
}
