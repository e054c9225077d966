using UnityEngine;

/// <summary>
/// Asset bundle helpers.
/// </summary>
public static class ABUtil
{
    /// <summary>
    /// Folder name of the bundle build for the running platform, as used in patch URLs.
    /// </summary>
    public static string GetPlatformName()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.IPhonePlayer:
                return "iOS";
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:
                return "OSX";
            default:
                return "Windows";
        }
    }
}
