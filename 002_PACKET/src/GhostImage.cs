/*
 * Turns a clone of an actor into a fading afterimage. InitGhost runs first: it strips the
 * controller and shadow components, puts the rim-light ghost shader on every skinned mesh material
 * and hides the object. Each SetGhostData call shows the clone at the actor's position and
 * rotation, sets rim colour and intensity and plays a frame range of the given animation. Update
 * then waits 0.1 seconds and fades the rim shift toward zero over the lifetime, hiding the object
 * when the time runs out.
 */
using System.Collections.Generic;
using UnityEngine;


public class GhostImage : MonoBehaviour
{
    public const string GHOST_SHADER_NAME = "VESTINEL/CHA - RimLightGhost";

    private List<SkinnedMeshRenderer>    _renderers     = new List<SkinnedMeshRenderer>();

    private GameObject      _actorGo        = null;
    private Shader          _ghostShader    = null;

    private string          _aniName        = null;
    private int             _aniFrame       = 0;
    private int             _playFrame      = 0;
    private float           _intensity      = 0f;
    private float           _lifeTime       = -1f;
    private Color           _imageColor;
    private bool            _bipedCenter;
    private bool            _bipedMove;
    private float           _delayTime;
    private float           _playTime;

    private ActorAnimation  _unitAnimation;

    public void InitGhost(GameObject pawnGo)
    {
        _actorGo = pawnGo;

        CharacterController controller = gameObject.GetComponent<CharacterController>();
        if (controller)
        {
            Destroy(controller);
        }

        ActorController actorController = gameObject.GetComponent<ActorController>();
        if (actorController != null)
        {
            Destroy(actorController);
        }

        ActorShadow actorShadow = gameObject.GetComponentInChildren<ActorShadow>();
        if (actorShadow)
        {
            Destroy(actorShadow);
        }

        if (_ghostShader == null)
        {
            _ghostShader = GameResource.GetMaterialShader(GHOST_SHADER_NAME);
        }

        _renderers = GameUtility.GetComponentsInChildrenEx<SkinnedMeshRenderer>(gameObject.transform);
        for (int i = 0; i < _renderers.Count; ++i)
        {
            for (int j = 0; j < _renderers[i].materials.Length; ++j)
            {
                // Renderer.materials gives this renderer its own material instances, so the shader
                // swap does not reach the prefab's shared materials.
                _renderers[i].materials[j].shader = _ghostShader;
            }
        }

        gameObject.SetActive(false);
    }

    public void SetGhostData(string aniName, bool bipedCenter, bool bipedMove, int aniFrame, int playFrame, Color imageColor, float intensity, float lifeTime)
    {
        _aniName    = aniName;
        _aniFrame   = aniFrame;
        _playFrame  = playFrame;
        _intensity  = intensity;
        _lifeTime   = lifeTime;
        _imageColor = imageColor;
        _bipedCenter = bipedCenter;
        _bipedMove = bipedMove;

        gameObject.SetActive(true);
        // _actorGo and _renderers come from InitGhost, so it must have run before this call.
        gameObject.transform.position = _actorGo.transform.position;
        gameObject.transform.rotation = _actorGo.transform.rotation;

        for (int i = 0; i < _renderers.Count; ++i)
        {
            for (int j = 0; j < _renderers[i].materials.Length; ++j)
            {
                _renderers[i].materials[j].SetColor("_RimLightColor", _imageColor);
                _renderers[i].materials[j].SetFloat("_RimLightRangeShift", _intensity);
                _renderers[i].materials[j].SetFloat("_RimLightRangeBase", 0f);
            }
        }

        // The 0.1 second delay holds full intensity before the fade starts.
        _delayTime  = 0.1f;
        _playTime   = lifeTime;

        if (_unitAnimation == null)
        {
            Animation animation = gameObject.GetComponentInChildren<Animation>();
            if (animation != null)
            {
                _unitAnimation = animation.gameObject.GetComponent<ActorAnimation>();
                if (_unitAnimation == null)
                {
                    _unitAnimation = animation.gameObject.AddComponent<ActorAnimation>();
                }
            }
        }

        // Plays from aniFrame to aniFrame + playFrame; _unitAnimation is only set when an
        // Animation component exists among the children.
        _unitAnimation.Play(_aniName, _aniFrame, _aniFrame + _playFrame, _bipedCenter, _bipedMove, false, 1f, 0f, 0f);
    }

    private void Update()
    {
        if (_delayTime > 0f)
        {
            _delayTime -= Time.deltaTime;
            return;
        }

        // With a lifetime of zero or less nothing fades and the object stays active until
        // something else hides it.
        if (_playTime > 0f)
        {
            for (int i = 0; i < _renderers.Count; ++i)
            {
                for (int j = 0; j < _renderers[i].materials.Length; ++j)
                {
                    // The shift falls linearly with the time left: lifeTime 1 and intensity 2 give
                    // a shift of 1 when half the time remains.
                    _renderers[i].materials[j].SetFloat("_RimLightRangeShift", _playTime / _lifeTime * _intensity);
                }
            }

            // Time runs at 0.7 speed, so a lifeTime of 1 lasts about 1.43 real seconds, and the
            // animation is stepped by the same slowed delta.
            float deltaTime = Time.deltaTime * 0.7f;
            _playTime -= deltaTime;
            if (_playTime <= 0f)
            {
                gameObject.SetActive(false);
            }
            else
            {
                _unitAnimation.OnMove(deltaTime);
            }
        }
    }
}
