/*
 * Shows a zone map of up to 5 by 5 tiles and marks the current zone. Awake collects each tile that
 * exists and keys it by x*10+y. Init clears every tile's sprite name and, when a mission is in
 * progress, moves the CurPos marker onto the current zone's tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class Screen_Map : MonoBehaviour
{
    Transform m_TileMap;

    Transform _curPos;

    Dictionary<int, UISprite> _tiles = new Dictionary<int, UISprite>();

    void Awake()
    {
        m_TileMap = transform.Find("root/TileMap");
        m_TileMap.gameObject.SetActive(true);

        for (int y = 1; y <= 5; ++y)
        {
            for (int x = 1; x <= 5; ++x)
            {
                string path = string.Format("root/TileMap/Zone/Zone_{0}_{1}", x, y);
                Transform tile = transform.Find(path);
                if (tile != null)
                {
                    tile.gameObject.SetActive(true);
                    UISprite map = tile.GetComponent<UISprite>();
                    // Example: Zone_3_2 gets key 32; zone ids must follow this scheme, because
                    // Init indexes _tiles with them and a missing key throws KeyNotFoundException.
                    int index = (x * 10) + y ;
                    _tiles.Add(index, map);
                }
            }
        }
        _curPos = transform.Find("root/TileMap/Zone/CurPos");
    }

    public void Init()
    {
        // Reactivates the screen if it was hidden, before it is refreshed.
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        //타일 초기화
        foreach (var tile in _tiles)
            tile.Value.spriteName = string.Empty;

        MissionInfo info = GameManager.instance.questManager.processMissionInfo;
        // With no mission, the tiles stay cleared and the marker keeps its last position.
        if (info == null)
            return;

        //데이터에 해당하는 타일로 전환
        for (int i = 0; i < info.zoneDataList.Count; i++)
        {
            ZoneData data = info.zoneDataList[i];
            string fileName = string.Empty;
            _tiles[data.zoneId].spriteName = fileName;
        }

        ZoneData cur = GameManager.instance.questManager.currentZoneData;
        _curPos.transform.localPosition = _tiles[cur.zoneId].transform.localPosition;
    }
}
