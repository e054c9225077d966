/*
 * Drives one effect object built from particle systems, animators, legacy particle emitters and
 * NGUI curve, sprite and delay scripts found under it. Play(dataScale, formScale) gathers those
 * children, rescales each particle system from its first-seen values and restarts everything.
 * Play(name, frame, lifeTime) only records a lifetime, which LateUpdate counts down while anything
 * still plays. After StopEmit has run, LateUpdate destroys the object once no particles remain.
 * SetDestroyType and ProcessDestroy choose between destroying at once and letting particles
 * finish, while IsPlaying and Stop keep playback speeds tied to the 3D camera's speed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorEffect : MonoBehaviour {

    /// <summary>
    /// These lists are refilled by Play(dataScale, formScale); before the first such call they are
    /// null and every loop here skips them.
    /// </summary>
    ParticleSystem[] m_psList;
    Animator[] m_AnimatorList;
    ParticleEmitter[] m_peList;

    // NGUI애니메이션 처리를 위한 변수
    NcCurveAnimation[]  mCurveAnimationList;
    NcSpriteAnimation[] mSpriteAnimationList;
    ChildrenDelayScript[] mChildrenDelayList;

    // Each particle system's start size, start speed and local position as first played; every
    // play scales from these, so a reused effect does not grow or drift.
    Dictionary<ParticleSystem, float> m_BaseStartSize = new Dictionary<ParticleSystem, float>();
    Dictionary<ParticleSystem, float> m_BaseStartSpeed = new Dictionary<ParticleSystem, float>();
    Dictionary<ParticleSystem, Vector3> m_BaseLocalPosition = new Dictionary<ParticleSystem, Vector3>();

    /// <summary>
    /// Seconds left, set by Play(string, int, float) and reduced only while IsPlaying reports
    /// activity; it stops at the first value at or below zero, so it can end slightly negative.
    /// </summary>
    float m_LifeTimes;
    bool m_IsPlayCancel = false;

    /// <summary>
    /// Set by StopEmit; from then on LateUpdate checks the summed particle count every frame.
    /// </summary>
    bool m_IsWaitForSelfDestroy = false;
    /// <summary>
    /// Nonzero means removal waits for particles to die out through StopEmit instead of destroying
    /// at once; stored by SetDestroyType and read by ProcessDestroy.
    /// </summary>
    int  _isDeleteAfterParticleEnd = 0;

    void LateUpdate()
    {
        if (IsPlaying() == true) // 재생중일 때만 수명을 줄인다.
        {
            if (0f < m_LifeTimes)
            {
                // Uses the camera's own delta time when a 3D camera exists, so the countdown
                // follows that clock; otherwise Unity's frame delta.
                m_LifeTimes -= (CameraController.camera3d != null) ? CameraController.camera3d.deltaTime : Time.deltaTime;
            }
        }

        // 파티클 종료 후 지우도록 하는 코드
        if (m_IsWaitForSelfDestroy == true)
        {
            // This also fires on the first frame after StopEmit for an effect with no particles at
            // all, for example one made only of animators.
            if (GetParticleCount() <= 0)
            {
                Object.DestroyObject(gameObject);
            }
        }
    }

    public bool IsPlayCancel
    {
        get { return m_IsPlayCancel; }
        set { m_IsPlayCancel = value; }
    }

    public void OnActive()
    {
        // NGUI curve and sprite animations are reset before the object turns active; the lists
        // come from the last Play, so an effect that was never played resets nothing.
        if (mCurveAnimationList != null)
        {
            for (int i = 0; i < mCurveAnimationList.Length; ++i)
            {
                mCurveAnimationList[i].ResetAnimation();
            }
        }

        if (mSpriteAnimationList != null)
        {
            for (int i = 0; i < mSpriteAnimationList.Length; ++i)
            {
                mSpriteAnimationList[i].ResetAnimation();
            }
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Besides answering, each call resyncs particle playback speed and animator speed to the
    /// camera's Speed, so the per-frame LateUpdate keeps them following it. Animators and sprite
    /// animations never count as playing; only running particle systems, emitters with particles,
    /// unfinished curve animations and unfinished delay scripts do.
    /// </summary>
    bool IsPlaying()
    {
        bool isPlaying = false;

        // particle
        if (m_psList != null)
        {
            for (int i = m_psList.Length - 1; 0 <= i; i--)
            {
                if (m_psList[i] != null)
                {
                    if(CameraController.camera3d != null)
                        m_psList[i].playbackSpeed = (CameraController.camera3d != null) ? CameraController.camera3d.Speed : 1f;

                    if (m_psList[i].isPlaying == true)
                        isPlaying = true;
                }
            }
        }
        // animator
        if (m_AnimatorList != null)
        {
            foreach (Animator animator in m_AnimatorList)
            {
                if (animator != null)
                {
                    if(CameraController.camera3d != null)
                        animator.speed = CameraController.camera3d.Speed;
                }
            }
        }
        // particle emitter
        if (m_peList != null)
        {
            for (int j = m_peList.Length - 1; 0 <= j; j--)
            {
                if (0 < m_peList[j].particleCount)
                    isPlaying = true;
            }
        }
        if(mCurveAnimationList != null)
        {
            for(int k = 0; k < mCurveAnimationList.Length; ++k)
            {
                if( false == mCurveAnimationList[k].IsEndAnimation())
                {
                    isPlaying = true;
                    break;
                }
            }
        }
        if( mChildrenDelayList != null)
        {
            for(int l = 0; l < mChildrenDelayList.Length; ++l)
            {
                if( false == mChildrenDelayList[l].IsEndObjectScript())
                {
                    isPlaying = true;
                    break;
                }
            }
        }

        return isPlaying;
    }

    /// <summary>
    /// Child component lists are gathered anew on each play; the scales below apply to each
    /// particle system's values as first played, so playing a reused effect again does not
    /// compound them.
    /// </summary>
    public void Play(float dataScale, float formScale)
    {
        // SPRITE ANIMATION AND CURVE ANIMATION
        mCurveAnimationList = gameObject.GetComponentsInChildren<NcCurveAnimation>();
        mSpriteAnimationList= gameObject.GetComponentsInChildren<NcSpriteAnimation>();
        mChildrenDelayList = gameObject.GetComponentsInChildren<ChildrenDelayScript>();

        // Scaling always starts from the first-seen values: a system first seen with startSize 2,
        // played with dataScale 1.5 and formScale 2, gets 2 × 1.5 × 2 = 6 on every play, not a
        // value scaled on top of the last one.
        m_psList = gameObject.GetComponentsInChildren<ParticleSystem>();
        if (m_psList != null)
        {
            for (int i = m_psList.Length - 1; 0 <= i; i--)
            {
                if (m_BaseStartSize.ContainsKey(m_psList[i]) == false)
                {
                    m_BaseStartSize[m_psList[i]] = m_psList[i].startSize;
                    m_BaseStartSpeed[m_psList[i]] = m_psList[i].startSpeed;
                    m_BaseLocalPosition[m_psList[i]] = m_psList[i].transform.localPosition;
                }

                m_psList[i].startSize = m_BaseStartSize[m_psList[i]] * dataScale * formScale;
                m_psList[i].startSpeed = m_BaseStartSpeed[m_psList[i]] * dataScale * formScale;

                // Every system except index 0, the first one GetComponentsInChildren returns, has
                // its first-seen local offset divided by formScale: with formScale 2 an offset of
                // (0, 1, 0) becomes (0, 0.5, 0). formScale must be non-zero here.
                if (i != 0)
                {
                    //주인공의 variation 효과가 커지며 중심에서 벗어나지 않도록 하기 위한 패치
                    m_psList[i].transform.localPosition = m_BaseLocalPosition[m_psList[i]] / formScale;
                }

                // Stopping before playing restarts each system from its beginning even when it is
                // still running from an earlier use.
                m_psList[i].Stop();
                m_psList[i].Play();
                m_psList[i].playbackSpeed = (CameraController.camera3d != null) ? CameraController.camera3d.Speed : 1f;
            }
        }

        m_AnimatorList = gameObject.GetComponentsInChildren<Animator>();
        if (m_AnimatorList != null)
        {
            foreach (Animator animator in m_AnimatorList)
            {
                if (animator == null)
                    continue;

                // Like the particle branch this falls back to normal speed without a camera.
                animator.speed = (CameraController.camera3d != null) ? CameraController.camera3d.Speed : 1f;

                // The notifier is added once per animator object, so repeated plays do not stack
                // delegates; NotifyDestroyOfAnimator is registered as its m_OnDestory delegate.
                if (animator.GetComponent<CallDelegateOnDestroy>() == null)
                {
                    CallDelegateOnDestroy callDelegateOnDestroy = animator.gameObject.AddComponent<CallDelegateOnDestroy>();
                    callDelegateOnDestroy.m_OnDestory = new CallDelegateOnDestroy.DelegateOnDestory(this.NotifyDestroyOfAnimator);
                }
            }
        }

		// Particle Emitter for legacy units
        m_peList = gameObject.GetComponentsInChildren<ParticleEmitter>();
        if (m_peList != null)
        {
            for (int j = m_peList.Length - 1; 0 <= j; j--)
            {
                // Each legacy emitter is cleared, set not to emit continuously, and then given a
                // single Emit burst.
                m_peList[j].ClearParticles();
                m_peList[j].emit = false;
                m_peList[j].Emit();
            }
        }
    }

    /// <summary>
    /// Nulls every entry of the current animator list whose object matches, so Stop and IsPlaying
    /// skip it afterwards.
    /// </summary>
    private void NotifyDestroyOfAnimator(GameObject go)
    {
        if (m_AnimatorList == null)
        {
            return;
        }

        for (int i = 0; i < m_AnimatorList.Length; ++i)
        {
            if (m_AnimatorList[i] != null && m_AnimatorList[i].gameObject == go)
            {
                m_AnimatorList[i] = null;
            }
        }
    }

	public void Play(string name, int frame, float lifeTimes)
	{
		m_LifeTimes = lifeTimes;
    }

    /// <summary>
    /// Freezes instead of stopping: particle and animator speeds go to zero, while legacy emitters
    /// lose their particles.
    /// </summary>
    void Stop()
    {
        if (m_psList != null)
        {
            for (int i = m_psList.Length - 1; 0 <= i; i--)
            {
                if (m_psList[i] != null)
                    m_psList[i].playbackSpeed = 0f;
            }
        }
        if (m_AnimatorList != null)
        {
            foreach (Animator animator in m_AnimatorList)
            {
                if (animator != null)
                    animator.speed = 0f;
            }
        }
        if (m_peList != null)
        {
            for (int j = m_peList.Length - 1; 0 <= j; j--)
            {
                m_peList[j].ClearParticles();
                m_peList[j].emit = false;
            }
        }
    }

    /// <summary>
    /// 이펙트 오브젝트 제거
    /// 파티클 강제 중지 후 제거
    /// </summary>
    public void OnDestroy()
    {
        // Unity also calls OnDestroy while the object is being destroyed, so this runs both for
        // explicit calls and for destruction started elsewhere.
        Stop();
        DestroyObject(gameObject);
    }

    /// <summary>
    /// 파티클의 emit만 중지
    /// 새로 만들어내지는 않음.
    /// 이미 존재하는 파티클만 각자의 프로퍼티에 따라 소멸 할 때 까지 정상적으로 진행.
    /// </summary>
    public void StopEmit()
    {
        if (m_psList != null)
        {
            for (int i = m_psList.Length - 1; 0 <= i; i--)
            {
                if (m_psList[i] != null)
                    m_psList[i].Stop();
            }
        }
        if (m_peList != null)
        {
            for (int j = m_peList.Length - 1; 0 <= j; j--)
            {
                m_peList[j].emit = false;
            }
        }

        m_IsWaitForSelfDestroy = true;
    }

    /// <summary>
    /// Sums live particles over the particle systems and the legacy emitters, skipping null
    /// systems.
    /// </summary>
    int GetParticleCount()
    {
        int particleCount = 0;
        if (m_psList != null)
        {
            for (int i = m_psList.Length - 1; 0 <= i; i--)
            {
                if (m_psList[i] != null)
                    particleCount += m_psList[i].particleCount;
            }
        }
        if (m_peList != null)
        {
            for (int j = m_peList.Length - 1; 0 <= j; j--)
            {
                particleCount += m_peList[j].particleCount;
            }
        }

        return particleCount;
    }

    /// <summary>
    /// Only the Time type schedules anything. With the flag set, StopEmit runs after time seconds
    /// and the object lingers until its particles are gone; otherwise the object is destroyed after
    /// time seconds. Other types only store the flag.
    /// </summary>
    public void SetDestroyType(EFFECT_DESTROY_TYPE type, float time, int isDeleteAfterParticleEnd)
    {
        _isDeleteAfterParticleEnd = isDeleteAfterParticleEnd;

        if (type == EFFECT_DESTROY_TYPE.Time)
        {
            if (_isDeleteAfterParticleEnd != 0)
            {
                Invoke("StopEmit", time);
            }
            else
            {
                DestroyObject(gameObject, time);
            }
        }
    }

    /// <summary>
    /// Makes the same choice as the Time branch of SetDestroyType, but at once.
    /// </summary>
    public void ProcessDestroy()
    {
        if (_isDeleteAfterParticleEnd != 0)
        {
            // 파티클이 사라질때까지 기다린다.
            StopEmit();
        }
        else
        {
            DestroyObject(gameObject);
        }
    }
}
