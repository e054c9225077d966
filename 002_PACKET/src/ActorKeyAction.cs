/// <summary>
/// An input window: pressing keyId (towards keyDirect) between frameStart and frameEnd plays
/// nextAnimation from frameAction on.
/// </summary>
public class ActorKeyAction : ActorFrameEvent
{
    public KeyId keyId;
    public CameraDirection keyDirect = CameraDirection.ALL;
    public bool isOnlyOneKey;
    public int frameAction;

    public ActionKind nextAnimation = ActionKind.LAST;
    public ActionKind holdNextAnimation = ActionKind.LAST;
    public int nextFrame;
    public float blendTimes = 0.1f;

    public int activeSkillId;
    public string comboTextId = string.Empty;
    public int changeSpecialButton;

    public LockOnType lockOnType = LockOnType.BOTH;
    public bool checkStatusEffect;
    public string checkStateName = string.Empty;
    // 1: usable only in the state, 0: only outside it.
    public int checkType;
    public string trustCondition = string.Empty;
    public string summonsMonsterId = string.Empty;
    public bool useIfSummonsAlive;
}
