/*
 * Data holder for one action: its name, kind and basic settings, plus one list per kind of frame
 * event. It has no logic of its own; ActorJsonData fills each public field from the JSON key of
 * the same name and writes it back the same way, so renaming a field changes the key it reads.
 */
using System.Collections.Generic;

/// <summary>
/// One animation of an actor and everything that happens on its frames (60 per second).
/// </summary>
public class ActorAction : ActorJsonData
{
    public string name = string.Empty;
    /// <summary>
    /// Stays IDLE when the JSON has no aniKind key.
    /// </summary>
    public ActionKind aniKind = ActionKind.IDLE;
    public ActorBasic actorBasic = new ActorBasic();
    public List<ActorKeyAction> keyActionList = new List<ActorKeyAction>();
    public List<ActorAttack> attackList = new List<ActorAttack>();
    public List<EffectInfo> effectList = new List<EffectInfo>();
    public List<ActorCamera> cameraList = new List<ActorCamera>();
    public List<ActorSound> soundList = new List<ActorSound>();
    public List<ActorNext> nextList = new List<ActorNext>();
    public List<ActorAble> ableList = new List<ActorAble>();
    public List<ActorProjectile> projectileList = new List<ActorProjectile>();
    public List<ActorSummon> summonList = new List<ActorSummon>();
    public List<ActorJump> jumpList = new List<ActorJump>();
    public List<ActorHitEvent> hitEventList = new List<ActorHitEvent>();
    public List<ActorTransition> transitionList = new List<ActorTransition>();
    public List<ActorMonster> monsterList = new List<ActorMonster>();
}
