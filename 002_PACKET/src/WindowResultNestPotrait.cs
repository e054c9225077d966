/// <summary>
/// Portrait nest result window whose empty override keeps its transform on rotation.
/// </summary>
[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowResult_Nest_Potrait)]
public class WindowResultNestPotrait : WindowResultNest
{
    public override void OnOrientationChanged()
    {
    }

}
