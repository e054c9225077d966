/*
 * Holds designer-set lists of material assignments and applies one list, chosen by index. Each
 * entry targets a skinned mesh, else a mesh renderer, else every Renderer under a root object,
 * checked in that order. Only the first non-null target of an entry is changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshMaterialChanger : MonoBehaviour
{
    [System.Serializable]
	public class ChangeInfo
    {
        public SkinnedMeshRenderer  skinnedMesh;    // ※택일.
        public MeshRenderer meshRenderer;           // ※택일.
        public GameObject rendererRoot;             // ALL을 자식들의 renderer
        public Material material;
    }

    [System.Serializable]
	public class ChangeSet
    {
        public List<ChangeInfo> changeInfos;
    }
    

    public List<ChangeSet> _changeSet = null;


    public void ChangeMaterial(int set)
    {
        // Indices at or beyond Count are ignored. For example, with 2 sets, ChangeMaterial(2) does
        // nothing.
        if( set >= _changeSet.Count )
            return;


        ChangeSet tSet = _changeSet[set];
        List<ChangeInfo> list = tSet.changeInfos;
        for( int i = 0; i < list.Count; ++i )
        {
            if( list[i].skinnedMesh != null )
            {
                list[i].skinnedMesh.material = list[i].material;
            }
            else if( list[i].meshRenderer != null )
            {                
                list[i].meshRenderer.material = list[i].material;
            }
            else if( list[i].rendererRoot != null )
            {
                Renderer[] renderers = list[i].rendererRoot.GetComponentsInChildren<Renderer>();
                foreach( Renderer rend in renderers )
                {
                    rend.material = list[i].material;
                }
            }
        }
    }
}
