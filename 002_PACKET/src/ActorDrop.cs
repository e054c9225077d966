using UnityEngine;

public class ActorDrop : MonoBehaviour
{
	/// <summary>
	/// Plays the "Drop" animation once, on the ActorAnimation found in the children.
	/// </summary>
	private ActorAnimation _actorAnimation = null;
	private string	m_AniName = "Drop";

	// Use this for initialization
	void Awake ()
	{
	}

	// Use this for initialization
	void Start ()
	{
		_actorAnimation = GameUtility.GetComponentInChildren<ActorAnimation>(transform);
		_actorAnimation.Play(m_AniName, 0, -1, false, false, false, 1f, 0, 0 );
	}
}
