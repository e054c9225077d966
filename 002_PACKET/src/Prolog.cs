/*
 * Plays full-screen movies over a background image, either once with a completion callback
 * (InitPrologue) or as an endless loop (PlayPrologLoop). Start must run first, because it looks up
 * the Background and VideoManager children that the other methods use. When a movie ends,
 * OnVideoEnd either restores the background and calls the stored listener, or restarts playback in
 * loop mode. Orientation changes resize the video to the largest 16:9 box that fits inside the UI
 * root.
 */
using UnityEngine;

public class Prolog : MonoBehaviour {
	public const string FILENAME_PROLOGUE_MP4 = "prologue.mp4";
	public const string FILENAME_INTROBATTLE_START_MP4 = "IntroBattle_Start.mp4";
	public const string FILENAME_INTROBATTLE_END_MP4 = "IntroBattle_End.mp4";
	public delegate void PrologFinishedListener();

	private GameObject m_background;
	private MediaPlayerCtrl m_mediaPlayerCtrl;
	private int index = 0;
	/// <summary>
	/// Nothing here clears this flag once PlayPrologLoop sets it, so every later video end restarts
	/// playback instead of firing OnPrologFinished.
	/// </summary>
	private bool m_playLoop = false;
    
	public PrologFinishedListener OnPrologFinished;

	// Use this for initialization
	void Start () {
		m_background = this.transform.FindChild ("Background").gameObject; 
		m_background.SetActive(true);
		
		m_mediaPlayerCtrl = transform.FindChild ("VideoManager").GetComponent<MediaPlayerCtrl> ();
		m_mediaPlayerCtrl.m_bLoop = false;
		m_mediaPlayerCtrl.m_bAutoPlay = true;
		m_mediaPlayerCtrl.OnEnd += OnVideoEnd;
		// The player stays hidden until one of the play methods activates it.
		m_mediaPlayerCtrl.gameObject.SetActive (false);
		
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
		OnOrientationChanged();
	}
	
	void OnDestroy() {
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}

	public static string GetPrologueMoviePath(){
		string path = Application.persistentDataPath + "/" + FILENAME_PROLOGUE_MP4;
		return path;
	}
	public static string[] GetIntroBattleMoviePath(){
		string[] moviePath = new string[2];
		moviePath[0] = Application.persistentDataPath + "/" + FILENAME_INTROBATTLE_START_MP4;
		moviePath[1] = Application.persistentDataPath + "/" + FILENAME_INTROBATTLE_END_MP4;
		return moviePath;
	}
	public void InitPrologue(PrologFinishedListener prologFinishedListener, string videoPath){
		m_background.SetActive(false);
		OnPrologFinished = prologFinishedListener;
		// The player is turned off before m_strFileName is assigned and turned back on after it,
		// so it goes through an off/on cycle with the new path already set.
		m_mediaPlayerCtrl.gameObject.SetActive (false);

		//動画ファイルを更新
		m_mediaPlayerCtrl.m_strFileName = videoPath;
		
		m_mediaPlayerCtrl.gameObject.SetActive (true);
		m_mediaPlayerCtrl.SetVolume(SoundManager.instance.volumeGlobalBgm);
		m_mediaPlayerCtrl.Play ();
		// Background music is stopped so that only the movie's audio is heard, played at the BGM
		// volume.
		SoundManager.instance.StopBgm (true);

		
	}
	public void PlayPrologLoop () {
		m_background.SetActive(false);
		m_playLoop = true;
		m_mediaPlayerCtrl.gameObject.SetActive (true);
		m_mediaPlayerCtrl.m_bLoop = true;
		m_mediaPlayerCtrl.SetVolume(SoundManager.instance.volumeGlobalBgm);
		m_mediaPlayerCtrl.Play();
		SoundManager.instance.StopBgm (true);
	}
	void OnVideoEnd() {
		// If no listener is set, the movie is replayed in loop mode instead of ending.
		if(!m_playLoop && OnPrologFinished != null){
			m_background.SetActive(true);
			m_mediaPlayerCtrl.gameObject.SetActive (false);
			m_mediaPlayerCtrl.m_bLoop = false;
			OnPrologFinished();
		}
		else{
			m_background.SetActive(false);
			m_mediaPlayerCtrl.gameObject.SetActive (true);
			m_mediaPlayerCtrl.m_bLoop = true;
			m_mediaPlayerCtrl.SetVolume(SoundManager.instance.volumeGlobalBgm);
			m_mediaPlayerCtrl.Play();
			SoundManager.instance.StopBgm (true);
		}
	}

	void OnOrientationChanged() {
		UITexture background = this.transform.Find("Background").GetComponent<UITexture>();
		StaticFunction.SetBackgroundSize(background);

		// For example, a 1280×600 root gives 1280×720, which is too tall, so the size becomes
		// about 1066.7×600.
		Vector3 l_size = new Vector3((float)RotationManager.Instance.uirootWidth, RotationManager.Instance.uirootWidth / 16f * 9f, 1);
        if(l_size.y> RotationManager.Instance.uirootHeight){
			l_size = new Vector3(RotationManager.Instance.uirootHeight / 9f * 16f, ((float)RotationManager.Instance.uirootHeight), 1);
		}
		m_mediaPlayerCtrl.transform.localScale = l_size;
	}
	
}
