/*
 * Subclass of ActorAi that adds nothing and behaves exactly like it.
 */
using UnityEngine;

using GLog;
using Ai;

public class BossActorAi : ActorAi
{
    #region INITIALIZE
    #endregion
}
