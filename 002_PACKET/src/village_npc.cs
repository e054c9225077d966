/*
 * Holds an NPC id and an optional clip; Play3DSound plays the clip at this transform through
 * SoundManager, and does nothing when no clip is set.
 */
using UnityEngine;

[RequireComponent(typeof(CapsuleCollider))]
public class Village_NPC : MonoBehaviour
{
    //Fields

    public int NpcID;
    public AudioClip audioClip;

    //Methods

    public void Play3DSound()
    {
        if (null == audioClip)
            return;

		SoundManager.instance.PlayClipAtTransform(audioClip, transform, 1.0f, false, false );
    }
}
