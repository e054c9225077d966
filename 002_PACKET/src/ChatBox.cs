/*
 * Places a per-player chat bubble over an actor's head in UI space and switches it between a typed
 * text balloon and an emoticon. SetActor must run first: it stores the actor, the guild-room mode
 * and a head position captured once. Each frame OnUpdatePos returns early unless one of the two
 * children is shown and the actor's controller object is active in the hierarchy, then picks the
 * normal or guild-room layout. ShowTextBalloon and ShowEmoticon each show one child, hide the
 * other and pass it the content.
 */
using UnityEngine;

public class ChatBox : MonoBehaviour
{
	public GameObject objEmoticonIcon;

	public TextBalloon textBalloon;

	public ChatBoxEmoticon chatBoxEmoticon;

	/// <summary>
	/// Set after the first missing-controller error, so the error is logged once per ChatBox
	/// instead of every frame.
	/// </summary>
	private bool _printedError;

	private PlayerActor _playerActor;

	private bool _updatePos;

	private bool _updatePosY;

	private bool _isGuildRoom;

	private Vector3 emotionBonePos;

	private void Start()
	{
	}

	private void Update()
	{
		this.OnUpdatePos();
	}

	public void OnUpdatePos()
	{
		if (this._playerActor == null || (!this.textBalloon.gameObject.activeSelf && !this.chatBoxEmoticon.gameObject.activeSelf))
		{
			return;
		}
		if (this._playerActor.actorController == null)
		{
			if (!this._printedError)
			{
				this._printedError = true;
				GLog.Debug.LogError("ERROR in OnUpdateHpPos. actorController is null! actor = " + this._playerActor);
			}
			return;
		}
		if (!this._playerActor.actorController.gameObject.activeInHierarchy)
		{
			return;
		}
		if (this._isGuildRoom)
		{
			this.UpdatelocalPositionForGuildRoom();
		}
		else
		{
			this.UpdatelocalPosition();
		}
	}

	/// <summary>
	/// Projects the actor's head dummy, raised 0.5 units, into viewport space (0 to 1), scales it
	/// by the UI root size and lifts it 100 UI units; e.g. viewport (0.5, 0.25) on a 1280x720 root
	/// gives (640, 280).
	/// </summary>
	public void UpdatelocalPosition()
	{
		// Nothing moves until a game mode exists whose local player actor has a controller.
		if (GameManager.instance.currentGameModeController == null)
		{
			return;
		}
		if (GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor() == null)
		{
			return;
		}
		if (GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().actorController == null)
		{
			return;
		}
		Transform transform = base.transform;
		Vector3 vector = Vector3.zero;
		Vector3 vector2 = Vector3.zero;
		// A dead actor is tracked through its ghost; with no ghost the head point stays at the
		// world origin.
		if (this._playerActor.dead)
		{
			PlayerActor ghostActor = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(this._playerActor.GetGUID());
			if (ghostActor != null)
			{
				vector2 = ghostActor.actorController.transform.position;
				vector = ghostActor.actorController.actorDummyHead.transform.position;
			}
			else
			{
				vector2 = Vector3.up * 10000f;
			}
		}
		else
		{
			vector2 = this._playerActor.actorController.transform.position;
			vector = this._playerActor.actorController.actorDummyHead.transform.position;
		}
		PlayerActor playerControllerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
		Vector3 vector3 = Vector3.zero;
		if (playerControllerActor.dead)
		{
			PlayerActor ghostActor2 = GameManager.instance.currentGameModeController.teamManager.GetGhostActor(playerControllerActor.GetGUID());
			if (ghostActor2 != null)
			{
				vector3 = ghostActor2.actorController.transform.position;
			}
			else
			{
				vector3 = Vector3.up * -10000f;
			}
		}
		else
		{
			vector3 = playerControllerActor.actorController.transform.position;
		}
		Vector3 vector4 = Vector3.zero;
		if (CameraController.camera3d != null)
		{
			vector4 = CameraController.camera3d.valtevikCamera.WorldToViewportPoint(vector + new Vector3(0f, 0.5f, 0f));
		}
		vector4.x *= RotationManager.Instance.uirootWidth;
		vector4.y *= RotationManager.Instance.uirootHeight;
		transform.localPosition = new Vector3(vector4.x, vector4.y + 100f);
	}

	/// <summary>
	/// Projects the head position captured in SetActor, offset by (0.5, 1, 0), through the 3D
	/// controller camera or else Camera.main, and returns unmoved when neither exists. When
	/// updatePos is false, y is written only on the first call after SetActor and later calls
	/// follow x alone; with updatePos true both axes refresh every frame.
	/// </summary>
	private void UpdatelocalPositionForGuildRoom()
	{
		Camera camera = null;
		if (CameraController.camera3d != null && CameraController.camera3d.valtevikCamera != null)
		{
			camera = CameraController.camera3d.valtevikCamera;
		}
		else if (camera == null && Camera.main != null)
		{
			camera = Camera.main;
		}
		Vector3 vector = Vector3.zero;
		if (camera != null)
		{
			vector = camera.WorldToViewportPoint(this.emotionBonePos + new Vector3(0.5f, 1f, 0f));
		}
		else
		{
			return;
		}
		vector.x *= RotationManager.Instance.uirootWidth;
		if (!this._updatePos && this._updatePosY)
		{
			base.transform.localPosition = new Vector3(vector.x, base.transform.localPosition.y);
		}
		else
		{
			vector.y *= RotationManager.Instance.uirootHeight;
			this._updatePosY = true;
			base.transform.localPosition = new Vector3(vector.x, vector.y);
		}
	}

	/// <summary>
	/// playerActor must be non-null with a controller because its emotion bone is read here; the
	/// actor's own position is used when the bone is missing. Clearing _updatePosY lets the next
	/// guild-room update place y again.
	/// </summary>
	public void SetActor(PlayerActor playerActor, bool updatePos = false, bool isGuildRoom = false)
	{
		this._playerActor = playerActor;
		this._updatePos = updatePos;
		this._updatePosY = false;
		this._isGuildRoom = isGuildRoom;
		this.emotionBonePos = ((!(this._playerActor.actorController.m_EmotionBone != null)) ? this._playerActor.transform.position : this._playerActor.actorController.m_EmotionBone.position);
	}

	public void ShowTextBalloon(string text)
	{
		this.textBalloon.gameObject.SetActive(true);
		this.chatBoxEmoticon.gameObject.SetActive(false);
		base.gameObject.SetActive(true);
		this.textBalloon.UpdateText(text);
	}

	public void ShowEmoticon(string spriteName)
	{
		this.textBalloon.gameObject.SetActive(false);
		this.chatBoxEmoticon.gameObject.SetActive(true);
		base.gameObject.SetActive(true);
		this.chatBoxEmoticon.ShowEmoticon(spriteName);
	}
}
