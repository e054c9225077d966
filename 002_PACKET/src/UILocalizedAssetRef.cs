/*
 * A serialized list that pairs each resource key with an atlas field and a material field, kept on
 * a MonoBehaviour.
 */
using UnityEngine;

[System.Serializable]
public class DataLocalizedAsset
{
    public string m_ResourceNameKey;
    public UIAtlas m_AtlasObject;
    public Material m_MaterialObject;
}


public class UILocalizedAssetRef : MonoBehaviour
{
    [Header("언어별로 별도의 프리팹으로 UI 리소스를 링크 해두고 사용한다.")]
    [SerializeField]
    public DataLocalizedAsset[] m_List;
}
