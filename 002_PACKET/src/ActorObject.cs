using System.Collections.Generic;

/// <summary>
/// An actor's action definition file: one ActorData per action depth (0 is the base set).
/// </summary>
public class ActorObject : ActorJsonData
{
    public List<ActorData> actorDataList = new List<ActorData>();
}
