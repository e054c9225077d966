/*
 * Forwards a click on this object to a list of BoxColliders. Start switches those colliders off,
 * so only this object receives NGUI's OnClick. The mouse position is converted to a world point
 * through the UI-layer camera and tested against each target's box in x and y. Every target that
 * contains the point is handled: a UIInput target is selected and sent OnPress, and any other
 * target is sent OnClick.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnClickSender : MonoBehaviour
{
    public List<BoxCollider> m_Targets = null;

    void Awake ()
    {

    }

	// Use this for initialization
	void Start () 
    {
        if( m_Targets != null )
        {
            for( int i = 0; i < m_Targets.Count; ++i )
            {
                BoxCollider boxCollider = m_Targets[i];
                boxCollider.enabled = false;
            }
        }
	}

    private void OnClick()
    {
        if( m_Targets != null )
        {       
            Camera worldCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("UI"));
            if( worldCamera != null )
            {
                Vector3 worldPosition = worldCamera.ScreenToWorldPoint(Input.mousePosition);
                
                for( int i = 0; i < m_Targets.Count; ++i )
                {
                    BoxCollider boxCollider = m_Targets[i];

                    // 충돌 될려면 boxCollider의 범위 안에 마우스 포인터가 들어가야 함.
                    Vector3 hSize = boxCollider.size * 0.5f;
                    // Only the two transformed corners are compared, and z is ignored. The test
                    // therefore expects boxes that are not rotated in the x-y plane; with
                    // rotation, min can exceed max on an axis.
                    Vector3 min = boxCollider.transform.TransformPoint(boxCollider.center - hSize);
                    Vector3 max = boxCollider.transform.TransformPoint(boxCollider.center + hSize);

                    if( min.x <= worldPosition.x && max.x >= worldPosition.x &&
                        min.y <= worldPosition.y && max.y >= worldPosition.y )
                    {
                        UIInput input = boxCollider.GetComponent<UIInput>();
                        if( input != null )
                        {
                            input.isSelected = true;
                            boxCollider.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                        }
                        else
                        {
                            boxCollider.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                        }
                    }                    
                }
            }            
        }        
    }
}
