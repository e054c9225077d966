/// <summary>
/// Portrait mission result window that uses the same tutorial name and result character path as the
/// landscape one. On a rotation it leaves its own transform alone and only re-enables the result
/// button's UIAnchor, and it listens only while enabled.
/// </summary>
[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowResult_Mission_Potrait)]
public class WindowResultMissionPotrait : WindowResult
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
