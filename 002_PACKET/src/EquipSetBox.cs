/*
 * Holds a centered, scrollable grid of equipment set views, one for each possible set slot in the
 * game setup table. Awake creates all slots once. SetEquipSetBoxList shows only as many as the
 * chosen character has, fills them and centers one. When scrolling stops, OnEquipSetScrollStop
 * writes the centered slot's index back as the selected character's chosen set.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipSetBox : MonoBehaviour
{
    public UICenterOnChild centerOnChild
    {
        get
        {
            return _centerOnChild;
        }
    }

    private UIGrid _grid;
    private UICenterOnChild _centerOnChild;

    private List<GameObject> _equipSetBoxList;
    private GameObject _equipSetPrefab;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void Awake()
    {
        if (null == _grid)
        {
            _grid = transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
        }
        if (null == _equipSetPrefab)
        {
            _equipSetPrefab = jRes.LoadData<GameObject>("UI/M4_UI/EquipSet");
        }
        if (_centerOnChild == null)
        {
            _centerOnChild = transform.Find("Scroll View/Grid").GetComponent<UICenterOnChild>();
        }

        if (null == _equipSetBoxList)
        {
            // The slot count comes from the setup table, so a character with more sets than this
            // has nowhere to show the extra ones.
            int maxEquipSetBox = TableManager.instance.GetTable<GameSetupTable>().MaxCharacterEquipItemSet;

            _equipSetBoxList = new List<GameObject>();
            for (int i = 0; i < maxEquipSetBox; ++i)
            {
                GameObject obj = NGUITools.AddChild(_grid.gameObject, jRes.LoadData<GameObject>("UI/M4_UI/EquipSet"));
                // The index is stored as the object name so OnEquipSetScrollStop can parse it
                // back; renaming these objects breaks that.
                obj.name = i.ToString();
                _equipSetBoxList.Add(obj);
            }
        }
    }

    public void SetEquipSetBoxList(CharacterKeyType guid, int index = 0)
    {
        GameObject centeredObject = null;
        CharacterData data = GameManager.instance.playerData.GetCharacterData(guid);
        for (int i = 0; i < _equipSetBoxList.Count; ++i)
        {
            // Slots beyond the character's set count are hidden; the set count must not exceed the
            // number of slots created in Awake.
            _equipSetBoxList[i].SetActive(i < data.equipItemSetData.Count);
        }
        for (int i = 0; i < data.equipItemSetData.Count; ++i)
        {
            EquipSet equipSet = _equipSetBoxList[i].GetComponent<EquipSet>();
            equipSet.SetData(data, i);

            // index must be below the set count; otherwise centeredObject stays null and the
            // CenterOn call below has no target.
            if (i == index)
            {
                centeredObject = _equipSetBoxList[i];
            }
        }
        // Repositioning first lays out the slots that were just shown or hidden, so centering uses
        // their updated positions.
        _grid.Reposition();
        _centerOnChild.CenterOn(centeredObject.transform);
    }

    public void ChangeDisplayType(IconDisplayType type)
    {
        for (int i = 0; i < _equipSetBoxList.Count; ++i)
        {
            EquipSet equipSet = _equipSetBoxList[i].GetComponent<EquipSet>();
            equipSet.ChangeDisplayType(type);
        }
    }

    public void OnEquipSetScrollStop()
    {
        GameObject centeredObj = _centerOnChild.centeredObject;

        CharacterData selectedCharacterData = GameManager.instance.playerData.GetSelectedCharacterData();
        // Writes to the currently selected character, not to the guid last passed to
        // SetEquipSetBoxList.
        selectedCharacterData.selectEquipItemSetIndex = int.Parse(centeredObj.name);
    }
}
