/*
 * Loads a voice clip by name from Resources, falling back to SOUND.unity3d under
 * persistentDataPath, and plays it once at full volume.
 */
using UnityEngine;

/// <summary>
/// Plays voice clips on the AudioSource passed to ActiveSoundVC, which is kept so that
/// StopSoundVC stops the last voice started.
/// </summary>
public class ScenarioScript_SoundVC : ScriptableObject
{
	static AudioClip clip;
	static private AudioSource source = null;
	/// <summary>
	/// Only stored and returned by the two accessors below.
	/// </summary>
	static string beforeName = "";
	
	public static string GetbeforeName()
		
	{
		return beforeName;
	}
	
	public static void SetbeforeName(string name)
		
	{
		beforeName = name;
	}
	void Start () {
	
	}
	
	void Update () {
	
	}
	//-------------------------------- 사운드 voice on ------------------------------------
	public static void ActiveSoundVC(string fileName, AudioSource source)
		
	{

        // Stops the previously stored source before replacing it, so a new voice cuts off the last
        // one even on another AudioSource.
        StopSoundVC();
        ScenarioScript_SoundVC.source = source;

		clip =  Resources.Load(fileName) as AudioClip;
		
		if (clip == null)
		{
			var assetBundle = AssetBundle.LoadFromFile(Application.persistentDataPath + "/SOUND.unity3d");
			if (assetBundle != null)
			{
				clip = assetBundle.LoadAsset<AudioClip>(fileName);
				// Unload(false) frees the bundle but keeps the loaded clip usable.
				assetBundle.Unload(false);
				
			}
		}
        // If no clip was found or source is null nothing plays, though source is still stored.
        if (null != clip && null != source)
		{
			source.clip = clip;
			source.loop = false;
			source.volume = 1.0f;
			source.Play();
		}


	}

	public static void StopSoundVC()
	{
        if (source != null)
        {
            if (source.isPlaying)
            {
                source.Stop();
            }
        }
	}



}
