using UnityEngine;

/// <summary>
/// Inspector switches on the GameManager object: where bundles come from and which resource kinds
/// are read from bundles.
/// </summary>
public class AssetBundleSetup : MonoBehaviour
{
    public GameManager.AssetBundleServer m_ServerAndroid = GameManager.AssetBundleServer.NOT_USING;
    public bool m_Data;
    public bool m_Map;
    public bool m_Equip;
    public bool m_Monster;
    public bool m_Ui;
    public bool m_FX;
    public bool m_Sound;
    public bool m_Font;
    public bool m_ForceDownload;
}
