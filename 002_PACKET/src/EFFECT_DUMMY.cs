/// <summary>
/// Dummy bones an effect can follow; the member name is the bone's name in the model.
/// </summary>
public enum EFFECT_DUMMY
{
    None = 0,
    DummyHead,
    DummyCenter,
    DummyFoot,
    DummyWeapon
}
