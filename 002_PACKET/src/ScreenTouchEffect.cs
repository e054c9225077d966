/*
 * Spawns particle effects under the scene object named Screen2D in answer to touches. Each press
 * gets a burst, and dragging past a minimum distance draws a trail: a lead effect chased by
 * followers. A loader effect can also be shown on request. Initialize prepares the four prefabs,
 * and SetResolutionFactor fills the static ratios that ConvertPosition uses to turn screen
 * positions into Screen2D local positions, then sets isReady. On release or disable, a coroutine
 * lets the trail settle and then destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenTouchEffect : MonoBehaviour {
    // Public

    public static ScreenTouchEffect Instance
    {
        get {
            return s_instance;
        }
    }

    /// <summary>
    /// Read only when a trail is created, so a change takes effect from the next drag.
    /// </summary>
    public int followerCount = 5;
    public bool IsEnabled = true;


    // Private
    private const float moveSpeed = 10f;
    /// <summary>
    /// These statics stay 0 until SetResolutionFactor runs; with zero ratios, ConvertPosition maps
    /// every point to the same position.
    /// </summary>
    private static float _screenOffsetX = 0f;
    private static float _screenOffsetY = 0f;
    private static float _widthRatio = 0f;
    private static float _heightRatio = 0f;

    private static ScreenTouchEffect s_instance = null;

    private Transform _screen2dTransform = null;
	private bool isReady = false;
    private GameObject _touchResource = null;
    private GameObject _loaderResource = null;
    private GameObject _moveResource = null;
    private GameObject _movesubResource = null;
    private Transform _loaderTransform = null;
    private Transform _moveTransform = null;
    private Transform[] _moveFollowers = null;
    private float _moveDistanceMin = 0f;
    private Vector3 _pressedPosition = Vector3.zero;
    /// <summary>
    /// Update keeps this list at no more than one entry, the latest touch position of the current
    /// drag.
    /// </summary>
    private List<Vector3> _movePath = new List<Vector3>();

    private GameObject _lastTouchEffect = null;

    void Awake() {
        // FindObjectOfType returns the first active ScreenTouchEffect in the loaded scenes, which
        // need not be this component; the object is then kept across scene loads.
        s_instance = FindObjectOfType(typeof(ScreenTouchEffect)) as ScreenTouchEffect;
        DontDestroyOnLoad(gameObject);
    }
	
	public void StopLastTouchEffect(){
		if( _lastTouchEffect != null ){
			_lastTouchEffect.SetActive(false);
			Destroy(_lastTouchEffect); 
			_lastTouchEffect= null;
		}
	}
    /// <summary>
    /// Resolved in Initialize. NameToLayer returns -1 if no layer is named
    /// "UI".
    /// </summary>
    private static int LAYER_UI = -1;
    
    void Update () {
        // While disabled, any active trail is released and no input is read.
        if (!IsEnabled) {
            if (null != _moveTransform) {
                StopMoveEffect();
            }
            return;
        }

        // GameObject.Find is retried every frame until Screen2D exists, and the result is cached
        // after that.
        if (null == _screen2dTransform) {
            GameObject screen2dObj = GameObject.Find("Screen2D");
            if (null != screen2dObj) {
                _screen2dTransform = screen2dObj.transform;
            } else {
                return;
            }
        }

		// Past this point Update instantiates the prefabs loaded by Initialize, so Initialize must
		// have run before SetResolutionFactor sets this flag.
		if(isReady == false) {
			return;
		}

        if (StaticFunction.TouchDown()) {
            _pressedPosition = StaticFunction.TouchPosition();

            Transform effect = Instantiate(_touchResource).transform;
            effect.parent = _screen2dTransform;
            effect.localScale = Vector3.one;
            effect.localPosition = ConvertPosition(_pressedPosition);
            effect.gameObject.AddComponent<DelayDestroy>().Delay(1f);
            effect.gameObject.AddComponent<ParticleRealTimeUpdater>();
			_lastTouchEffect = effect.gameObject;
        } else if (StaticFunction.TouchUp()) {
            if (null != _moveTransform) {
                StopMoveEffect();
            }
        } else if (0 < Input.touchCount) {
            Vector3 currentPosition = StaticFunction.TouchPosition();
            if (_moveDistanceMin < Vector3.Distance(_pressedPosition, currentPosition)) {
                Vector3 originalPosition = ConvertPosition(_pressedPosition);

                // On the first frame past the threshold, the lead and followerCount followers are
                // created at the converted press point and the path is emptied.
                if (null == _moveTransform) {
                    _moveTransform = Instantiate(_moveResource).transform;
                    _moveTransform.parent = _screen2dTransform;
                    _moveTransform.localScale = Vector3.one;
                    _moveTransform.localPosition = originalPosition;
                    _moveTransform.gameObject.AddComponent<ParticleRealTimeUpdater>();

                    _moveFollowers = new Transform[followerCount];
                    for (int i = 0; i < _moveFollowers.Length; ++i) {
                        Transform follower = Instantiate(_movesubResource).transform;
                        follower.parent = _screen2dTransform;
                        follower.localScale = Vector3.one;
                        follower.localPosition = originalPosition;
                        follower.gameObject.AddComponent<ParticleRealTimeUpdater>();

                        _moveFollowers[i] = follower;
                    }

                    _movePath.Clear();
                } else {
                    // Removing the old entry before adding keeps a single point, so _movePath[0]
                    // is this frame's touch position and the lead jumps straight to it.
                    if (0 < _movePath.Count) {
                        _movePath.RemoveAt(0);
                    }
                    _movePath.Add(currentPosition);

                    Vector3 converted = ConvertPosition(_movePath[0]);
                    _moveTransform.localPosition = converted;

                    if (null != _moveFollowers) {
                        for (int i = 0; i < _moveFollowers.Length; ++i) {
                            // Each follower closes a fraction deltaTime*(moveSpeed - i) of its gap
                            // to the one ahead, and the first one chases the lead. At 60 fps
                            // follower 0 covers about 17% of its gap per frame and follower 4
                            // about 10%, so later followers lag more and the chain forms a tail.
                            _moveFollowers[i].localPosition += ((0 == i ? converted : _moveFollowers[i - 1].localPosition) - _moveFollowers[i].localPosition) * (Time.deltaTime * (moveSpeed - i));
                        }
                    }
                }
            }
        }
	}

    // Setup Resources
    public IEnumerator Initialize() {
        // All the work happens before the coroutine finishes its first step. Layer and render
        // queue are set on the loaded prefabs themselves, so every instance made from them
        // inherits both.
        _touchResource = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/FX_Screen_touch");
        _loaderResource = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/FX_Screen_touchloader");
        _moveResource = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/FX_Screen_touchmove");
        _movesubResource = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/FX_Screen_touchmove_sub");

        // Change Layer.
        LAYER_UI = LayerMask.NameToLayer("UI");
        StaticFunction.SetLayerRecursively(_touchResource, LAYER_UI);
        StaticFunction.SetLayerRecursively(_loaderResource, LAYER_UI);
        StaticFunction.SetLayerRecursively(_moveResource, LAYER_UI);
        StaticFunction.SetLayerRecursively(_movesubResource, LAYER_UI);

        int renderQ = 3100;

        StaticFunction.SetRenderQueue(_touchResource, renderQ);
        StaticFunction.SetRenderQueue(_loaderResource, renderQ);
        StaticFunction.SetRenderQueue(_moveResource, renderQ);
        StaticFunction.SetRenderQueue(_movesubResource, renderQ);

        yield break;
    }

    /// <summary>
    /// The ratios are computed only here, so a later change in screen or UI root size needs another
    /// call.
    /// </summary>
    public void SetResolutionFactor() {
        float viewPortHeight = LetterBox.instance.viewportRect.height;
        _widthRatio = (float)RotationManager.Instance.uirootWidth / Screen.width;
        // The height ratio divides by the letterboxed part of the screen: uirootHeight 720,
        // Screen.height 1080 and viewport height 0.9 give 720/972, about 0.74.
        _heightRatio = RotationManager.Instance.uirootHeight / (Screen.height * viewPortHeight/* viewport factor */);

        // The offsets are minus half the UI size, so screen pixel 0 maps to the left or bottom
        // edge and the screen centre maps to 0.
        _screenOffsetX = -(Screen.width * _widthRatio * 0.5f);
        _screenOffsetY = -(Screen.height * _heightRatio * 0.5f);

        // The ternary picks the more negative offset, which is the larger half-size: offsets -640
        // and -360 give 0.05 × 640 = 32.
        _moveDistanceMin = Mathf.Abs((0.05f) * (_screenOffsetX > _screenOffsetY ? _screenOffsetY : _screenOffsetX));

        isReady = true;
    }

    /// <summary>
    /// Example: with uirootWidth 1280 on a 1920-wide screen, the ratio is 2/3 and the offset -640,
    /// so touch x 960 becomes 0. Z is fixed at -300 for every effect.
    /// </summary>
    public static Vector3 ConvertPosition(Vector3 origin) {
        origin.x = origin.x * _widthRatio + _screenOffsetX;
        origin.y = origin.y * _heightRatio + _screenOffsetY;

        origin.z = -300f;

        return origin;
    }

    // Loader Effect
    public void ShowLoaderEffect(Vector3 position, float waitToHideTime) {
        if (null != _loaderTransform) {
            HideLoaderEffect();
        }

        _loaderTransform = Instantiate(_loaderResource).transform;
        _loaderTransform.parent = _screen2dTransform;
        _loaderTransform.localScale = Vector3.one;
        // Unlike the other effects, the loader is placed by world position, so callers pass a
        // world-space point.
        _loaderTransform.position = position;
        StartCoroutine(CrtWaitForHideLoaderEffect(_loaderTransform, waitToHideTime));
    }

    public bool IsShowLoaderEffect()
    {
        return (null != _loaderTransform);
    }

    public void HideLoaderEffect() {
        if (null != _loaderTransform) {
            ParticleSystem part = _loaderTransform.gameObject.GetComponent<ParticleSystem>();
            if (null != part) {
                // Looping is turned off and playback tripled so running particles finish quickly.
                // The object then gets a one-second DelayDestroy, and the field is cleared at
                // once, so IsShowLoaderEffect turns false immediately.
                part.loop = false;
                part.playbackSpeed = 3f;
            }
            ParticleSystem[] particles = _loaderTransform.gameObject.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < particles.Length; ++i) {
                particles[i].loop = false;
                particles[i].playbackSpeed = 3f;
            }
            _loaderTransform.gameObject.AddComponent<DelayDestroy>().Delay(1f);
            _loaderTransform = null;
        }
    }

    private IEnumerator CrtWaitForHideLoaderEffect(Transform transform, float waitTime) {
        yield return new WaitForSeconds(waitTime);

        // The identity check keeps an older timer from hiding a loader shown later: if a second
        // loader replaced the first, the first timer finds a different transform and does nothing.
        if (_loaderTransform == transform) {
            HideLoaderEffect();
        }
    }

    // Move Effect
    private void StopMoveEffect() {
        if (null != _moveTransform) {
            // The coroutine holds its own references to the lead, the followers array and the
            // path, and _moveTransform is cleared so the next drag builds a new trail.
            StartCoroutine(CrtFollowMoveTransform(_moveTransform, _moveFollowers, _movePath, 2.5f));
            _moveTransform = null;
        }
    }

    private IEnumerator CrtFollowMoveTransform(Transform move, Transform[] followers, List<Vector3> path, float destroyDelaySecond) {
        // Looping is stopped on the lead and on every follower, so no new cycles start while the
        // trail settles before it is destroyed.
        ParticleSystem part = move.gameObject.GetComponent<ParticleSystem>();
        if (null != part) {
            part.loop = false;
        }
        ParticleSystem[] particles = move.gameObject.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; ++i) {
            particles[i].loop = false;
        }

        for (int i = 0; i < followers.Length; ++i) {
            part = followers[i].gameObject.GetComponent<ParticleSystem>();
            if (null != part) {
                part.loop = false;
            }
            particles = followers[i].gameObject.GetComponentsInChildren<ParticleSystem>();
            for (int j = 0; j < particles.Length; ++j) {
                particles[j].loop = false;
            }
        }

        // The path is copied because the shared _movePath is cleared when the next trail is
        // created.
        List<Vector3> copiedPath = new List<Vector3>(path);

        while (1 < copiedPath.Count) {
            float deltaTime = Time.deltaTime;
            Vector3 converted = ConvertPosition(copiedPath[0]);
            if (null != move) {
                move.localPosition = converted;
            }
            for (int i = 0; i < followers.Length; ++i) {
                if (null != followers[i]) {
                    followers[i].localPosition += ((0 == i ? converted : followers[i - 1].localPosition) - followers[i].localPosition) * (deltaTime * (moveSpeed - i));
                }
            }
            copiedPath.RemoveAt(0);
            yield return null;
        }

        // If a point is left, the lead is held there for destroyDelaySecond (2.5 from
        // StopMoveEffect) while the followers keep closing in. With an empty path, the trail is
        // destroyed straight away.
        if (0 < copiedPath.Count) {
            float delta = 0f;
            Vector3 lastPath = ConvertPosition(copiedPath[0]);
            while (delta < destroyDelaySecond) {
                float deltaTime = Time.deltaTime;
                if (null != move) {
                    move.localPosition = lastPath;
                }
                for (int i = 0; i < followers.Length; ++i) {
                    if (null != followers[i]) {
                        followers[i].localPosition += ((0 == i ? lastPath : followers[i - 1].localPosition) - followers[i].localPosition) * (deltaTime * (moveSpeed - i));
                    }
                }
                delta += deltaTime;
                yield return null;
            }
        }

        if (null != move) {
            Destroy(move.gameObject);
        }
        for (int i = 0; i < followers.Length; ++i) {
            if (null != followers[i]) {
                Destroy(followers[i].gameObject);
            }
        }
        followers = null;
    }
}
