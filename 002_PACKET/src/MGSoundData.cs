/// <summary>
/// A mini-game sound to play: the clip's name in MGSoundStorage, its volume and a delay in seconds.
/// </summary>
public class MGSoundData
{
	public MGSoundData(string soundName, float volumn, float delay)
	{
		this.soundName = soundName;
		this.volumn = volumn;
		this.delay = delay;
	}

	public string soundName { get; private set; }
	public float volumn { get; private set; }
	public float delay { get; private set; }
}
