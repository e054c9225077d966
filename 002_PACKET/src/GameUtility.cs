using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared helpers: ground-plane math, frame windows of actions, hierarchy searches, easing, touch
/// lock, scene preparation and the asset-bundle lists that missions and chapters need.
/// </summary>
public static class GameUtility
{
    private static bool _lockTouch = false;

    #region ground plane (XZ) and screen plane (XY) math

    public static float DistanceXZ(Vector3 a, Vector3 b)
    {
        float dx = a.x - b.x;
        float dz = a.z - b.z;
        return Mathf.Sqrt(dx * dx + dz * dz);
    }

    /// <summary>
    /// The unit direction from 'from' towards 'to' on the ground (y is 0); zero on the same spot.
    /// </summary>
    public static Vector3 DirectionXZ(Vector3 to, Vector3 from)
    {
        Vector3 dir = new Vector3(to.x - from.x, 0f, to.z - from.z);
        return dir.normalized;
    }

    /// <summary>
    /// The signed angle in degrees from 'from' to 'to' seen from above, positive clockwise, so
    /// Quaternion.Euler(0, AngleXZ(a, b), 0) turns a onto b.
    /// </summary>
    public static float AngleXZ(Vector3 from, Vector3 to)
    {
        float cross = from.z * to.x - from.x * to.z;
        float dot = from.x * to.x + from.z * to.z;
        return Mathf.Atan2(cross, dot) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// The signed angle in degrees from 'from' to 'to' in the screen plane, positive
    /// counter-clockwise (as a z rotation).
    /// </summary>
    public static float AngleXY(Vector3 from, Vector3 to)
    {
        float cross = from.x * to.y - from.y * to.x;
        float dot = from.x * to.x + from.y * to.y;
        return Mathf.Atan2(cross, dot) * Mathf.Rad2Deg;
    }

    #endregion

    #region action frames

    /// <summary>
    /// True when 'frame' is reached in the step from 'prev' (exclusive) to 'curr' (inclusive). A
    /// step that wraps around (curr below prev, a looping clip) covers the end and the start.
    /// </summary>
    public static bool IsFramePass(int frame, int prev, int curr)
    {
        if (prev <= curr)
            return prev < frame && frame <= curr;
        return frame > prev || frame <= curr;
    }

    /// <summary>
    /// True when 'curr' lies within [start, end].
    /// </summary>
    public static bool IsFrameRange(int curr, int start, int end)
    {
        return start <= curr && curr <= end;
    }

    /// <summary>
    /// 1 when the step from 'prev' to 'curr' enters the range [frame, frameEnd], 2 when it leaves
    /// it, 0 otherwise (also when it jumps over the whole range).
    /// </summary>
    public static int IsFrameEnter(int frame, int frameEnd, int prev, int curr)
    {
        bool enter = IsFramePass(frame, prev, curr);
        bool leave = IsFramePass(frameEnd, prev, curr);

        if (enter && !leave)
            return 1;
        if (leave && !enter)
            return 2;
        return 0;
    }

    #endregion

    #region easing (t is the elapsed fraction, clamped to 0..1)

    public static float EaseInQuad(float start, float end, float t)
    {
        t = Mathf.Clamp01(t);
        return (end - start) * t * t + start;
    }

    public static float EaseOutQuad(float start, float end, float t)
    {
        t = Mathf.Clamp01(t);
        return -(end - start) * t * (t - 2f) + start;
    }

    public static float EaseInOutQuad(float start, float end, float t)
    {
        t = Mathf.Clamp01(t) * 2f;
        float change = end - start;
        if (t < 1f)
            return change * 0.5f * t * t + start;
        t -= 1f;
        return -change * 0.5f * (t * (t - 2f) - 1f) + start;
    }

    #endregion

    #region hierarchy

    /// <summary>
    /// Sets the layer on the object and everything under it.
    /// </summary>
    public static void ApplyLayer(GameObject go, string layerName)
    {
        if (go == null)
            return;

        int layer = LayerMask.NameToLayer(layerName);
        if (layer < 0)
        {
            GLog.Debug.LogError("GameUtility.ApplyLayer: unknown layer " + layerName);
            return;
        }
        ApplyLayer(go.transform, layer);
    }

    private static void ApplyLayer(Transform t, int layer)
    {
        t.gameObject.layer = layer;
        for (int i = 0; i < t.childCount; ++i)
            ApplyLayer(t.GetChild(i), layer);
    }

    // The component the object already has, if any.
    private static T FirstComponent<T>(Transform t) where T : Component
    {
        T[] found = t.GetComponents<T>();
        return found.Length > 0 ? found[0] : null;
    }

    /// <summary>
    /// Searches the transform and its parents, active or not; with none there, asks the transform itself.
    /// </summary>
    public static T GetComponentInParent<T>(Transform t) where T : Component
    {
        for (Transform cur = t; cur != null; cur = cur.parent)
        {
            T component = FirstComponent<T>(cur);
            if (component != null)
                return component;
        }
        return t != null ? t.GetComponent<T>() : null;
    }

    /// <summary>
    /// Depth-first search of the transform and its children, active or not.
    /// </summary>
    public static T GetComponentInChildren<T>(Transform t) where T : Component
    {
        if (t == null)
            return null;

        T found = FindInChildren<T>(t);
        return found != null ? found : t.GetComponent<T>();
    }

    private static T FindInChildren<T>(Transform t) where T : Component
    {
        T component = FirstComponent<T>(t);
        if (component != null)
            return component;

        for (int i = 0; i < t.childCount; ++i)
        {
            component = FindInChildren<T>(t.GetChild(i));
            if (component != null)
                return component;
        }
        return null;
    }

    /// <summary>
    /// The components on the transform and its active children (an inactive child is skipped with
    /// everything under it).
    /// </summary>
    public static List<T> GetComponentsInChildren<T>(Transform t) where T : Component
    {
        List<T> result = new List<T>();
        Collect(t, result, false);
        return result;
    }

    /// <summary>
    /// As GetComponentsInChildren, including inactive children.
    /// </summary>
    public static List<T> GetComponentsInChildrenEx<T>(this Transform t) where T : Component
    {
        List<T> result = new List<T>();
        Collect(t, result, true);
        return result;
    }

    private static void Collect<T>(Transform t, List<T> result, bool includeInactive) where T : Component
    {
        if (t == null)
            return;
        if (!includeInactive && !t.gameObject.activeSelf)
            return;

        result.AddRange(t.GetComponents<T>());
        for (int i = 0; i < t.childCount; ++i)
            Collect(t.GetChild(i), result, includeInactive);
    }

    /// <summary>
    /// Every renderer of a model, inactive parts included (used for hit flashes and fades).
    /// </summary>
    public static List<Renderer> GetRendererList(Transform t)
    {
        return GetComponentsInChildrenEx<Renderer>(t);
    }

    /// <summary>
    /// The renderers of the actor that was hit: the list its controller keeps, else those under
    /// the hit transform.
    /// </summary>
    public static List<Renderer> GetRendererList(ActorController controller, Transform hit)
    {
        if (controller != null && controller.skinnedMeshRendererList != null)
            return controller.skinnedMeshRendererList;
        return GetRendererList(hit);
    }

    /// <summary>
    /// The biped root of a character model ("Bip01" or "Bip001").
    /// </summary>
    public static Transform GetBiped(Transform t)
    {
        Transform found = FindDescendant(t, "Bip01");
        if (found == null)
            found = FindDescendant(t, "Bip001");
        return found;
    }

    /// <summary>
    /// The root-motion slot of a character model ("Slot_P" or "SlotP").
    /// </summary>
    public static Transform GetSlotP(Transform t)
    {
        Transform found = FindDescendant(t, "Slot_P");
        if (found == null)
            found = FindDescendant(t, "SlotP");
        return found;
    }

    private static Transform FindDescendant(Transform t, string name)
    {
        if (t == null)
            return null;

        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (child.name == name)
                return child;
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform found = FindDescendant(t.GetChild(i), name);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// The active objects of the scene that are on the layer.
    /// </summary>
    public static GameObject[] FindGameObjectsWithLayer(int layer)
    {
        List<GameObject> result = new List<GameObject>();
        GameObject[] all = Object.FindObjectsOfType<GameObject>();
        for (int i = 0; i < all.Length; ++i)
        {
            if (all[i].layer == layer)
                result.Add(all[i]);
        }
        return result.ToArray();
    }

    #endregion

    #region touch lock

    public static bool LockTouchState
    {
        get { return _lockTouch; }
    }

    /// <summary>
    /// While locked, the UI cameras take no touches and the back button is swallowed.
    /// </summary>
    public static void LockTouch(bool lockTouch)
    {
        _lockTouch = lockTouch;

        UICamera[] cameras = Object.FindObjectsOfType<UICamera>();
        for (int i = 0; i < cameras.Length; ++i)
            cameras[i].enabled = !lockTouch;
    }

    #endregion

    #region scene loading

    private const string LOADING_SCENE_NAME = "Loading";

    // The loading scene's screens under its UILoadingSelector, by LOAD_SCREEN_TYPE.
    private static readonly string[] LOADING_SCREEN_PATHS = { "UILoadingSelector/UILoading", "UILoadingSelector/UINestLoading", "UILoadingSelector/UIPvpLoading" };

    /// <summary>
    /// Run before a scene change: opens the loading scene with the screen of the type asked
    /// (UILoadingBase.Instance, kept until RemoveLoadingScene), frees unused assets and, if asked
    /// (and bundles are in use), unloads the asset bundles that are not kept.
    /// </summary>
    public static IEnumerator PrepareLoadingScene(bool unloadAssetBundle = false)
    {
        yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(LOADING_SCENE_NAME);
        GameObject.Find(LOADING_SCREEN_PATHS[(int)UILoadingSelector.loadScreenType]);
        UILoadingSelector.loadScreenType = UILoadingSelector.LOAD_SCREEN_TYPE.NORMAL;

        if (unloadAssetBundle && GameManager.IsUsingBundle())
            ABDownloader.Instance.UnloadAllAssetBundle(false);

        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    #endregion

    #region asset bundle lists

    /// <summary>
    /// The bundles the loading screens show from: tip and background images, the title logo and
    /// the loading effect.
    /// </summary>
    public static string[] GetBundleNamesForUILoading()
    {
        return new string[] { "ui_background.unity3d", "ui_textures_01.unity3d", "fx_ui.unity3d" };
    }

    /// <summary>
    /// Adds the bundles a mission needs. With a loading tool, each zone's sound and monsters are
    /// collected through it; without one, the zones' scenes and sounds.
    /// </summary>
    public static void GetAssetBundleListOfMission(int missionID, int monsterLevel, List<string> bundleList, UILoadingTool loading = null)
    {
        MissionInfo missionInfo = TableManager.instance.GetTable<QuestTable>().GetMissionInfo(missionID);
        if (missionInfo == null)
        {
            GLog.Debug.LogWarning("GameUtility.GetAssetBundleListOfMission: no mission " + missionID);
            return;
        }

        foreach (ZoneData zoneData in missionInfo.zoneDataList)
        {
            AddBundleOfAsset(bundleList, zoneData.sceneName);
            if (loading != null)
            {
                loading.GetAssetBundleName_ZoneData(zoneData, monsterLevel);
            }
            else
            {
                AddBundleOfAsset(bundleList, zoneData.bgm);
                AddBundleOfAsset(bundleList, zoneData.amb);
            }
        }

        if (loading != null)
        {
            foreach (string bundleName in loading.GetAssetBundleList())
                AddBundle(bundleList, bundleName);
        }
    }

    /// <summary>
    /// Adds the bundles of every mission of a main chapter, a frame at a time.
    /// </summary>
    public static IEnumerator GetAssetBundleListOfChapterAsync(int chapterID, List<string> bundleList)
    {
        QuestTable.ChapterData chapterData = TableManager.instance.GetTable<QuestTable>().GetMainChapterData(chapterID);
        if (chapterData == null)
            yield break;

        for (int i = 0; i < chapterData.questList.Count; ++i)
        {
            QuestInfo questInfo = chapterData.questList[i];
            GetAssetBundleListOfMission(questInfo.missionID, questInfo.monsterLevel, bundleList, null);
            yield return null;
        }
    }

    public static void GetAssetBundleListOfSingleQuest(int questID, List<string> bundleList)
    {
        QuestInfo questInfo = TableManager.instance.GetTable<QuestTable>().GetQuestInfo(questID);
        if (questInfo == null)
        {
            GLog.Debug.LogWarning("GameUtility.GetAssetBundleListOfSingleQuest: no quest " + questID);
            return;
        }
        GetAssetBundleListOfMission(questInfo.missionID, questInfo.monsterLevel, bundleList, null);
    }

    /// <summary>
    /// Adds every bundle the listed bundles depend on, and theirs in turn.
    /// </summary>
    public static void CollectAssetBundleDependencies(List<string> bundleList)
    {
        for (int i = 0; i < bundleList.Count; ++i)
        {
            string[] dependencies = ABDownloader.Instance.GetAssetBundleDependencies(bundleList[i]);
            if (dependencies == null)
                continue;
            for (int j = 0; j < dependencies.Length; ++j)
                AddBundle(bundleList, dependencies[j]);
        }
    }

    private static void AddBundleOfAsset(List<string> bundleList, string assetName)
    {
        if (string.IsNullOrEmpty(assetName))
            return;
        AddBundle(bundleList, ABDownloader.Instance.GetAssetBundleNameOfAsset(assetName));
    }

    private static void AddBundle(List<string> bundleList, string bundleName)
    {
        if (!string.IsNullOrEmpty(bundleName) && !bundleList.Contains(bundleName))
            bundleList.Add(bundleName);
    }

    #endregion
}
