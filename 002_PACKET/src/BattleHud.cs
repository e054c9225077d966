using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the village and battle HUDs share: the move stick (Control_Move, and Control_Move_Second
/// when a second stick is made), the action buttons under Control_Action, the screen size in
/// UI-root units, and loading extra screens as children.
/// </summary>
public class BattleHud : MonoBehaviour
{
    public bool makeControlMoveSecond = false;

    public Vector3 controlMoveInitialCenterPos = new Vector3(200f, 200f, 0f);
    public Vector3 controlMoveInitialCenterPosSecond = new Vector3(200f, 200f, 0f);
    public Vector3 attackButtonInitialCenterPos = new Vector3(-208f, 101f, 0f);

    public UIButton attackButton;
    public UITexture attackTexture;
    public GameObject attackEffect;
    public GameObject attackChangeEffect;
    public UI_TweensReset attackTween;

    public UIButton specialButton;
    public Transform specialMove;
    public UITexture specialTexture;
    public GameObject specialEffect;
    public GameObject specialChangeEffect;
    public GameObject specialArrowEffect;
    public UI_TweensReset specialTween;
    public Dictionary<string, float> specialChangeEffectParticleSize = new Dictionary<string, float>();

    public UIButton evasionButton;
    public UISprite evasionSprite;
    public GameObject evasionEffect;
    public UI_TweensReset evasionTween;

    protected float _screenWidth = RotationManager.BASE_WIDTH;
    protected float _screenHeight = RotationManager.BASE_HEIGHT;
    protected float _widthRatio = 1f;
    protected float _heightRatio = 1f;

    private Transform _controlMoveUi;
    private Transform _controlMoveUiSecond;
    private Transform _controlActionUi;
    private ButtonList _buttonListComp;
    private ButtonList _buttonListCompSecond;

    public Transform controlMoveUi
    {
        get
        {
            if (_controlMoveUi == null)
            {
                _controlMoveUi = transform.Find("Control_Move");
            }

            return _controlMoveUi;
        }
    }

    /// <summary>The second stick, only when the HUD makes one.</summary>
    public Transform controlMoveUiSecond
    {
        get
        {
            if (_controlMoveUiSecond == null && makeControlMoveSecond)
            {
                _controlMoveUiSecond = transform.Find("Control_Move_Second");
            }

            return _controlMoveUiSecond;
        }
    }

    public Transform controlActionUi
    {
        get
        {
            if (_controlActionUi == null)
            {
                _controlActionUi = transform.Find("Control_Action");
            }

            return _controlActionUi;
        }
    }

    public ButtonList buttonListComp
    {
        get
        {
            if (_buttonListComp == null && controlMoveUi != null)
            {
                _buttonListComp = GetButtonList(controlMoveUi);
            }

            return _buttonListComp;
        }
    }

    public ButtonList buttonListCompSecond
    {
        get
        {
            if (_buttonListCompSecond == null && controlMoveUiSecond != null)
            {
                _buttonListCompSecond = GetButtonList(controlMoveUiSecond);
            }

            return _buttonListCompSecond;
        }
    }

    private static ButtonList GetButtonList(Transform control)
    {
        ButtonList list = control.GetComponent<ButtonList>();
        if (list == null)
        {
            list = control.gameObject.AddComponent<ButtonList>();
        }

        return list;
    }

    /// <summary>The UI-root size and the screen-to-root ratios for the current orientation.</summary>
    protected void CalcScreenSize()
    {
        RotationManager rotation = RotationManager.Instance;
        if (rotation == null)
        {
            return;
        }

        _screenWidth = rotation.uirootWidth;
        _screenHeight = rotation.uirootHeight;
        _widthRatio = Screen.width > 0 ? _screenWidth / Screen.width : 1f;
        _heightRatio = Screen.height > 0 ? _screenHeight / Screen.height : 1f;
    }

    /// <summary>Loads a UI prefab as a child of the HUD and returns it.</summary>
    protected Transform LoadObject(string path)
    {
        GameObject prefab = jRes.LoadData_UI<GameObject>(path);
        if (prefab == null)
        {
            GLog.Debug.LogError("BattleHud.LoadObject: no prefab at " + path);
            return null;
        }

        GameObject obj = NGUITools.AddChild(gameObject, prefab);
        obj.name = prefab.name;
        return obj.transform;
    }

    /// <summary>Plays the attack button's glow once more (an attack key went down).</summary>
    public void SetAttackEffect()
    {
        PlayEffect(attackEffect, attackTween);
    }

    /// <summary>Plays the special button's glow once more (the special key went down).</summary>
    public void SetSpecialEffect()
    {
        PlayEffect(specialEffect, specialTween);
    }

    /// <summary>Plays the evasion button's glow once more (the evasion key went down).</summary>
    public void SetEvasionEffect()
    {
        PlayEffect(evasionEffect, evasionTween);
    }

    private static void PlayEffect(GameObject effect, UI_TweensReset tween)
    {
        if (effect == null)
        {
            return;
        }

        effect.SetActive(true);
        if (tween != null)
        {
            tween.ResetAll();
        }
    }
}
