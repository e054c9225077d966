using System.Collections.Generic;

/// <summary>
/// Effects and trails of one action, matched to it by aniKind.
/// </summary>
public class FXAction : ActorJsonData
{
    public string name = string.Empty;
    public ActionKind aniKind = ActionKind.IDLE;
    public List<EffectInfo> effectList = new List<EffectInfo>();
    public List<ActorTrail> trailList = new List<ActorTrail>();
}
