/*
 * Picks which loading screen to show from a static type that is set before this object's Awake. It
 * turns on one of three screen objects, and for nest and PvP it also sets the tip category. The
 * type is reset to NORMAL afterwards, so a caller must set it again before each special load.
 */
using UnityEngine;

public class UILoadingSelector : MonoBehaviour
{
    public enum LOAD_SCREEN_TYPE
    {
        NORMAL,
        NEST,
        PVP,
    }

    public static LOAD_SCREEN_TYPE loadScreenType = LOAD_SCREEN_TYPE.NORMAL;
    public static LoadingTipTable.CATEGORY tipCategory;


    public GameObject uiLoading;
    public GameObject uiNestLoading;
    public GameObject uiPvpLoading;
    void Awake()
    {
        switch (loadScreenType)
        {
            case LOAD_SCREEN_TYPE.NORMAL:
                uiLoading.SetActive(true);
                break;
            case LOAD_SCREEN_TYPE.NEST:
                tipCategory = LoadingTipTable.CATEGORY.TOWN;
                uiNestLoading.SetActive(true);
                break;
            case LOAD_SCREEN_TYPE.PVP:
                tipCategory = LoadingTipTable.CATEGORY.TOWN;
                uiPvpLoading.SetActive(true);
                break;
        }
        loadScreenType = LOAD_SCREEN_TYPE.NORMAL;
    }

    public static LoadingTipTable.CATEGORY GetTipCategory()
    {
        return tipCategory;
    }
}
