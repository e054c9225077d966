/*
 * Shows a timed effect prefab above an actor for the find-target and change-target states, and
 * removes it when the time runs out. ShowEmotion first clears any current icon, loads the prefab
 * named after the enum value and parents it to the actor's lock-on bone, falling back to this
 * object. Update counts the time down every frame and calls HideEmotion, which also resets the
 * state to NONE.
 */
using UnityEngine;

/// <summary>
/// The icon a monster shows over its head for a while when it finds or changes its target.
/// </summary>
public class AP_EmotionIcon : MonoBehaviour
{
    public enum EEMOTION_TYPE
    {
        NONE = 0,
        FINDTARGET,
        CHANGETARGET
    }

    private ActorController _actorController;
    private GameObject _icon;
    private float _remainTime;

    public EEMOTION_TYPE currentEmotion { get; private set; }

    public void SetActorController(ActorController actorController)
    {
        _actorController = actorController;
    }

    /// <summary>
    /// Ordinary monsters only; bosses and objects show nothing.
    /// </summary>
    public void ShowEmotion(MonsterGrade grade, EEMOTION_TYPE type, float time)
    {
        switch (grade)
        {
            case MonsterGrade.WEAK:
            case MonsterGrade.NORMAL:
            case MonsterGrade.ELITE:
            case MonsterGrade.ELITE_NORMAL:
            case MonsterGrade.LEADER:
                break;
            default:
                return;
        }

        HideEmotion();
        currentEmotion = type;
        _remainTime = time;

        // The enum name completes the path, so FINDTARGET gives
        // 'FX/FX_Prefab/UI/Emotion_FINDTARGET'; when no prefab loads, the state and timer are
        // still set but no icon appears.
        GameObject prefab = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Emotion_" + type);
        if (prefab != null)
        {
            Transform parent = _actorController != null && _actorController.lockOnBone != null ? _actorController.lockOnBone : transform;
            _icon = NGUITools.AddChild(parent.gameObject, prefab);
        }
    }

    public void HideEmotion()
    {
        currentEmotion = EEMOTION_TYPE.NONE;
        _remainTime = 0f;
        if (_icon != null)
        {
            Destroy(_icon);
            _icon = null;
        }
    }

    void Update()
    {
        if (currentEmotion == EEMOTION_TYPE.NONE)
            return;

        // A time of 0 or less hides the icon on the first Update.
        _remainTime -= Time.deltaTime;
        if (_remainTime <= 0f)
            HideEmotion();
    }
}
