/*
 * Attaches a prefab model under a named bone of an owner actor and animates it by hand instead of
 * letting Unity play clips. PlayAnimation only records the target clip and starts a 0.2 s
 * crossfade from the previous clip. Update advances clip times, sets blend weights, samples the
 * pose, then disables the states again. CreateAvatar must be called first, because Create does
 * nothing without an owner.
 */
using System;
using UnityEngine;

public class AvatarObject
{
    private Actor mOwner;

    private GameObject mAvatarObject;

    private Animation mAnimation;

    private string mAniName;

    /// <summary>
    /// Clip being faded out during a crossfade; it is the previous value of mAniName.
    /// </summary>
    private string mCrossAniName;

    /// <summary>
    /// Elapsed crossfade time in seconds.
    /// </summary>
    private float mCrossTime;

    /// <summary>
    /// Crossfade duration; 0 means no blend is in progress.
    /// </summary>
    private float mCrossTimes;

    public AvatarObject()
    {
    }

    public void CreateAvatar(Actor inOwner, string inPrefabName, string inAttachedBoneName)
    {
        mOwner = inOwner;
        Create(inPrefabName, inAttachedBoneName);
    }

    /// <summary>
    /// Clearing mAnimation before destroying the old object makes Update return early until Create
    /// assigns the new one.
    /// </summary>
    public void ChangeAvatar(string inPrefabName, string inAttachedBoneName)
    {
        if (mAvatarObject != null)
        {
            mAniName = string.Empty;
            mCrossAniName = string.Empty;
            mCrossTime = 0;
            mCrossTimes = 0;
            mAnimation = null;
            UnityEngine.Object.Destroy(mAvatarObject);
        }

        Create(inPrefabName, inAttachedBoneName);
    }

    private void Create(string inPrefabName, string inAttachedBoneName)
    {
        if (mOwner == null)
        {
            return;
        }

        GameObject tempPrefab = jRes.LoadData<GameObject>(inPrefabName);
        // The bone is searched under the owner's transform, and NGUITools.AddChild parents the new
        // instance to it.
        Transform attachedBone = Game3DObject.FindChildByName(inAttachedBoneName, mOwner.transform);
        mAvatarObject = NGUITools.AddChild(attachedBone.gameObject, tempPrefab);
        mAnimation = mAvatarObject.GetComponent<Animation>();
    }

    public void PlayAnimation(string inName)
    {
        // An unknown clip is ignored.
        if (mAnimation.GetClip(inName) == null)
        {
            return;
        }

        // Requesting the playing clip again does not restart it; it is only rewound once its time
        // has passed the clip length.
        if (string.Compare(mAniName, inName) == 0)
        {
            if (mAnimation[mAniName].time >= mAnimation[mAniName].clip.length)
            {
                mAnimation[mAniName].time = 0.0f;
            }

            return;
        }

        mCrossTime = 0f;
        // The first clip, when there is no previous name, starts with no blend; any later change
        // blends over 0.2 s.
        mCrossTimes = string.IsNullOrEmpty(mAniName) ? 0f : 0.2f;
        mCrossAniName = mAniName;

        mAniName = inName;
        mAnimation[mAniName].wrapMode = WrapMode.Loop;
        mAnimation[mAniName].time = 0.0f;
    }

    public void Update(float deltaTime)
    {
        if (mAnimation == null || string.IsNullOrEmpty(mAniName))
        {
            return;
        }

        // Once elapsed time reaches the duration, both values are zeroed and blending ends; with
        // 0.05 s frames this takes about four frames.
        mCrossTime += deltaTime;
        if (mCrossTime >= mCrossTimes)
        {
            mCrossTime = 0f;
            mCrossTimes = 0f;
        }
        else
        {
            mAnimation[mCrossAniName].time += mAnimation[mCrossAniName].speed * deltaTime;
        }

        mAnimation[mAniName].time += mAnimation[mAniName].speed * deltaTime;

        //asyncAnimation을 쓰지 않는 이유는, 호출 시점(유니티에선 LaterUpdate 구간)이 과도하게 밀리기 때문에.
        if (mCrossTimes > 0.0f)
        {
            mAnimation[mAniName].enabled = true;
            mAnimation[mAniName].layer = 0;
            mAnimation[mCrossAniName].enabled = true;
            mAnimation[mCrossAniName].layer = 0;
            // The outgoing weight falls linearly with elapsed time; 0.05 s into a 0.2 s fade gives
            // the old clip 0.75 and the new clip 0.25.
            mAnimation[mCrossAniName].weight = 1.0f - mCrossTime / mCrossTimes;
            mAnimation[mAniName].weight = 1.0f - mAnimation[mCrossAniName].weight;

            // The states are sampled and then disabled with zero weight, so only this manual
            // sample sets the pose and Unity's own playback does not move it further.
            mAnimation.Sample();
            mAnimation[mAniName].enabled = false;
            mAnimation[mAniName].weight = 0;
            mAnimation[mCrossAniName].enabled = false;
            mAnimation[mCrossAniName].weight = 0;
        }
        else
        {
            mAnimation[mAniName].enabled = true;
            mAnimation[mAniName].layer = 0;
            mAnimation[mAniName].weight = 1.0f;

            mAnimation.Sample();
            mAnimation[mAniName].enabled = false;
            mAnimation[mAniName].weight = 0;
        }

    }

}
