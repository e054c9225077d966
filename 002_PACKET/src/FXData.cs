using System.Collections.Generic;

/// <summary>
/// Effects and trails of the actions of one depth.
/// </summary>
public class FXData : ActorJsonData
{
    public List<FXAction> actionList = new List<FXAction>();
}
