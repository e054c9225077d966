using UnityEngine;

/// <summary>
/// Path helpers for resources, bones and the document folder.
/// </summary>
public static class PathUtility
{
    /// <summary>
    /// Folder of the playable character actors; ends with '/', so it can be joined by Format or
    /// Path.Combine.
    /// </summary>
    public const string ACTOR_PATH_NAME = "Units/Army/";

    /// <summary>
    /// The last part of a path or URL without its extension: "UI/M4_UI/StageInfo/Chapter1" gives
    /// "Chapter1", "http://h/a/ui.unity3d" gives "ui".
    /// </summary>
    public static string GetObjectName(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return string.Empty;
        }

        int slash = path.LastIndexOfAny(new char[] { '/', '\\' });
        string name = slash >= 0 ? path.Substring(slash + 1) : path;
        int dot = name.LastIndexOf('.');
        if (dot > 0)
        {
            name = name.Substring(0, dot);
        }
        return name;
    }

    /// <summary>
    /// The transform at that path under root (as Transform.Find), else the first of that name anywhere
    /// under root (root included), depth first; null when absent.
    /// </summary>
    public static Transform FindPath(Transform root, string name)
    {
        if (root == null)
        {
            return null;
        }
        Transform atPath = root.Find(name);
        if (atPath != null)
        {
            return atPath;
        }
        return FindByName(root, name);
    }

    private static Transform FindByName(Transform root, string name)
    {
        if (root.name == name)
        {
            return root;
        }
        for (int i = 0; i < root.childCount; ++i)
        {
            Transform found = FindByName(root.GetChild(i), name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// A path under the app's document (persistent data) folder; subPath starts with '/'.
    /// </summary>
    public static string GetDocumentPath(string subPath)
    {
        return Application.persistentDataPath + subPath;
    }
}
