/*
 * Shows, swaps, tints, fades, slides and layers scenario character portraits in three screen slots
 * (left, right, center) held by ScenarioUIMgr, using static state shared across calls. ActiveImgOn
 * puts a portrait prefab under the slot's "Texture_Character" object, or reuses the one already
 * there when the prefab ID matches. It then applies tint, jump, pivot, expression, effect, fade
 * and slide from the sDataInfo fields. ActiveImgOff either destroys the portrait at once or starts
 * a fade-out and leaves cleanup to OnFinishedFadeOut. A linked list of occupied slots sets draw
 * depth; Init clears it, and SetFadeTime sets the duration used for both showing and hiding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScenarioScript_Image : ScriptableObject
{
	/// <summary>
	/// Fade duration for both showing and hiding, and the wait in OnFinishedFadeOut; zero makes
	/// show and hide instant.
	/// </summary>
	private static float FadeTime;
	
	/// <summary>
	/// Length of each half of a jump: up over this time, then OnFinishedJumpOn waits this long and
	/// moves back down over the same time.
	/// </summary>
	private static float _JumpTime = 0.15f;
	/// <summary>
	/// Occupied slots from back to front; AddPositionOrder derives every sprite depth from each
	/// slot's index here.
	/// </summary>
	private static LinkedList<EPosition> _positionOrder = new LinkedList<EPosition>();
	
	/// <summary>
	/// Prefab IDs last loaded into the left, right and center slots; compared with TargetID to
	/// reuse a portrait, and set to "" when one is removed.
	/// </summary>
	private static string _lastCharPrefabName0;
	private static string _lastCharPrefabName1;
	private static string _lastCharPrefabName2;
	/// <summary>
	/// Highlight flag from the previous call that had BooleanType2 set; a jump plays only on a
	/// change from not highlighted to highlighted.
	/// </summary>
	private static bool _lastCharBooleanType1 = false;
	
	void Start ()
	{
	}
	
	void Update ()
	{
	
	}
	
	public static void SetFadeTime( float fadeTime )
	{
		FadeTime = fadeTime;
	}

	/// <summary>
	/// Clears only the depth order; prefab names and existing portraits are left as they are.
	/// </summary>
	public static void Init()
	{
		_positionOrder.Clear();
	}
	
	/// <summary>
	/// Reads ePos as the slot, TargetID as the prefab, BooleanType1 as highlight, BooleanType2 as
	/// jump/slide, StringType1 as pivot, StringType2 as expression child and StringType3 as effect
	/// child.
	/// </summary>
	public static void ActiveImgOn( sDataInfo data )
	{
		GameObject obj = ScenarioUIMgr.Instance.GetObjectPos( data.ePos );
		GameObject goTexture = obj.transform.Find( "Texture_Character" ).gameObject;
		{
			// True when the visible slot already holds TargetID, so the existing instance is
			// reused instead of reloaded.
			bool CheckPrefabName = false;
			
			// 시작하기 전에 같은 프리팹이 있는지 체크
			if ( goTexture.activeSelf )
			{
				switch ( data.ePos )
				{
				default:
					break;
				case EPosition.eLeft:
					if ( _lastCharPrefabName0 == data.TargetID )
					{
						CheckPrefabName = true;
					}
					break;
				case EPosition.eRight:
					if ( _lastCharPrefabName1 == data.TargetID )
					{
						CheckPrefabName = true;
					}
					break;
				case EPosition.eCenter:
					if ( _lastCharPrefabName2 == data.TargetID )
					{
						CheckPrefabName = true;
					}
					break;
				}
			}
			
			UISprite uiSprite = null;
			Transform tFrame = null;
			
			if ( CheckPrefabName == false )
			{
				// 하나밖에 보여지지 않는 다는 가정하에 스프라이트 교체는 간단하다. (자식을 날리고 다시 생성)
				if ( goTexture.transform.childCount > 0 )
				{
					// Destroy is deferred to the end of the frame, so the old child still counts
					// as child 0 during this call; AddPositionOrder reads the last child for that
					// reason.
					GameObject.Destroy( goTexture.transform.GetChild(0).gameObject );
					
					// Taken out of the order so AddPositionOrder below inserts it again at the
					// right end.
					DelPositionOrder( data.ePos );
				}
				
				GameObject prefab = jRes.LoadData_UI<GameObject> ( data.TargetID );
				if ( prefab == null )
				{
					GLog.Debug.LogError( "ERROR: Not found Scenario Image Prefab! prefab = " + data.TargetID );
				}
				// The prefab must have the body sprite as first child and may have a frame for
				// effects as second child.
				GameObject newObject = NGUITools.AddChild( goTexture.gameObject, prefab );

				if ( newObject.transform.childCount == 0 )
				{
					GLog.Debug.LogError( "ERROR: Scenario Image Prefab is wrong! there is no child object! prefab = " + data.TargetID );
				}
				
				// 첫번째 자식이 캐릭터
				uiSprite = newObject.transform.GetChild(0).GetComponent<UISprite>();

				// 두번째 자식은 얼굴의 감정표현부터는 선택사항 object 없어도 되게끔
				if (newObject.transform.childCount > 1)
				{
					tFrame = newObject.transform.GetChild(1);
				}
				
				// save
				switch ( data.ePos )
				{
				default:
					break;
				case EPosition.eLeft:
					_lastCharPrefabName0 = data.TargetID;
					break;
				case EPosition.eRight:
					_lastCharPrefabName1 = data.TargetID;
					break;
				case EPosition.eCenter:
					_lastCharPrefabName2 = data.TargetID;
					break;
				}
			}
			else
			{
				// Reuse path: no new child was added, so child 0 is the current portrait.
				Transform tChild = goTexture.transform.GetChild(0);
				if ( tChild != null )
				{
					uiSprite = tChild.GetChild(0).GetComponent<UISprite>();
					if ( tChild.childCount > 1 )
					{
						tFrame = tChild.GetChild(1);
					}
				}
			}
		
			// FF 이미지 생성
			if ( data.BooleanType1 )
			{
				// Highlighted portraits go to the front of the depth order; others are dimmed to
				// 0.25 grey and sent to the back.
				uiSprite.color = new Color( 255, 255, 255 );
				
				AddPositionOrder( data.ePos, true );
			}
			else
			{
				uiSprite.color = new Color( 0.25f, 0.25f, 0.25f );
				
				AddPositionOrder( data.ePos, false );
			}

			// jump
			if ( data.BooleanType2 == true )
			{
				// Jump only for a reused portrait that becomes highlighted; e.g. previous flag
				// false, this one true: up to y 30 over 0.15s, then OnFinishedJumpOn returns it to
				// y 0.
				if ( data.BooleanType1 && !_lastCharBooleanType1 )
				{
					if ( CheckPrefabName )
					{
						float sy = 30.0f;
						iTween.MoveTo(goTexture.gameObject, iTween.Hash(
							"isLocal", true,
							"y", sy,
							"time", _JumpTime,
							"easyType", iTween.EaseType.easeInCirc,
							"ignoretimescale", true)); // 타임스케일에 상관없이 동작하게끔
						ScenarioUIMgr.Instance.StartCoroutine( OnFinishedJumpOn( data ) );
					}
				}

				// Updated only when BooleanType2 is set, so calls without it leave the jump state
				// alone.
				_lastCharBooleanType1 = data.BooleanType1;
			}

			// Pivot
			if ( !string.IsNullOrEmpty( data.StringType1 ) )
			{
				// Parse ignores case; a name that is not a UIWidget.Pivot value throws.
				uiSprite.pivot = (UIWidget.Pivot)System.Enum.Parse( typeof(UIWidget.Pivot), data.StringType1, true );
			}
			
			// 비활성화
			for ( int i = 0; i < uiSprite.transform.childCount; i++ )
			{
				// Hides every expression under the body so only the one named in StringType2 is
				// shown.
				uiSprite.transform.GetChild(i).gameObject.SetActive(false);
			}
			
			// 표정
			if ( !string.IsNullOrEmpty( data.StringType2 ) )
			{
				Transform tFace = uiSprite.transform.Find( data.StringType2 );
				if ( tFace != null )
				{
					tFace.gameObject.SetActive(true);
					// The face copies the body tint so a dimmed speaker's face is dimmed too.
					tFace.GetComponent<UISprite>().color = uiSprite.color;
				}
			}
			
			// 효과
			if ( !string.IsNullOrEmpty( data.StringType3 ) && tFrame != null )
			{
				Transform tEffect = tFrame.Find( data.StringType3 );
				if ( tEffect != null )
				{
					// Turning it off first makes the effect become active again even if it was
					// already on.
					tEffect.gameObject.SetActive(false);
					tEffect.gameObject.SetActive(true);
				}
			}
			
			// A reused portrait is already visible, so it skips the fade-in; one still fading out
			// fades back in from its current alpha.
			if ( FadeTime == 0.0f || CheckPrefabName )
			{
				// Reversing a running fade-out starts from the current alpha: at alpha 0.4 with
				// FadeTime 0.5, it tweens 0.4 to 1 over 0.5s.
				TweenAlpha fadingOut = uiSprite.GetComponent<TweenAlpha>();
				if ( CheckPrefabName && FadeTime > 0.0f && fadingOut != null && fadingOut.enabled && fadingOut.to == 0.0f )
				{
					fadingOut.duration = FadeTime;
					fadingOut.from = uiSprite.alpha;
					fadingOut.to = 1.0f;
					fadingOut.ResetToBeginning();
					fadingOut.enabled = true;
				}
				else
				{
					uiSprite.alpha = 1.0f;
				}
			}
			else
			{
				// 페이드
				TweenAlpha tweenAlpha = uiSprite.GetComponent<TweenAlpha>();
				if ( tweenAlpha == null )
					tweenAlpha = uiSprite.gameObject.AddComponent<TweenAlpha>();
				
				// A newly loaded portrait fades in from fully transparent.
				tweenAlpha.duration = FadeTime;
				tweenAlpha.from = 0.0f;
				tweenAlpha.to = 1.0f;
				tweenAlpha.ResetToBeginning();
				tweenAlpha.enabled = true;
			}
			
			// 슬라이드
			if ( data.BooleanType2 && !CheckPrefabName )
			{
				// Slides in only for new portraits; the slot is reset to its default position
				// first because MoveFrom animates from the given local x back to the current
				// position.
				switch ( data.ePos )
				{
				default:
					break;
				case EPosition.eLeft:
					goTexture.transform.localPosition = ScenarioUIMgr.Instance.GetDefaultPosition()[0];

					iTween.MoveFrom(goTexture.gameObject, iTween.Hash(
						"isLocal", true,
						"x", 75f,
						"ignoretimescale", true));
					break;
				case EPosition.eRight:
					goTexture.transform.localPosition = ScenarioUIMgr.Instance.GetDefaultPosition()[1];

					iTween.MoveFrom(goTexture.gameObject, iTween.Hash(
						"isLocal", true,
						"x", 100.0f,
						"ignoretimescale", true)); // 타임스케일에 상관없이 동작하게끔
					break;
				case EPosition.eCenter:
					goTexture.transform.localPosition = ScenarioUIMgr.Instance.GetDefaultPosition()[2];

					iTween.MoveFrom(goTexture.gameObject, iTween.Hash(
						"isLocal", true,
						"x", 0.0f,
						"ignoretimescale", true));
					break;
				}
			}
			
			// 특수 이펙트
			Transform tsEffect = obj.transform.Find( "Controller/Obj_Active_1" );
			if ( tsEffect )
			{
				tsEffect.gameObject.SetActive(true);
			}

			goTexture.SetActive( true );
		}
	}
	
	/// <summary>
	/// Does nothing on an empty slot. With FadeTime 0 it removes the portrait now; otherwise it
	/// fades the body sprite and OnFinishedFadeOut removes it later.
	/// </summary>
	public static void ActiveImgOff( sDataInfo data )
	{
		GameObject obj = ScenarioUIMgr.Instance.GetObjectPos( data.ePos );
		GameObject goTexture = obj.transform.Find( "Texture_Character" ).gameObject;
		Transform child = null;
		if ( goTexture.transform.childCount > 0 )
		{
			child = goTexture.transform.GetChild(0);
		}
		
		if ( child == null )
			return;
		
		if ( FadeTime == 0.0f )
		{
			GameObject.Destroy( child.gameObject );
			
			switch ( data.ePos )
			{
			default:
				break;
			case EPosition.eLeft:
				_lastCharPrefabName0 = "";
				break;
			case EPosition.eRight:
				_lastCharPrefabName1 = "";
				break;
			case EPosition.eCenter:
				_lastCharPrefabName2 = "";
				break;
			}
			
			DelPositionOrder( data.ePos );
		}
		else
		{
			// 이동 off
			if ( data.BooleanType2 )
			{
				// Saves the current position before the slide-out so OnFinishedFadeOut can put the
				// slot back; it is set before data goes to the coroutine.
				data.VectorType1 = goTexture.transform.localPosition;
				
				switch ( data.ePos )
				{
				default:
					break;
				case EPosition.eLeft:
					// Slides out toward the same local x that ActiveImgOn slides in from.
					iTween.MoveTo(goTexture.gameObject, iTween.Hash(
						"isLocal", true,
						"x", 75f,
						"ignoretimescale", true));

					break;
				case EPosition.eRight:
					iTween.MoveTo(goTexture.gameObject, iTween.Hash(
						"isLocal", true,
						"x", 100.0f,
						"ignoretimescale", true)); // 타임스케일에 상관없이 동작하게끔
					break;
				case EPosition.eCenter:
					iTween.MoveTo(goTexture.gameObject, iTween.Hash(
						"isLocal", true,
						"x", 0.0f,
						"ignoretimescale", true));
					break;
				}
			}
		
			// fadeout
			TweenAlpha tweenAlpha = child.GetChild(0).GetComponent<TweenAlpha>();
			if ( tweenAlpha == null )
				tweenAlpha = child.GetChild(0).gameObject.AddComponent<TweenAlpha>();
			
			tweenAlpha.duration = FadeTime;
			tweenAlpha.from = 1.0f;
			tweenAlpha.to = 0.0f;
			tweenAlpha.ResetToBeginning();
			
			// The coroutine waits FadeTime seconds, then cleans up only if this tween has ended.
			ScenarioUIMgr.Instance.StartCoroutine( OnFinishedFadeOut( data ) );
			
			tweenAlpha.enabled = true;
		}
	}
	
	/// <summary>
	/// Looks up the slot again after the wait. If the tween is still enabled, for example after
	/// ActiveImgOn reversed it, the portrait is left in place.
	/// </summary>
	public static IEnumerator OnFinishedFadeOut( sDataInfo data )
	{
		yield return new WaitForSeconds( FadeTime );
		
		GameObject obj = ScenarioUIMgr.Instance.GetObjectPos( data.ePos );
		GameObject goTexture = obj.transform.Find( "Texture_Character" ).gameObject;
		Transform child = null;
		if ( goTexture.transform.childCount > 0 )
		{
			child = goTexture.transform.GetChild(0);
		}
		
		if ( child == null )
			yield break;
		
		TweenAlpha tweenAlpha = child.GetChild(0).GetComponent<TweenAlpha>();
		if ( tweenAlpha != null )
		{
			if ( tweenAlpha.enabled == false )
			{
				if ( data.BooleanType2 )
				{
					goTexture.transform.localPosition = data.VectorType1;
				}
				
				// Destroy
				if ( goTexture.transform.childCount > 0 )
					GameObject.Destroy( goTexture.transform.GetChild(0).gameObject );
				
				switch ( data.ePos )
				{
				default:
					break;
				case EPosition.eLeft:
					_lastCharPrefabName0 = "";
					break;
				case EPosition.eRight:
					_lastCharPrefabName1 = "";
					break;
				case EPosition.eCenter:
					_lastCharPrefabName2 = "";
					break;
				}

				DelPositionOrder( data.ePos );
			}
		}
	}
	
	public static IEnumerator OnFinishedJumpOn( sDataInfo data )
	{
		// Waits for the upward half of the jump, then moves back to y 0 over the same time.
		yield return new WaitForSeconds( _JumpTime );
		
		GameObject obj = ScenarioUIMgr.Instance.GetObjectPos( data.ePos );
		GameObject goTexture = obj.transform.Find( "Texture_Character" ).gameObject;
		
		float jumpPos = 0.0f;
		iTween.MoveTo(goTexture.gameObject, iTween.Hash(
			"isLocal", true,
			"y", jumpPos,
			"time", _JumpTime,
			"easyType", iTween.EaseType.easeInCirc,
			"ignoretimescale", true)); // 타임스케일에 상관없이 동작하게끔
	}
	
	/// <summary>
	/// front=true appends to the end (drawn on top), false prepends; it returns early if the slot
	/// is already at that end. Depths are then rebuilt per index i: body 3i+1, other body sprites
	/// 3i+2, frame sprites 3i+3. E.g. [Right, Left] gives Right 1,2,3 and Left 4,5,6.
	/// </summary>
	public static void AddPositionOrder( EPosition ePos, bool front )
	{
		if ( front && _positionOrder.Last != null && _positionOrder.Last.Value == ePos )
		{
			return;
		}
		
		if ( !front && _positionOrder.First != null && _positionOrder.First.Value == ePos )
		{
			return;
		}
		
		DelPositionOrder( ePos );
		
		if ( front )
		{
			_positionOrder.AddLast( ePos );
		}
		else
		{
			_positionOrder.AddFirst( ePos );
		}
		
		// A lone slot keeps the depths set in its prefab.
		if ( _positionOrder.Count == 1 )
		{
			return;
		}
		
		int iOrder = 0;
		
		LinkedListNode<EPosition> next = _positionOrder.First;
		while ( next != null )
		{
			GameObject obj = ScenarioUIMgr.Instance.GetObjectPos( next.Value );
			GameObject goTexture = obj.transform.Find( "Texture_Character" ).gameObject;
			
			UISprite uiSprite = null;
			Transform tFrame = null;
			
			// The last child is used because a replaced predecessor is still a child until the end
			// of the frame.
			Transform tChild = goTexture.transform.GetChild( goTexture.transform.childCount - 1 );
			if ( tChild != null )
			{
				uiSprite = tChild.GetChild(0).GetComponent<UISprite>();
				if ( tChild.childCount > 1 )
				{
					tFrame = tChild.GetChild(1);
				}
			}
			
			if ( uiSprite != null )
			{
				uiSprite.depth = iOrder * 3 + 1;
				
				UISprite[] uiSpriteList = uiSprite.GetComponentsInChildren<UISprite>( true );
				for ( int i = 0; i < uiSpriteList.Length; i++ )
				{
					// GetComponentsInChildren includes the body sprite itself, so it is skipped to
					// keep depth 3i+1.
					if ( uiSpriteList[i] == uiSprite )
						continue;
					
					uiSpriteList[i].depth = iOrder * 3 + 2;
				}
			}
			
			if ( tFrame != null )
			{
				UISprite[] uiSpriteList = tFrame.GetComponentsInChildren<UISprite>( true );
				if ( uiSpriteList != null )
				{
					for ( int i = 0; i < uiSpriteList.Length; i++ )
					{
						uiSpriteList[i].depth = iOrder * 3 + 3;
					}
				}
			}
			
			iOrder++;
			
			next = next.Next;
		}
	}
	
	/// <summary>
	/// Removes the slot if present and does nothing otherwise; since AddPositionOrder always calls
	/// this first, each slot appears at most once.
	/// </summary>
	public static void DelPositionOrder( EPosition ePos )
	{
		LinkedListNode<EPosition> node = _positionOrder.Find( ePos );
		if ( node != null )
		{
			_positionOrder.Remove( node );
		}
	}
}
