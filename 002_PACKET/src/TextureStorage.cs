using UnityEngine;
using System.Collections.Generic;

// 텍스쳐 모어 두는 곳
// 세팅씬에서 prefab으로 구현
// WindowStackController 및 기타 코드를 통해 피해파악 등의 UI 텍스쳐 제공
public class TextureStorage : MonoBehaviour
{
    public List<Texture> textureList;
}
