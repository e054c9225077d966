/*
 * Drives a guild treasure box model through a cooldown cycle of idle, ready and open.
 * InitGuildTreasureBox spawns the model and its effects, places it at the guild room's box area
 * and computes when the next box is available: the player's last box date plus the guild level's
 * cooldown. Update is called each frame. It samples the current clip by hand, switches Idle to
 * Ready once server time passes that date, and draws an hh:mm:ss countdown over the box.
 * OpenGuildTreasureBox plays the opening clip, Update requests the reward when that clip ends, and
 * CloseGuildTreasureBox returns to Idle and recomputes the date.
 */
using System;
using UnityEngine;

public class GuildTreasureBox
{
	/// <summary>
	/// Idle loops IDLE_01 and shows a countdown, Ready loops Ready with the touch effect shown, and
	/// Open plays HIT_dead_start once.
	/// </summary>
	private enum GuildTreasureBoxState
	{
		Idle,
		Ready,
		Open
	}

	private Animation _animation;

	private GuildTreasureBox.GuildTreasureBoxState _state;

	private string currentAnim;

	/// <summary>
	/// Moment the box becomes available: lastBoxDate plus guildBoxCoolTime seconds, compared
	/// against server time by ticks.
	/// </summary>
	private DateTime _nextBoxDate;

	private GameObject _treasureBox;

	private GameObject _boxEffect;

	private GameObject _boxOpenEffect;

	/// <summary>
	/// Set once the reward request is sent for the current opening. Update keeps reaching the
	/// clip's end every frame, so this flag keeps it to one request; InitGuildTreasureBox and
	/// CloseGuildTreasureBox clear it.
	/// </summary>
	private bool _sendReward;

	/// <summary>
	/// Returns early if the prefab or its Animation cannot be found, leaving _animation unset so
	/// that Update does nothing. An existing _treasureBox is reused instead of loading the prefab
	/// again.
	/// </summary>
	public void InitGuildTreasureBox()
	{
		if (this._treasureBox == null)
		{
			GameObject gameObject = jRes.LoadData_Default<GameObject>(UIProperty.GetGuildTreasureBoxPrefabName(GameManager.instance.guild.guildInfo.guildLevel));
			if (gameObject == null)
			{
				return;
			}
			this._treasureBox = NGUITools.AddChild(GameManager.instance.actorsParent.gameObject, gameObject);
			if (this._treasureBox == null)
			{
				return;
			}
		}
		this._animation = this._treasureBox.transform.GetComponentInChildren<Animation>();
		if (this._animation == null)
		{
			return;
		}
		GameUtility.ApplyLayer(this._treasureBox, "Unit");
		this.currentAnim = "IDLE_01";
		this._state = GuildTreasureBox.GuildTreasureBoxState.Idle;
		this._animation[this.currentAnim].wrapMode = WrapMode.Loop;
		this._animation[this.currentAnim].enabled = true;
		this._animation[this.currentAnim].weight = 1f;
		this._animation[this.currentAnim].time = 0f;
		GuildRoomModeController guildRoomModeController = GameManager.instance.currentGameModeController as GuildRoomModeController;
		if (guildRoomModeController != null)
		{
			this._treasureBox.transform.position = guildRoomModeController.guildTreasureBoxArea.position;
			this._treasureBox.transform.rotation = guildRoomModeController.guildTreasureBoxArea.rotation;
		}
		GameObject gameObject2 = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/share/FX_ui_touch_TreasureBox");
		if (gameObject2 != null)
		{
			this._boxEffect = NGUITools.AddChild(this._treasureBox, gameObject2);
			if (this._boxEffect != null)
			{
				this._boxEffect.SetActive(false);
			}
		}
		GameObject gameObject3 = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/share/FX_ui_open_TreasureBox");
		if (gameObject3 != null)
		{
			this._boxOpenEffect = NGUITools.AddChild(this._treasureBox, gameObject3);
			if (this._boxOpenEffect != null)
			{
				this._boxOpenEffect.SetActive(false);
			}
		}
		this._nextBoxDate = GameManager.instance.guild.GetMyData().lastBoxDate;
		GuildExpData expData = TableManager.instance.GetTable<GuildTable>().GetExpData(GameManager.instance.guild.guildInfo.guildLevel);
		this._nextBoxDate = this._nextBoxDate.AddSeconds((double)expData.guildBoxCoolTime);
		// Example: lastBoxDate 12:00:00 with a cooldown of 3600 gives 13:00:00, so a server time
		// of 13:00:01 starts the box in Ready.
		if (TimerManager.instance.GetServerTime().Ticks > this._nextBoxDate.Ticks)
		{
			this._animation[this.currentAnim].enabled = false;
			this._animation[this.currentAnim].weight = 0f;
			this.currentAnim = "Ready";
			this._animation[this.currentAnim].wrapMode = WrapMode.Loop;
			this._animation[this.currentAnim].time = 0f;
			this._state = GuildTreasureBox.GuildTreasureBoxState.Ready;
			if (this._boxEffect != null)
			{
				this._boxEffect.SetActive(true);
			}
		}
		this._sendReward = false;
	}

	public void Destroy()
	{
		if (this._boxEffect != null)
		{
			UnityEngine.Object.DestroyObject(this._boxEffect);
			this._boxEffect = null;
		}
		UnityEngine.Object.DestroyObject(this._treasureBox);
		this._treasureBox = null;
	}

