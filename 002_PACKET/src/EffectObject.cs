using UnityEngine;

/// <summary>
/// An effect prefab and where it is placed: offsets along the actor's axes, rotation, scale, the
/// dummy bone or named transform it follows, and how it is destroyed. Int fields are 0/1 flags.
/// </summary>
public class EffectObject : ActorJsonData
{
    public string name = string.Empty;
    public float forward;
    public float right;
    public float height;
    public Vector3 rotate;
    public float scale = 1f;
    public float particleScale = 1f;
    public int dummyChase;
    public EFFECT_DUMMY dummyName = EFFECT_DUMMY.None;
    public int playCancel;
    public string transformName = string.Empty;
    public int isAttachObj;
    public int isLocalRotate;
    public int isIndicate;
    public int isGround;
    public EFFECT_DESTROY_TYPE destroyType = EFFECT_DESTROY_TYPE.None;
    public float destroyArgu;
    public int isDeleteAfterParticleEnd;
}
