using System.Collections.Generic;

/// <summary>
/// An actor's effect file (the "_FX" JSON beside its actions): one FXData per action depth.
/// </summary>
public class FXObject : ActorJsonData
{
    public List<FXData> fxDataList = new List<FXData>();
}
