/// <summary>
/// An effect spawned at frame (EFFECT, BULLET, GHOST_IMAGE) or kept between frameStart and
/// frameEnd (EFFECT_RANGE).
/// </summary>
public class EffectInfo : ActorFrameEvent
{
    public EffectObject effectObject = new EffectObject();
}
