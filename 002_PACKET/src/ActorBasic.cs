/// <summary>
/// Basic settings of an action: length, follow-up, movement and flags. Int flags are 0/1 as the
/// data gives them.
/// </summary>
public class ActorBasic : ActorJsonData
{
    // Length in frames; isFrame 0 means the clip's own length is used.
    public int frame = 60;
    public int isFrame = 1;
    public float aniPlaySpeedRate = 1f;

    public ActionKind nextAnimation = ActionKind.IDLE;
    public int nextFrame;
    public float blendTimes = 0.1f;
    public int nextDepth = -1;
    public int syncBaseAction;
    public int turnOnEndAni;

    public float move;
    public int moveAble;
    public float jump;
    public int homingable;
    public float homingSpeedRate = 1f;
    public int ignoreCollider;
    public int bipedCenter;
    public int bipedMove;

    public int hitAble = 1;
    public int pvpHitAble = 1;
    public int hitActionIgnore;
    public int pvpHitActionIgnore;

    public int normalAttack;
    public int requireStamina;
    public int activeSkillId;
    public ChargingActionType chargingType;
}