	public void Update(UILabel timeLeftLabel = null)
	{
		if (this._animation == null)
		{
			return;
		}
		if (timeLeftLabel != null)
		{
			timeLeftLabel.gameObject.SetActive(false);
		}
		AnimationState animationState = this._animation[this.currentAnim];
		// The clip is advanced manually by speed times frame time rather than played, so the pose
		// only changes through the Sample call below.
		animationState.time += animationState.speed * Time.deltaTime;
		// Looping states wrap back to 0. In Open the clip holds on its last frame and the reward
		// request is sent, with GuildRoomHud handling the reply.
		if (animationState.time > animationState.length)
		{
			if (this._state != GuildTreasureBox.GuildTreasureBoxState.Open)
			{
				animationState.time = 0f;
			}
			else
			{
				animationState.time = animationState.length;
				if (!this._sendReward)
				{
					MetaNetworkManager.SendGuildBox(new ApiClient.OnRecvHandler(GuildRoomHud.instance.OnRecvGuildBox), GameManager.instance.guild.guildInfo.guildGUID);
					this._sendReward = true;
				}
			}
		}
		// The state is enabled at full weight only for the Sample call and disabled right after,
		// so the Animation component does not advance the clip on its own.
		animationState.enabled = true;
		animationState.weight = 1f;
		this._animation.Sample();
		animationState.enabled = false;
		animationState.weight = 0f;
		DateTime serverTime = TimerManager.instance.GetServerTime();
		if (this._state == GuildTreasureBox.GuildTreasureBoxState.Idle)
		{
			if (serverTime.Ticks > this._nextBoxDate.Ticks)
			{
				this._animation[this.currentAnim].enabled = false;
				this._animation[this.currentAnim].weight = 0f;
				this.currentAnim = "Ready";
				this._animation[this.currentAnim].wrapMode = WrapMode.Loop;
				this._animation[this.currentAnim].time = 0f;
				this._state = GuildTreasureBox.GuildTreasureBoxState.Ready;
				if (this._boxEffect != null)
				{
					this._boxEffect.SetActive(true);
				}
			}
			else
			{
				// Example: 3725 seconds left gives seconds 5 and minutes 62, then hours 1 and
				// minutes 2, shown as 01:02:05.
				int secondsLeft = (int)((this._nextBoxDate.Ticks - serverTime.Ticks) / TimeSpan.TicksPerSecond);
				int seconds = secondsLeft % 60;
				int minutes = secondsLeft / 60;
				int hours = minutes / 60;
				minutes %= 60;
				string text = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
				if (timeLeftLabel != null)
				{
					timeLeftLabel.gameObject.SetActive(true);
					timeLeftLabel.text = text;
					this.SetTimmerPosition(timeLeftLabel.transform);
				}
			}
		}
	}

	/// <summary>
	/// Moves the label over the box using the 3D controller's camera, or Camera.main if that is
	/// missing. If neither exists, the label stays where it was.
	/// </summary>
	private void SetTimmerPosition(Transform trans)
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
			vector = camera.WorldToViewportPoint(this._treasureBox.transform.position);
		}
		else
		{
			return;
		}
		// Viewport 0..1 is mapped to UI root coordinates centred on 0. With a width of 1280, x
		// 0.75 gives 960 - 640 = 320.
		vector.x = vector.x * RotationManager.Instance.uirootWidth - RotationManager.Instance.uirootWidth * 0.5f;
		vector.y = vector.y * RotationManager.Instance.uirootHeight - RotationManager.Instance.uirootHeight * 0.5f;
		trans.localPosition = new Vector3(vector.x, vector.y);
	}

	/// <summary>
	/// Expects InitGuildTreasureBox to have found an Animation, since _animation is used directly
	/// here. Swaps the touch effect for the open effect.
	/// </summary>
	public void OpenGuildTreasureBox()
	{
		this._state = GuildTreasureBox.GuildTreasureBoxState.Open;
		this._animation[this.currentAnim].enabled = false;
		this._animation[this.currentAnim].weight = 0f;
		this.currentAnim = "HIT_dead_start";
		this._animation[this.currentAnim].wrapMode = WrapMode.Once;
		this._animation[this.currentAnim].time = 0f;
		if (this._boxEffect != null)
		{
			this._boxEffect.SetActive(false);
		}
		if (this._boxOpenEffect != null)
		{
			this._boxOpenEffect.SetActive(true);
		}
	}

	/// <summary>
	/// Resets the reward flag and reads lastBoxDate again, so the next countdown follows whatever
	/// date the guild data holds at this point.
	/// </summary>
	public void CloseGuildTreasureBox()
	{
		this._state = GuildTreasureBox.GuildTreasureBoxState.Idle;
		this._animation[this.currentAnim].enabled = false;
		this._animation[this.currentAnim].weight = 0f;
		this.currentAnim = "IDLE_01";
		this._animation[this.currentAnim].wrapMode = WrapMode.Loop;
		this._animation[this.currentAnim].time = 0f;
		this._sendReward = false;
		this._nextBoxDate = GameManager.instance.guild.GetMyData().lastBoxDate;
		GuildExpData expData = TableManager.instance.GetTable<GuildTable>().GetExpData(GameManager.instance.guild.guildInfo.guildLevel);
		this._nextBoxDate = this._nextBoxDate.AddSeconds((double)expData.guildBoxCoolTime);
	}
}
