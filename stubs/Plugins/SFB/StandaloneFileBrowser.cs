// Stand-in for UnityStandaloneFileBrowser (SFB): there is no desktop file dialog here, so every dialog comes back as cancelled (no file chosen).
namespace SFB
{
    public static class StandaloneFileBrowser
    {
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            UnityEngine.Debug.Log("StandaloneFileBrowser: no file dialog available, \"" + title + "\" cancelled");
            return new string[0];
        }
    }
}
