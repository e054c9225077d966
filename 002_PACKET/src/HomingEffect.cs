/*
 * Steers an effect toward a moving target transform and destroys it on arrival. Init points it
 * along the start direction and sets speed and turn-rate limits; until then Update does nothing.
 * Each frame its speed and turn angle ease up toward those limits, it turns toward the target by
 * at most the current angle and moves forward. Within 1 unit it passes its position to the
 * callback and is destroyed.
 */
using UnityEngine;

//이펙트가 타겟위치로 유도해서 날아가도록 하는 스크립트
public class HomingEffect : MonoBehaviour
{
    bool _isInited;

    Transform   _targetTrans;

    float       _speedDamp;
    float       _accumulateSpeed;
    float       _maxSpeed;
    
    float       _angleDamp;
    float       _accumalateAngle;
    float       _maxAngle;

    Vector3     _upVector;
    
    System.Action<Vector3> _OnEffectFinished;

    public void Init(Transform target, Vector3 startPosition, Vector3 direction, float maxSpeed, float maxAngle, System.Action<Vector3> OnEffectFinished)
    {
        _targetTrans = target;
        transform.LookAt(startPosition + direction, -target.forward);
        transform.right = Vector3.Cross(direction, -target.forward);
        _upVector = direction;

        _maxSpeed = maxSpeed;
        _maxAngle = maxAngle;
        _OnEffectFinished = OnEffectFinished;

        _isInited = true;
    }

	// Update is called once per frame
	void Update ()
    {
        if (_isInited == false)
        {
            return;
        }

        _accumulateSpeed    = Mathf.SmoothDamp(_accumulateSpeed, _maxSpeed, ref _speedDamp, Time.deltaTime);
        _accumalateAngle    = Mathf.SmoothDampAngle(_accumalateAngle, _maxAngle, ref _angleDamp, Time.deltaTime);
                                
        // The accumulated angle is applied as a limit in degrees for each Update call.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(_targetTrans.position - transform.position, _upVector), _accumalateAngle);
        transform.position += transform.forward * _accumulateSpeed * Time.smoothDeltaTime;

        if (Vector3.Distance(transform.position, _targetTrans.position) < 1f)
        {
            // Cleared first, so no later Update moves the effect or calls the callback again
            // before it is destroyed.
            _isInited = false;
            if (_OnEffectFinished != null)
            {
                _OnEffectFinished(transform.position);
            }

            Destroy(gameObject);
        }
	}
}
