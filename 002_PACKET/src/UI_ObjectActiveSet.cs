/*
 * Runs one list of timed DelayTargetList actions. The sequence starts when the object is enabled
 * or, with ActiveOnlyClick, only on a click or a PostOnClick call. Starting resets the timer and
 * clears bPlayed on entries with a target, and Update then fires each entry once when the elapsed
 * time reaches its Delay. With DisableAtFinish the object deactivates itself once no entry is
 * still waiting, and OnDisable stops the timer.
 */
using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("UI/Object Active Set")]
public class UI_ObjectActiveSet : MonoBehaviour {

	
	[SerializeField]
	private		DelayTargetList[]	Targets = null;
	
	public	bool					DisableAtFinish = false;
	public	bool					ActiveOnlyClick = false;
	
	bool			bPlayed	=	false;
	float			fProcessTime	=	0;

	private	void SerializeValues()
	{
		// serialize field 명령어때문에 데이터 깨지므로 서브루틴 통해서 재 설정.. 
		var	list1 = new List<DelayTargetList> ();
		Targets = list1.ToArray();
	}

	void Start () {
		
	}

	/// <summary>
	/// Lets other code start the sequence on any GameObject that carries this component; does
	/// nothing otherwise.
	/// </summary>
	static	public	void	CallPostOnClick(GameObject go)
	{
		UI_ObjectActiveSet actives = go.GetComponent<UI_ObjectActiveSet>();
		
		if (null != actives)
		{
			actives.PostOnClick();
		}
	}

	void OnClick()
	{
		// Ignores the click when the same object has a UIButton.
		if(GetComponent<UIButton>() != null)
			return;

		PostOnClick();

		SceneUIObject.CallPostOnClick(gameObject);
	}

	public	void	PostOnClick()
	{
		// 재생 초기 값들 셋팅
		bPlayed		=	true;
		fProcessTime		=	0;

		// targeting을 보고 재생시킨 설정치들을 셋팅
		if(Targets.Length != 0)
		{
			for(int i = 0; i < Targets.Length; ++i )
			{
				if(Targets[i].Target != null)
				{
					Targets[i].bPlayed = false;
				}
			}
		}
	}

	
	void OnEnable()
	{
		// With ActiveOnlyClick, enabling does not start the sequence.
		if (ActiveOnlyClick) return;

		// 재생 초기 값들 셋팅
		bPlayed		=	true;
		fProcessTime		=	0;
		
		// targeting을 보고 재생시킨 설정치들을 셋팅
		if(Targets.Length != 0)
		{
			for(int i = 0; i < Targets.Length; ++i )
			{
				if(Targets[i].Target != null)
				{
					Targets[i].bPlayed = false;
				}
			}
		}
	}

	void OnDisable()
	{
		bPlayed		=	false;
		fProcessTime		=	0;
	}

	/// <summary>
	/// Restarts the timer without clearing bPlayed, so only entries not yet fired wait again.
	/// </summary>
	public void ResetDelayTime()
	{
		bPlayed				= true;
		fProcessTime		= 0f;
	}
	
	/// <summary>
	/// 딜레이 시간을 강제 설정함.
	/// </summary>
	/// <param name="delay">Delay.</param>
	public void SetDelayTime(float delay)
	{
		if(Targets.Length != 0)
		{
			for(int i = 0; i < Targets.Length; ++i )
			{
				if(Targets[i].Target != null)
				{
					Targets[i].Delay = delay;
				}
			}
		}
	}

	void Update () {
		
		if(!bPlayed)
			return;

		
		fProcessTime += Time.deltaTime;
		
		// Stays true only if every entry has now fired. An empty Targets array also counts as
		// finished, so with DisableAtFinish the object turns off on the first frame.
		bool bAllFinished = true;

		if(Targets.Length != 0)
		{
			for(int i = 0; i < Targets.Length; ++i )
			{
				if(Targets[i].bPlayed)
					continue;	//  이미 플레이 됐다면
				
				if(Targets[i].Delay <= fProcessTime)
				{
					if(Targets[i].Target != null)
					{
						if(Targets[i].ActiveType == DelayTargetList.ObjectActiveType.Enable) 
						{
							NGUITools.SetActiveSelf(Targets[i].Target, true);
						}
						else if(Targets[i].ActiveType == DelayTargetList.ObjectActiveType.WithSendClickMessage)
						{
							NGUITools.SetActiveSelf(Targets[i].Target, true);
							
							// UIButtonMessage의 경우 UIWidget들의 컬러등과 함께 실시간으로 업데이트됨. OnEnable에서 활성화되서 OnClick매세지가 보내지기 전에 변경되므로, 직접 호출하도록 수정함.
							if( Targets[i].Target.activeInHierarchy == true )
								Targets[i].Target.SendMessage("OnClick");
						}
						else if(Targets[i].ActiveType == DelayTargetList.ObjectActiveType.Disable) 
						{
							NGUITools.SetActiveSelf(Targets[i].Target, false);
						}
						else if(Targets[i].ActiveType == DelayTargetList.ObjectActiveType.OnlyClick) 
						{
							if( Targets[i].Target.activeInHierarchy == true )
								Targets[i].Target.SendMessage("OnClick");
						}
						else if(Targets[i].ActiveType == DelayTargetList.ObjectActiveType.SendMessage) 
						{
							if( Targets[i].Target.activeInHierarchy == true )
								Targets[i].Target.SendMessage(Targets[i].SendMessage, SendMessageOptions.DontRequireReceiver);
						}
					}
					
					Targets[i].bPlayed = true;
				}
				else
				{
					bAllFinished = false;
				}
			}
		}

		if (bAllFinished && DisableAtFinish) NGUITools.SetActiveSelf (gameObject, false);
	}


	public	GameObject	GetTargetAt(int idx)
	{
		// Returns null when idx is at or past the end of Targets.
		if(idx < Targets.Length)
		{
			return Targets[idx].Target;
		}

		return null;
	}

	public	void	SetTargetAt(int idx, GameObject targetGO)
	{
		if(idx < Targets.Length)
		{
			// Indexes at or past the end are ignored.
			Targets[idx].Target = targetGO;
		}
	}
}
