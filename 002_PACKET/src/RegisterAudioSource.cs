using UnityEngine;

/// <summary>
/// A sound source placed in a prefab (mostly UI). When enabled it asks SoundManager to play; the
/// manager refuses a clip that another registered source started moments ago, so stacked UI
/// sounds do not add up. Its volume follows the global BGM or SFX volume.
/// </summary>
public class RegisterAudioSource : MonoBehaviour
{
	public bool useBgmVolumn = false;

	private AudioSource _audioSource = null;
	private float _baseVolume = 1f;

	private AudioSource audioSource
	{
		get
		{
			if (null == _audioSource)
			{
				_audioSource = GetComponent<AudioSource>();
				if (null != _audioSource)
					_baseVolume = _audioSource.volume;
			}
			return _audioSource;
		}
	}

	public string GetAudioClipName()
	{
		if (null == audioSource || null == audioSource.clip)
			return string.Empty;
		return audioSource.clip.name;
	}

	/// <summary>
	/// Sets the source's volume to its own volume times the global BGM or SFX volume.
	/// </summary>
	public void ApplyVolumeGlobal()
	{
		if (null == audioSource || null == SoundManager.instance)
			return;

		float global = useBgmVolumn ? SoundManager.instance.volumeGlobalBgm : SoundManager.instance.volumeGlobalSfx;
		audioSource.volume = _baseVolume * global;
	}

	/// <summary>
	/// Turns the source on and plays it, or turns it off.
	/// </summary>
	public void EnableAudioSource(bool enable)
	{
		if (null == audioSource)
			return;

		audioSource.enabled = enable;
		if (enable)
		{
			ApplyVolumeGlobal();
			audioSource.Play();
		}
		else
		{
			audioSource.Stop();
		}
	}

	void OnEnable()
	{
		if (null != SoundManager.instance)
			SoundManager.instance.Register(this);
	}

	void OnDisable()
	{
		if (null != SoundManager.instance)
			SoundManager.instance.Unregister(this);
	}
}
