/*
 * Runs timed actions on other objects when this object is enabled or disabled. Each
 * DelayTargetList entry names a target, a delay in seconds and an action: activate, deactivate,
 * activate then send OnClick, send OnClick only, or send a named message. OnEnable and OnDisable
 * restart the shared fProcessTime timer, choose which list is active and mark the other list as
 * already played. Update then fires only the current phase's entries, each once, as soon as the
 * elapsed time reaches its Delay.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public	class	DelayTargetList
{
	public enum	ObjectActiveType
	{
		Enable,				//! 활성화 시킨다.
		Disable,			//! 비활성화 시킨다.

		WithSendClickMessage,
		OnlyClick,
		SendMessage,
	};

	public GameObject			Target;		//! 해당 타겟
	public float				Delay;		//! 딜레이

	public ObjectActiveType		ActiveType;
	public string				SendMessage;		// 보낼 message

	/// <summary>
	/// Set once the entry has fired; entries whose Target is null are left unchanged by the enable
	/// and disable hooks.
	/// </summary>
	public bool					bPlayed;	//! 플레이 됨
}


[AddComponentMenu("UI/Object Active")]
public class UI_ObjectActive : MonoBehaviour {

	
	[SerializeField]
	private	DelayTargetList[]		OnEnableTargets = null;
	[SerializeField]
	private	DelayTargetList[]		OnDisableTargets = null;
	
	/// <summary>
	/// Selects which list Update times; exactly one is true after OnEnable, OnDisable or
	/// ResetDelayTime, and both are false before the first of these.
	/// </summary>
	bool			bOnEnablePlayed	=	false;
	bool			bOnDisablePlayed	=	false;
	/// <summary>
	/// Seconds since the current phase started, shared by both lists.
	/// </summary>
	float			fProcessTime	=	0;
	
	private	void SerializeValues()
	{
		// serialize field 명령어때문에 데이터 깨지므로 서브루틴 통해서 재 설정.. 
		var	list1 = new List<DelayTargetList> ();
		OnEnableTargets = list1.ToArray();

		var	list2 = new List<DelayTargetList>();
		OnDisableTargets = list2.ToArray();
	}
	
	void Start () {

	}
	

	void OnClick()
	{
		
	}
	
	void OnEnable()
	{
		bOnEnablePlayed		=	true;
		bOnDisablePlayed		=	false;
		fProcessTime		=	0;

		if(OnEnableTargets.Length != 0)
		{
			for(int i = 0; i < OnEnableTargets.Length; ++i )
			{
				if(OnEnableTargets[i].Target != null)
				{
					OnEnableTargets[i].bPlayed = false;
				}
			}
		}
		
		
		if(OnDisableTargets.Length != 0)
		{
			for(int i = 0; i < OnDisableTargets.Length; ++i )
			{
				if(OnDisableTargets[i].Target != null)
				{
					OnDisableTargets[i].bPlayed = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Unity does not call Update on a disabled component, so the direct Update call at the end is
	/// the only tick the disable list gets while the object stays off. That call fires just the
	/// entries whose Delay is no larger than that frame's deltaTime.
	/// </summary>
	void OnDisable()
	{
		bOnEnablePlayed		=	false;
		bOnDisablePlayed		=	true;
		fProcessTime		=	0;

		if(OnEnableTargets.Length != 0)
		{
			for(int i = 0; i < OnEnableTargets.Length; ++i )
			{
				if(OnEnableTargets[i].Target != null)
				{
					OnEnableTargets[i].bPlayed = true;
				}
			}
		}
		
		
		if(OnDisableTargets.Length != 0)
		{
			for(int i = 0; i < OnDisableTargets.Length; ++i )
			{
				if(OnDisableTargets[i].Target != null)
				{
					OnDisableTargets[i].bPlayed = false;
				}
			}
		}

		// 막 켜고 끌 경우 sibling 인덱스가 안맞는 경우가 발생함. 강제 로드
		Update();
	}

	/// <summary>
	/// Restarts the enable-phase timer without clearing bPlayed, so only entries not yet fired wait
	/// again, measured from now.
	/// </summary>
	public void ResetDelayTime()
	{
		bOnEnablePlayed = true;
		bOnDisablePlayed	=	false;
		fProcessTime = 0f;
	}

	/// <summary>
	/// 딜레이 시간을 강제 설정함.
	/// </summary>
	/// <param name="delay">Delay.</param>
	public void SetDelayTime(float delay)
	{
		// Overwrites Delay for every entry with a target in both lists; it does not restart the
		// timer.
		if(OnEnableTargets.Length != 0)
		{
			for(int i = 0; i < OnEnableTargets.Length; ++i )
			{
				if(OnEnableTargets[i].Target != null)
				{
					OnEnableTargets[i].Delay = delay;
				}
			}
		}
		
		
		if(OnDisableTargets.Length != 0)
		{
			for(int i = 0; i < OnDisableTargets.Length; ++i )
			{
				if(OnDisableTargets[i].Target != null)
				{
					OnDisableTargets[i].Delay = delay;
				}
			}
		}
	}
	
	void Update () {
		
		if(!bOnEnablePlayed && !bOnDisablePlayed)
			return;

		
		// Delays are compared against this running total, so an entry with Delay 0.5 fires on the
		// first frame where the sum reaches 0.5.
		fProcessTime += Time.deltaTime;
		
		if(bOnEnablePlayed && OnEnableTargets.Length != 0)
		{
			for(int i = 0; i < OnEnableTargets.Length; ++i )
			{
				if(OnEnableTargets[i].bPlayed)
					continue;	//  이미 플레이 됐다면

				if(OnEnableTargets[i].Delay <= fProcessTime)
				{
					if(OnEnableTargets[i].Target != null)
					{
						if(OnEnableTargets[i].ActiveType == DelayTargetList.ObjectActiveType.Enable) 
						{
							NGUITools.SetActiveSelf(OnEnableTargets[i].Target, true);
						}
						else if(OnEnableTargets[i].ActiveType == DelayTargetList.ObjectActiveType.WithSendClickMessage)
						{
							// OnClick is sent only when the target is active in the hierarchy; a
							// target under an inactive parent is activated but gets no click.
							NGUITools.SetActiveSelf(OnEnableTargets[i].Target, true);

							// UIButtonMessage의 경우 UIWidget들의 컬러등과 함께 실시간으로 업데이트됨. OnEnable에서 활성화되서 OnClick매세지가 보내지기 전에 변경되므로, 직접 호출하도록 수정함.
							if( OnEnableTargets[i].Target.activeInHierarchy == true )
								OnEnableTargets[i].Target.SendMessage("OnClick");
						}
						else if(OnEnableTargets[i].ActiveType == DelayTargetList.ObjectActiveType.Disable) 
						{
							NGUITools.SetActiveSelf(OnEnableTargets[i].Target, false);
						}
						else if(OnEnableTargets[i].ActiveType == DelayTargetList.ObjectActiveType.OnlyClick) 
						{
							if( OnEnableTargets[i].Target.activeInHierarchy == true )
								OnEnableTargets[i].Target.SendMessage("OnClick");
						}
						else if(OnEnableTargets[i].ActiveType == DelayTargetList.ObjectActiveType.SendMessage) 
						{
							// Uses the entry's own message name with DontRequireReceiver, unlike
							// the OnClick sends, which use the default option that requires a
							// receiver.
							if( OnEnableTargets[i].Target.activeInHierarchy == true )
								OnEnableTargets[i].Target.SendMessage(OnEnableTargets[i].SendMessage, SendMessageOptions.DontRequireReceiver);
						}
					}
					
					// Marked played even when Target is null, so each entry fires at most once per
					// phase.
					OnEnableTargets[i].bPlayed = true;
				}
			}
		}
		
		// Same dispatch for the disable list, run while the disable phase is active.
		if(bOnDisablePlayed && OnDisableTargets.Length != 0)
		{
			for(int i = 0; i < OnDisableTargets.Length; ++i )
			{
				if(OnDisableTargets[i].bPlayed)
					continue;	//  이미 플레이 됐다면

				
				if(OnDisableTargets[i].Delay <= fProcessTime)
				{
					if(OnDisableTargets[i].Target != null)
					{
						if(OnDisableTargets[i].ActiveType == DelayTargetList.ObjectActiveType.Enable) 
						{
							NGUITools.SetActiveSelf(OnDisableTargets[i].Target, true);
						}
						else if(OnDisableTargets[i].ActiveType == DelayTargetList.ObjectActiveType.WithSendClickMessage)
						{
							NGUITools.SetActiveSelf(OnDisableTargets[i].Target, true);
							
							// UIButtonMessage의 경우 UIWidget들의 컬러등과 함께 실시간으로 업데이트됨. OnEnable에서 활성화되서 OnClick매세지가 보내지기 전에 변경되므로, 직접 호출하도록 수정함.
							if( OnDisableTargets[i].Target.activeInHierarchy == true )
								OnDisableTargets[i].Target.SendMessage("OnClick");
						}
						else if(OnDisableTargets[i].ActiveType == DelayTargetList.ObjectActiveType.Disable) 
						{
							NGUITools.SetActiveSelf(OnDisableTargets[i].Target, false);
						}
						else if(OnDisableTargets[i].ActiveType == DelayTargetList.ObjectActiveType.OnlyClick) 
						{
							if( OnDisableTargets[i].Target.activeInHierarchy == true )
								OnDisableTargets[i].Target.SendMessage("OnClick");
						}
						else if(OnDisableTargets[i].ActiveType == DelayTargetList.ObjectActiveType.SendMessage) 
						{
							if( OnDisableTargets[i].Target.activeInHierarchy == true )
								OnDisableTargets[i].Target.SendMessage(OnDisableTargets[i].SendMessage, SendMessageOptions.DontRequireReceiver);
						}
					}
					
					OnDisableTargets[i].bPlayed = true;
				}
			}
		}
	}

}
