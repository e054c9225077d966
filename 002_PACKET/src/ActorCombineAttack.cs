/// <summary>
/// One area of a combined attack, with its own effect.
/// </summary>
public class ActorCombineAttack : ActorJsonData
{
    public float nearDistance;
    public float farDistance = 2f;
    public float angleRange = 120f;
    public float offsetForward;
    public float offsetRight;
    public float heightMin = -1f;
    public float heightMax = 3f;
    public string soundName = string.Empty;
    public float soundVolume = 1f;
    public EffectObject effectObject = new EffectObject();
}
