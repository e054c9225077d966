/// <summary>
/// Last known and last sent move state of an actor this client syncs in a nest run.
/// </summary>
public class NestManagedActorInfo
{
    public CharacterKeyType guid;
    public float posX;
    public float posZ;
    public float yAngle;
    public float sendPosX;
    public float sendPosZ;
    public float sendYAngle;
    public float speedrate;
    public ActionKind sendActionKind = ActionKind.LAST;
}
