/*
 * Frees monster actors whose colliders enter this trigger and ignores all other colliders.
 */
using UnityEngine;

public class DeathArea : MonoBehaviour
{
    public DeathArea()
    {

    }
    void OnTriggerEnter(Collider other)
    {
        // 맵에 떨어진 Actor 들을 정리해준다.
        ActorController actor = other.GetComponent<ActorController>();
        if ((null != actor) && (ActorType.MONSTER == actor.actor.actorType))
            actor.FreeData();
    }
}
