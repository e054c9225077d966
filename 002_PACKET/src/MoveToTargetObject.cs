// UI 카메라의 위치를 특정 대상의 위치로 보낸다
using UnityEngine;

public class MoveToTargetObject : MonoBehaviour
{
    [Header("목표 대상의 Hierachy 경로 입력")]
    public string m_TargetPath = null;

    private GameObject m_TargetObject = null;   // 목표 대상물    
    private string m_LastTargetPath = string.Empty;

    void Awake()
    {
        FindTarget();
    }

    void Start()
    {

    }

    /// <summary>
    /// Looks the target up with GameObject.Find only when the path differs from the last one
    /// searched. An empty path leaves any earlier target in place. Awake is the only caller, so the
    /// lookup happens once.
    /// </summary>
    private void FindTarget()
    {
        if (string.IsNullOrEmpty(m_TargetPath))
        {
            return;
        }
        
        if (m_TargetPath != m_LastTargetPath)
        {
            m_TargetObject = GameObject.Find(m_TargetPath);
            m_LastTargetPath = m_TargetPath;
        }
    }

    void Update()
    {
        // 위치 업데이트
        if (m_TargetObject != null)
        {
            Vector3 newPosition = m_TargetObject.transform.position;
            // Keeps this object's own z, so only x and y follow the target.
            newPosition.z = transform.position.z;

            transform.position = newPosition;
        }
    }
}
