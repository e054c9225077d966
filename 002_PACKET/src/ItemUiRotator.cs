/*
 * Spins an item display each frame at degreePerSecond while rotate is set. Start picks the
 * transform to turn, either this one or its first child. In axis mode, Start takes as the spin
 * axis whichever of a nested mesh's forward, right or up vectors is closest to vertical. Otherwise
 * it turns around the local y axis. Either way the turn begins at startRotation degrees.
 */
using UnityEngine;

public class ItemUiRotator : MonoBehaviour
{
	public bool rotate = true;
	public float degreePerSecond = 7.5f;
	public bool useRootRotation;

    private Transform _itemUi;
	public bool useAxisRotation = false;
	public float startRotation = 0;
    private Vector3 _axis;
    private float _angle;


	// Use this for initialization
	void Start () {
        if (useRootRotation)
        {
            _itemUi = transform;
        }
        else
        {
            _itemUi = transform.GetChild(0);
        }
		
		if( useAxisRotation )
		{
			Transform itemTransform = (transform.GetChild(0) as Transform);
			Transform innerItem = (itemTransform.GetChild(0) as Transform);
			Transform itemMesh = (innerItem.GetChild(0) as Transform);
			
			Vector3 f = itemMesh.forward;
            Vector3 r = itemMesh.right;
			Vector3 u = itemMesh.up;
			
			// y값이 큰 평면축
			_axis = f;
			// Ties keep the earlier candidate. For example, f.y = 0.2, r.y = -0.9 and u.y = 0.3
			// picks r, because |-0.9| is the largest.
			if(Mathf.Abs(r.y) > Mathf.Abs(_axis.y))
				_axis = r;
			if(Mathf.Abs(u.y) > Mathf.Abs(_axis.y))
				_axis = u;
			
			_angle = startRotation;
		}
		else
		{
	        _itemUi.Rotate(0, startRotation, 0, Space.Self);
		}
    }
	
	// Update is called once per frame
	void Update () {
		if( rotate )
		{
			if(useAxisRotation)
			{
				// The angle is applied before it is advanced, so the first frame shows exactly
				// startRotation. This replaces the whole local rotation.
				_itemUi.localRotation = Quaternion.AngleAxis(_angle, _axis);
				_angle += Time.deltaTime * degreePerSecond;
			}
			else
			{
				Vector3 euler = _itemUi.localRotation.eulerAngles;
		        euler.y += Time.deltaTime * degreePerSecond;
		        _itemUi.localRotation = Quaternion.Euler(euler);
			}
		}
	}
}
