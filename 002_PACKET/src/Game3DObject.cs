/*
 * Spawns effect prefabs for actors and sets their placement, scale, rotation and ownership. Most
 * creation paths load a prefab by resource path through jRes.LoadData_FX and pass it to
 * CreateEffectDetail. That method chooses a parent (the 3D camera, a named child bone, the shared
 * effect list or the owner transform), turns the local offset into world space with
 * GetEffectPosition, and plays and registers an ActorEffect. OnCreateEffect, OnActiveTrail and
 * OnCreateProjectile run on each step from frame prev to frame curr and decide when to spawn;
 * RangeEffectContainer keeps at most one live effect per EffectInfo while a frame range is active.
 * m_CreateIndex is shared by both creation methods, so every copy gets a distinct name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Game3DObject : Camera3D
{
	/// <summary>
	/// Counter appended to each copy's name by CreateHitEffect and CreateEffectDetail. It grows by
	/// one per copy and nothing here resets it, so copies of one prefab get names such as
	/// "Spark_0", "Spark_1" for the life of this object.
	/// </summary>
	private int m_CreateIndex;

	/// <summary>
	/// Instantiates ori under the shared effect list at a world position and rotation, keeping the
	/// prefab's local scale. It then plays the copy through an ActorEffect with the given scale and
	/// a base scale of 1. Returns the copy's transform, or null when ori is null or the
	/// instantiated object is not a GameObject.
	/// </summary>
	public Transform CreateHitEffect(GameObject ori, Vector3 pos, Quaternion rot, float scale)
	{
		if(ori == null)
		{
			return null;
		}
		
		GameObject copy = MonoBehaviour.Instantiate(ori) as GameObject;
		if(copy == null)
		{
			return null;
		}
		
		Transform copyTf = copy.transform;
		// The post-increment gives the first copy index 0. The counter advances before any later
		// step can fail.
		copyTf.name = ori.name + "_" + m_CreateIndex++;
		copyTf.localScale = ori.transform.localScale;
		// Assigning Transform.parent keeps the world pose, and position and rotation are then set
		// in world space. The final pose is therefore pos and rot whatever the effect list's own
		// transform is.
		copyTf.parent = CameraController.camera3d.m_EffectList;
		copyTf.position = pos;
		copyTf.rotation = rot;

		// An ActorEffect already on the prefab is reused; otherwise one is added, so Play always
		// has a target.
		ActorEffect ae = copy.GetComponent<ActorEffect>();
		if(ae == null)
		{
			ae = copy.AddComponent<ActorEffect> ();
		}
		
		ae.Play(scale,1);
		return copyTf;
	}
	
	/// <summary>
	/// Hiding is unconditional. Showing re-enables an object only if it has no DropItemTrailEffect
	/// or its trail reports IsActive, so an object whose trail is still inactive stays hidden.
	/// </summary>
	public void SetDropItemObjectActive(bool active)
	{
		if ( m_EffectList == null )
		{
			return;
		}
		
		// Passing true includes inactive children, which is what lets objects hidden by an earlier
		// call be found and shown again.
		DropItemObject[] objs = m_EffectList.transform.GetComponentsInChildren<DropItemObject>(true);
		if ( null != objs && objs.Length > 0 )
		{
			for (int inCounter = 0; inCounter < objs.Length; ++inCounter)
			{
				GameObject tmpObj = objs[inCounter].gameObject;
				if ( null != tmpObj )
				{
					DropItemTrailEffect trail = tmpObj.GetComponent<DropItemTrailEffect>();
					if ( true == active)
					{
						if ( null == trail || trail.IsActive() )
						{
							tmpObj.SetActive(true);
						}
					}
					else
					{
						tmpObj.SetActive(false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Central spawn routine. forward, right and height are offsets along the reference transform's
	/// own axes, and rotate is an Euler angle in degrees. The int flags count as on when non-zero,
	/// except playCancel and dummyChase, which must equal 1. transformName chooses the branch:
	/// "CAMERA", a named child, an indicated target when indicate is set, or form itself.
	/// Afterwards the offset and scale are applied, and unless the copy carries ActorGravity or
	/// ActorBullet it is played and registered with the owner's ActorController. Returns the copy,
	/// or null when ori is null or AddChild yields nothing.
	/// </summary>
	public Transform CreateEffectDetail(GameObject	ori,
	                                    Transform  form,
	                                    float 	forward,
	                                    float 	right,
	                                    float 	height,
	                                    Vector3	rotate,
	                                    float	datascale,
	                                    int		dummyChase,
	                                    EFFECT_DUMMY	dummyName,
	                                    int		playCancel,
	                                    string	transformName,
	                                    int		attachObj = 0,
	                                    int		localRotate = 0,
	                                    int		indicate	= 0,
	                                    int		ground		= 0,
	                                    EFFECT_DESTROY_TYPE destroyType = EFFECT_DESTROY_TYPE.None,
	                                    float		destroyArgu = 0.0f,
	                                    int isDeleteAfterParticleEnd = 0,
	                                    int signalIndex = 0)
	{
		if(ori == null)
		{
			return null;
		}
		
		// The offset is built in local axes. For example, forward 2, right 0 and height 1 give (0,
		// 1, 2), which GetEffectPosition later rotates to the reference transform's facing.
		Vector3 anker = Vector3.forward * (forward) +
						Vector3.right * (right) +
						Vector3.up * (height);
		
		GameObject copy;
		Transform copyTf;
		
		// The match must be exact. In this branch the copy is parented to the 3D camera and placed
		// at the camera's position and facing. form is reassigned to the camera transform, so the
		// scale and rotation steps below read the camera instead of the actor.
		if ( transformName == "CAMERA" )
		{
			// Note: 縦持ちの場合は半分の距離にして、画面真ん中あたりにする
			if (RotationManager.Instance.isLandscape == false)
			{
				// Only the forward term is rebuilt, at twice its value: forward 3 becomes 6, while
				// right and height keep their values.
				anker = Vector3.forward * (forward * 2.0f) + Vector3.right * (right) + Vector3.up * (height);		// 高さはそのまま
			}
			copy = NGUITools.AddChild(CameraController.camera3d.gameObject, ori);
			if(copy == null)
			{
				return null;
			}

			copy.transform.position = CameraController.camera3d.gameObject.transform.position;
			copy.transform.forward = CameraController.camera3d.gameObject.transform.forward;

			form = CameraController.camera3d.gameObject.transform;
			
			anker = GetEffectPosition(form, anker, ground);
		}
		else if (transformName != string.Empty)		// マスタデータのdummy指定にキーがかかれている場合
		{
			// The search covers form and all its descendants, so the name may also match form
			// itself.
			Transform tForm = FindChildByName(transformName, form);
			
			// With no matching child, the effect is placed at form's position in the shared list,
			// and the offset is computed from form.
			if ( tForm == null )
			{
				//ぶら下げる対象がいない
				//※ぶら下げる対象が指定されているが未実装の場合もココ（
				copy = NGUITools.AddChild(CameraController.camera3d.m_EffectList.gameObject, ori);
				if ( copy == null )
				{
					return null;
				}
				copy.transform.position = form.position;
				//位置計算
				anker = GetEffectPosition(form, anker, ground);
			}
			else
			{
				if ( attachObj == 0 )	//独立エフェクトとして表示する
				{
					copy = NGUITools.AddChild(CameraController.camera3d.m_EffectList.gameObject, ori);
					if(copy == null)
					{
						return null;
					}
					copy.transform.position = tForm.position;
				}
				else	//指定ダミーにぶら下げて表示する
				{
					// No world position is set here. The copy keeps the local placement AddChild
					// gives it under the bone, and the offset is added further down.
					copy = NGUITools.AddChild(tForm.gameObject, ori);
					if(copy == null)
					{
						return null;
					}
				}
				
				//位置計算
				anker = GetEffectPosition(tForm, anker, ground);
			}
		}
		else if ( indicate != 0 )
		{
			copy = NGUITools.AddChild(CameraController.camera3d.m_EffectList.gameObject, ori);
			if(copy == null)
			{
				return null;
			}
			
			//敵の方へ出す編
			ActorController ac = form.GetComponent<ActorController>();
			// The effect goes to the actor's current target when there is one; otherwise it goes
			// to form's position. The offset below is still rotated by form, not by the target.
			if(ac != null && ac.actor.DebugGetTarget() != null)
			{
				copy.transform.position = ac.actor.DebugGetTarget().transform.position;
			}
			else
			{
				copy.transform.position = form.position;
			}
			
			anker = GetEffectPosition(form, anker, ground);
		}
		else
		{
			if ( attachObj == 0 )			//独立エフェクトとして出す
			{
				copy = NGUITools.AddChild(CameraController.camera3d.m_EffectList.gameObject, ori);
				if(copy == null)
				{
					return null;
				}
				
				copy.transform.position = form.position;
			}
			else								//ぶら下げる
			{
				copy = NGUITools.AddChild(form.gameObject, ori);
				if(copy == null)
				{
					return null;
				}
			}
			
			//位置計算
			anker = GetEffectPosition(form, anker, ground);
		}


		// Only form's x scale is used, and it applies uniformly. A form scaled 1.5 turns offset
		// (0, 1, 2) into (0, 1.5, 3). In the camera branch this is the camera's scale.
		Vector3 scale = form.localScale;
		anker *= scale.x;
		copyTf = copy.transform;
		copyTf.name = ori.name + "_" + m_CreateIndex++;
		// For a prefab with x scale 1, datascale 2 and form x scale 1.5, the copy's scale is 3 on
		// each axis. A prefab whose x scale is not positive falls back to form's full local scale
		// times datascale.
		if( ori.transform.localScale.x > 0.0f )
		{
			copyTf.localScale = ori.transform.localScale * datascale * scale.x;
		}
		else
		{
			copyTf.localScale = form.localScale * datascale;
		}
		
		//キャラが0,0に居ないケースの容易
		copyTf.position += anker;

		//別処理でこのスクリプトがあるかが確実に分からないので、最後に足場の位置にあわせてY値を調整する。
		if( ground != 0 )
		{
			// The copy's Y is replaced by the offset's Y, which GetEffectPosition set from the
			// ground hit. At scale 1, ground at y 2 and height 0.5 place the effect at y 2.5.
			Vector3 pos = copyTf.position;
			pos.y = anker.y;
			copyTf.position = pos;
		}
		
		if ( GameTestProperty.bSimulationMode == true )
		{
			if ( SimulationManager.instance.bHost == false )
			{
			}
		}
		// With localRotate 0, the world rotation is form's rotation at spawn time followed by the
		// Euler offset. Otherwise the angle is applied relative to whichever parent the copy was
		// given: camera, bone, effect list or form.
		if(localRotate == 0)
		{
			copyTf.rotation = form.rotation * Quaternion.Euler(rotate);
		}
		else
		{
			copyTf.localRotation = Quaternion.Euler(rotate);
		}
		
		// Objects that carry ActorGravity or ActorBullet get no ActorEffect from this method and
		// are neither played nor registered with the owner.
		if ( null != copy.GetComponent<ActorGravity>() )
		{}
		else if ( null != copy.GetComponent<ActorBullet>() )
		{}
		else 
		{
			ActorEffect ae = copy.GetComponent<ActorEffect>();
			if(ae == null)
			{
				ae = copy.AddComponent<ActorEffect> ();
			}

			// playCancel 1 marks the effect as cancellable. It is handed to the owner through
			// AddActorEffect only when dummyChase is also 1.
			ae.IsPlayCancel = (playCancel == 1) ? true : false;
			ae.Play(datascale, scale.x);
			
			ActorController ac = form.GetComponent<ActorController>();
			// Registration, the indicated position and the destroy rules all depend on form having
			// an ActorController. Without one, the effect is only played.
			if ( ac != null )
			{
				if (dummyChase == 1 && playCancel == 1)
				{
					ac.AddActorEffect(ae);
				}
				
				if (indicate != 0)
				{
					// The final world spawn position is stored as the actor's indicated target
					// position, after the offset and ground adjustment.
					ac.actor.indicatedTargetPosition = copyTf.position;
				}
				
				// Only Time and ActionChange give the effect a destroy rule with destroyArgu and
				// register it as a loop effect under signalIndex. Every other destroy type leaves
				// the effect to ActorEffect alone.
				switch ( destroyType )
				{
					case EFFECT_DESTROY_TYPE.Time:
						ae.SetDestroyType ( destroyType, destroyArgu, isDeleteAfterParticleEnd );
						ac.SetLoopEffectByTime ( ae, signalIndex );
						break;
					case EFFECT_DESTROY_TYPE.ActionChange:
						ae.SetDestroyType ( destroyType, destroyArgu, isDeleteAfterParticleEnd );
						ac.SetLoopEffectInActionChange ( ae, signalIndex );
						break;
				}
			}
		}
		
		return copyTf;
	}

	/// <summary>
	/// エフェクトの適正ポジション取得
	/// </summary>
	/// <returns>The effect position.</returns>
	/// <param name="form">基準Transform（キャラクター、カメラなど）</param>
	/// <param name="pos">本来のアンカー。これをTransformに合わせて移動した物を返す</param>
	/// <param name="ground">Ground.</param>
	Vector3 GetEffectPosition(Transform form, Vector3 pos, int ground)
	{
		Vector3 anker = form.TransformDirection(pos);
		
		if ( ground != 0 )
		{
			// The mask holds only the PropGround layer bit, so other colliders under the character
			// cannot stop the ray.
			int mask = 1 << LayerMask.NameToLayer("PropGround");
			//ポジションに対しての光線判定（ちょっと上から急落下状態
			RaycastHit hit;
			// The ray starts 10 units above the offset point and looks only at the PropGround
			// layer. The offset is a direction from TransformDirection, so it is added to the base
			// position to cast the ray under the character. When nothing is hit, the
			// Y stays as the rotated offset.
			if (Physics.Raycast (form.position + anker + new Vector3(0, 10, 0), -Vector3.up, out hit, float.PositiveInfinity, mask)) 
			{
				// Ground height plus the unrotated height: ground at y 2 with height 0.5 gives
				// 2.5. X and Z keep the rotated offset.
				anker.y = hit.point.y + pos.y;
			}
		}
		
		return anker;
	}

	/// <summary>
	/// 一定時間で自動的に削除する
	/// </summary>
	/// <param name="objTf">対象</param>
	/// <param name="timeToDestory">寿命</param>
	public void SetAutoDestory(Transform objTf, float timeToDestory = 10f)
	{
		if(objTf != null)
		{
			DestroyAfterTime da = objTf.GetComponent<DestroyAfterTime>();
			if(da == null)
			{
				da = objTf.gameObject.AddComponent<DestroyAfterTime>();
				da.lifetime = timeToDestory;
			}
		}
	}
	
	/// <summary>
	/// Loads the prefab named in the EffectObject and passes each of its fields to
	/// CreateEffectDetail, with index used as signalIndex. Returns null if the prefab does not
	/// load.
	/// </summary>
	public Transform CreateEffectObject(Transform form, EffectObject data, int index)
	{
		GameObject ori = jRes.LoadData_FX<GameObject>(data.name);
		if(ori == null)
		{
			return null;
		}
		
		return CreateEffectDetail(ori,
								  form,
								  data.forward,
								  data.right,
								  data.height,
								  data.rotate,
								  data.scale,
								  data.dummyChase,
								  data.dummyName,
								  data.playCancel,
								  data.transformName,
								  data.isAttachObj,
								  data.isLocalRotate,
								  data.isIndicate,
								  data.isGround,
								  data.destroyType,
								  data.destroyArgu,
								  data.isDeleteAfterParticleEnd,
								  index);
	}

	/// <summary>
	/// Same as CreateEffectObject, except the prefab path is supplied separately. The elemental
	/// cases use it with a path derived from the effect name and the actor's elemental type.
	/// </summary>
	private Transform CreateEffectObjectWithName(Transform form, EffectObject data, string inPrefabName, int index)
	{
		GameObject ori = jRes.LoadData_FX<GameObject>(inPrefabName);
		if(ori == null)
		{
			return null;
		}
		
		return CreateEffectDetail(ori,
		                          form,
		                          data.forward,
		                          data.right,
		                          data.height,
		                          data.rotate,
		                          data.scale,
		                          data.dummyChase,
		                          data.dummyName,
		                          data.playCancel,
		                          data.transformName,
		                          data.isAttachObj,
		                          data.isLocalRotate,
		                          data.isIndicate,
		                          data.isGround,
		                          data.destroyType,
		                          data.destroyArgu,
		                          data.isDeleteAfterParticleEnd,
		                          index);
	}

	/// <summary>
	/// Types not listed here return string.Empty, and each caller in this class treats that as "no
	/// hit effect".
	/// </summary>
	public static string GetHitEffectPrefab(HitEffectType type)
	{
		switch (type)
		{
		case HitEffectType.LastKill:
			return "FX/FX_Prefab/share/final_Hit2";		// アムリタ
		case HitEffectType.Stun:
			return "FX/FX_Prefab/share/SuperAmor_Break";	// 剛体崩壊エフェクト
		case HitEffectType.BossPartsBreak:
			return "FX/FX_Prefab/share/break_parts_burst";	// ボス部位破壊
		case HitEffectType.Hit_Critical_Void:
			return "FX/FX_Prefab/Non_Player/share/NPC_Share_Hit_Void_cri";
		case HitEffectType.Hit_Critical_Wind:
			return "FX/FX_Prefab/Non_Player/share/NPC_Share_Hit_Wind_cri";
		case HitEffectType.Hit_Critical_Fire:
			return "FX/FX_Prefab/Non_Player/share/NPC_Share_Hit_Fire_cri";
		case HitEffectType.Hit_Critical_Ice:
			return "FX/FX_Prefab/Non_Player/share/NPC_Share_Hit_Ice_cri";
		case HitEffectType.Hit_Critical_Light:
			return "FX/FX_Prefab/Non_Player/share/NPC_Share_Hit_Light_cri";
		case HitEffectType.Hit_Critical_Dark:
			return "FX/FX_Prefab/Non_Player/share/NPC_Share_Hit_Dark_cri";
		case HitEffectType.Hit_Void:
			return "FX/FX_Prefab/Non_Player/share/NPC_Share_Hit_Void";
		case HitEffectType.Hit_Wind:
			return "FX/FX_Prefab/Non_Player/share/NPC_Share_Hit_Wind";
		case HitEffectType.Hit_Fire:
			return "FX/FX_Prefab/Non_Player/share/NPC_Share_Hit_Fire";
		case HitEffectType.Hit_Ice:
			return "FX/FX_Prefab/Non_Player/share/NPC_Share_Hit_Ice";
		case HitEffectType.Hit_Light:
			return "FX/FX_Prefab/Non_Player/share/NPC_Share_Hit_Light";
		case HitEffectType.Hit_Dark:
			return "FX/FX_Prefab/Non_Player/share/NPC_Share_Hit_Dark";
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Spawns the hit effect at the child named "Bip01" under form, in world space, with no offset.
	/// If no such child exists, it falls back to form's own position.
	/// </summary>
	public void CreateHitEffectObject(Transform form, HitEffectType type, float effectScale)
	{
		string name = GetHitEffectPrefab(type);
		if (name == string.Empty)
		{
			return;
		}
		
		GameObject ori = jRes.LoadData_FX<GameObject>(name);
		if(ori == null)
		{
			return;
		}
		
		CreateEffectDetail(ori,
		                   form,
		                   0,
		                   0,
		                   0,
		                   Vector3.zero,
		                   effectScale,
		                   0,
		                   EFFECT_DUMMY.None,
		                   0,
		                   "Bip01",
		                   0,
		                   0,
		                   0,
		                   0,
		                   EFFECT_DESTROY_TYPE.None,
		                   0.0f,
		                   0,
						   0);
	}

	/// <summary>
	/// The effect is pushed forward from the instigator by the XZ distance to the target, less the
	/// target's radius times SuperArmorDistRate. Distance 5, radius 1 and rate 1 give 4. The offset
	/// follows the instigator's facing, not the exact line to the target. The height is the
	/// target's controller centre Y times SuperArmorHeightRate.
	/// </summary>
	public void CreateHitEffectObject(ActorController inTarget, Transform inInstigator, HitEffectType inType, float inEffectScale)
	{
		// 制動可
		string name = GetHitEffectPrefab(inType);
		if (name == string.Empty)
		{
			return;
		}
		
		GameObject ori = jRes.LoadData_FX<GameObject>(name);
		if(ori == null)
		{
			return;
		}
		
		// 制動時エフェクト表示位置調整
		float superArmorDistance = GameUtility.DistanceXZ(inTarget.transform.position, inInstigator.position);
		superArmorDistance -= inTarget.characterController.radius * GameManager.instance.gameSetupTable.SuperArmorDistRate;
		float superArmorHeight = inTarget.characterController.center.y * GameManager.instance.gameSetupTable.SuperArmorHeightRate;

		CreateEffectDetail(ori,
		                   				inInstigator,
		                   				superArmorDistance,
		                   				0,
		                   				superArmorHeight,
		                   				Vector3.zero,
		                   				inEffectScale,
		                   				0,
		                   				EFFECT_DUMMY.None,
		                   				0,
		                   				string.Empty,
		                   				0,
		                   				0,
		                   				0,
		                   				0,
		                   				EFFECT_DESTROY_TYPE.None,
		                                0.0f,
										0,
										0);		
	}

	public void CreateHitEffectObject(Transform form, ActorCombineAttack inData, HitEffectType inType, float inEffectScale)
	{
		// 制動可
		if (inData.angleRange == 0.0f)
		{
			return;
		}
		
		string name = GetHitEffectPrefab(inType);
		if (name == string.Empty)
		{
			return;
		}
		
		GameObject ori = jRes.LoadData_FX<GameObject>(name);
		if(ori == null)
		{
			return;
		}
		
		// 攻撃判定データから飛ばす位置計算
		float superArmorDistance = (inData.farDistance + inData.nearDistance) * 0.5f + inData.offsetForward;
		float superArmorSideway = inData.offsetRight;
		float superArmorHeight = (inData.heightMin + inData.heightMax) * 0.5f;
		CreateEffectDetail(ori,
		                   form,
		                   superArmorDistance,
		                   superArmorSideway,
		                   superArmorHeight,
		                   Vector3.zero,
		                   inEffectScale,
						   0,
		                   EFFECT_DUMMY.None,
						   0,
		                   string.Empty,
		                   0,
		                   0,
						   0,
						   0,
						   EFFECT_DESTROY_TYPE.None,
						   0.0f,
		                   0,
						   0);
	}

	
	/// <summary>
	/// Spawns the bullet's own hit effect at the bullet's transform, with no offset and scale 1. It
	/// returns null when the bullet has no hit effect set.
	/// </summary>
	public Transform CreateEffectBullet(ActorBullet bullet)
	{
		return CreateEffectDetail(bullet.m_HitEffect,
								  bullet.transform,
								  0,
								  0,
								  0,
								  Vector3.zero,
								  1.0f,
								  0,
								  EFFECT_DUMMY.None,
								  0,
								  string.Empty,
								  0,
								  0,
								  0,
								  0,
								  EFFECT_DESTROY_TYPE.None,
								  0.0f,
								  0,
								  0);
	}
	
	/// <summary>
	/// Destroys every child of the camera's effect list. Unity defers the destruction to the end of
	/// the frame, so the children stay enumerable during the loop.
	/// </summary>
	public void RemoveEffect()
	{
		foreach(Transform copy in CameraController.camera3d.m_EffectList)
		{
			MonoBehaviour.DestroyObject(copy.gameObject);
		}
	}

	/// <summary>
	/// Holds one spawned transform per EffectInfo for frame-range effects. This stops an effect
	/// being spawned twice while its range is active and lets it be removed when the range ends.
	/// Keys are matched by EffectInfo's equality.
	/// </summary>
	public class RangeEffectContainer
	{
		public Dictionary<EffectInfo,Transform> dicRangeEffect = new Dictionary<EffectInfo, Transform>();

		public bool ContainsKey(EffectInfo ei)
		{
			if( dicRangeEffect.ContainsKey(ei) )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The first registration wins; a second effect for the same key is not stored.
		/// </summary>
		public void AddRangeEffect(EffectInfo ei,Transform t)
		{
			if( dicRangeEffect.ContainsKey(ei) )
			{
				return;
			}

			dicRangeEffect.Add(ei,t);
		}

		/// <summary>
		/// With isDeleteAfterParticleEnd 0, the effect is destroyed at once. Otherwise emission
		/// stops so existing particles can finish, and a copy without an ActorEffect is destroyed
		/// instead. The entry is removed in every case.
		/// </summary>
		public void DeleteRangeEffect(EffectInfo ei)
		{
			if( dicRangeEffect.ContainsKey(ei) )
			{
				// Unity's null check is also true for destroyed objects, so an effect that is
				// already gone is skipped but still unregistered.
				if( dicRangeEffect[ei]!=null )
				{
					if( ei.effectObject.isDeleteAfterParticleEnd==0 )
					{
						MonoBehaviour.Destroy( dicRangeEffect[ei].gameObject );
					}
					else
					{
						ActorEffect ae  = dicRangeEffect[ei].GetComponent<ActorEffect>();
						if( ae!=null )
						{
							ae.StopEmit();
						}
						else
						{
							MonoBehaviour.Destroy( dicRangeEffect[ei].gameObject );
						}
					}
				}
				dicRangeEffect.Remove(ei);
			}
		}

		/// <summary>
		/// Applies the same stop-or-destroy rule to each entry, then empties the map. The loop
		/// itself never changes the dictionary, so it is cleared only after enumeration.
		/// </summary>
		public void ClearRangeEffect()
		{
			foreach(KeyValuePair<EffectInfo,Transform> item in dicRangeEffect)
			{
				if( item.Value!=null )
				{
					if( item.Key.effectObject.isDeleteAfterParticleEnd==0 )
					{
						MonoBehaviour.Destroy( item.Value.gameObject );
					}
					else
					{
						ActorEffect ae  = item.Value.GetComponent<ActorEffect>();
						if( ae!=null )
						{
							ae.StopEmit();
						}
						else
						{
							MonoBehaviour.Destroy( item.Value.gameObject );
						}
					}
				}
			}

			dicRangeEffect.Clear();
		}
	}


	/// <summary>
	/// Called for each animation step from frame prev to curr. Loop effects of type Time or
	/// ActionChange are skipped unless the controller allows another one for index. One-shot kinds
	/// spawn when IsFramePass reports that uei.frame was crossed. The range kinds create on
	/// entering their window and delete on leaving it, with container holding the live copy in
	/// between.
	/// </summary>
	public void OnCreateEffect(ActorController actorController, EffectInfo uei, int prev, int curr, RangeEffectContainer container,int index)
	{
		switch(uei.effectObject.destroyType)
		{
			case EFFECT_DESTROY_TYPE.Time:
				if ( false == actorController.IsCreatableLoopEffectByTime ( index ) )
				{
					return;
				}
				break;
			case EFFECT_DESTROY_TYPE.ActionChange:
				if ( false == actorController.IsCreatableLoopEffectByActionChange ( index ) )
				{
					return;
				}
				break;
		}
		
		switch(uei.action)
		{
			case AniIdKind.EFFECT:
			case AniIdKind.BULLET:
				if(GameUtility.IsFramePass(uei.frame, prev, curr))
				{
					if(uei.effectObject.name.Length > 0)
					{
						//攻撃時のみカメラエフェクトOFF
						if( actorController.actor.IsPlayingSpecialAction()==true &&
							actorController.actor.controllerType != CharacterControllerType.PLAYER &&
							uei.effectObject.transformName == "CAMERA" )
						{
							break;
						}
						
						Transform form = actorController.transform;
						// In simulation mode, a simulated actor's own transform is snapped to
						// targetRotation before spawning. This changes the actor itself, not only
						// the effect.
						if ( GameTestProperty.bSimulationMode == true &&  
						     actorController.actor.controllerType == CharacterControllerType.SIMULATE)
						{
							form.rotation = actorController.actor.targetRotation;
						}
						
						CreateEffectObject(form, uei.effectObject, index);
					}
				}
				break;
				
			case AniIdKind.EFFECT_ELEMENTAL:
				if(GameUtility.IsFramePass(uei.frame, prev, curr))
				{
					if(uei.effectObject.name.Length > 0)
					{
						//攻撃時のみカメラエフェクトOFF
						if( actorController.actor.IsPlayingSpecialAction()==true &&
						   actorController.actor.controllerType != CharacterControllerType.PLAYER &&
						   uei.effectObject.transformName == "CAMERA" )
						{
							break;
						}

						string saveFilePath;
						saveFilePath = StaticFunction.GetPrefabNameByElementalType ( uei.effectObject.name, actorController.actor.GetElementalType() );
						
						Transform form = actorController.transform;
						if ( GameTestProperty.bSimulationMode == true &&  
						    actorController.actor.controllerType == CharacterControllerType.SIMULATE)
						{
							form.rotation = actorController.actor.targetRotation;
						}
						
						CreateEffectObjectWithName(form, uei.effectObject, saveFilePath, index);
					}
				}
				break;
				
			case AniIdKind.EFFECT_COMPLETE:

				if(GameUtility.IsFramePass(uei.frame, prev, curr))
				{
					if(uei.effectObject.name.Length > 0)
					{
						//攻撃時のみカメラエフェクトOFF
						if( actorController.actor.IsPlayingSpecialAction()==true &&
						    actorController.actor.controllerType != CharacterControllerType.PLAYER &&
						    uei.effectObject.transformName == "CAMERA" )
						{
							break;
						}


						// A completion effect appears only after the mission is cleared, and only
						// on the actor whose monster id matches the clear target.
						if(GameManager.instance.questManager.IsClearMission () == false)
						{
							break;
						}

						if(actorController.actor.GetMonsterId() != GameManager.instance.questManager.clearMissionTargetMonsterId)
						{
							break;
						}

						CreateEffectObject(actorController.transform, uei.effectObject, index);
					}
				}
				break;

			case AniIdKind.GHOST_IMAGE:
				if(GameUtility.IsFramePass(uei.frame, prev, curr))
				{
					ActorAction action = actorController.GetAction();
					if(action != null)
					{
						// The ghost image reuses the effect fields: forward, right and height
						// become the red, green and blue of the colour, and isAttachObj, scale and
						// particleScale are passed through.
						actorController.CreateGhostImage(action.name, curr, uei.effectObject.isAttachObj, new Color(uei.effectObject.forward, uei.effectObject.right, uei.effectObject.height), uei.effectObject.scale, uei.effectObject.particleScale);

					}
				}
			break;

			case AniIdKind.EFFECT_RANGE:

				// The code spawns when IsFrameEnter returns 1 and deletes when it returns 2; any
				// other result does nothing on this step.
				switch(GameUtility.IsFrameEnter(uei.frame,uei.frameEnd,prev,curr))
				{
				case 1:
					if(uei.effectObject.name.Length > 0)
					{
						if( container.ContainsKey(uei) )
						{
							// This break leaves only the inner switch. An effect already
							// registered for this EffectInfo is not spawned again.
							break;
						}

						Transform form = actorController.transform;
						if ( GameTestProperty.bSimulationMode == true &&  
							 actorController.actor.controllerType == CharacterControllerType.SIMULATE)
						{
							form.rotation = actorController.actor.targetRotation;
						}
						
						Transform t = CreateEffectObject(form, uei.effectObject, index);
						if( t!=null )
						{
							container.AddRangeEffect(uei,t);
						}
					}
					break;
				case 2:
					container.DeleteRangeEffect(uei);
					break;
				}
				break;

			case AniIdKind.EFFECT_RANGE_ELEMENTAL:
				switch(GameUtility.IsFrameEnter(uei.frame,uei.frameEnd,prev,curr))
				{
				case 1:
					if(uei.effectObject.name.Length > 0)
					{
						if( container.ContainsKey(uei) )
						{
							break;
						}

						Transform form = actorController.transform;
						if ( GameTestProperty.bSimulationMode == true &&  
						     actorController.actor.controllerType == CharacterControllerType.SIMULATE)
						{
							form.rotation = actorController.actor.targetRotation;
						}
						
						string fileName = StaticFunction.GetPrefabNameByElementalType ( uei.effectObject.name, actorController.actor.GetElementalType() );
						
						Transform t = CreateEffectObjectWithName(form, uei.effectObject, fileName, index);
						if( t!=null )
						{
							container.AddRangeEffect(uei,t);
						}
					}
					break;
				case 2:
					container.DeleteRangeEffect(uei);
					break;
				}
				break;
		}
	}
	
	/// <summary>
	/// Enables a trail when frameStart is crossed and stops it when frameEnd is crossed. Both
	/// checks can run in the same call on the controller path. The path without a controller
	/// returns right after activating, so in that call its end check is not reached.
	/// </summary>
	public void OnActiveTrail(Transform form, ActorTrail data, int prev, int curr)
	{
		if(GameUtility.IsFramePass(data.frameStart, prev, curr))
		{
			switch(data.action)
			{
				case AniIdKind.TRAIL:
				case AniIdKind.TRAIL_SMOKE:
				case AniIdKind.TRAIL_SMOKEPLUME:
				case AniIdKind.TRAIL_SMOOTH:
					ActorController ac = form.GetComponent<ActorController>();
					if(ac != null)
					{
						// Only player actors get trails through the controller. For other actors
						// with a controller, the start branch does nothing.
						if ( ac.actor.actorType == ActorType.PLAYER )
						{
							PlayerActor pa = ac.actor as PlayerActor;
							if ( pa == null ) return;

							// The trail prefab comes from the player's elemental type. A type with
							// no trail name ends the call, including the end check.
							string trailName = GameTestProperty.GetTrailPrefabName ( pa.GetElementalType() );
							if ( string.IsNullOrEmpty ( trailName ) ) return;

							string prefabPath = string.Format("FX/FX_Prefab/Player/share/trail/{0}", trailName);

							// A trail is built once per name, on the named bone or the default
							// weapon bone, and then reused. Later starts only call OnActorTrail
							// with data.position.
							ActorController.TrailInfo info = ac.FindTrailEffect( trailName );
							
							if(info == null)
							{
								Transform bone = null;
								if ( !string.IsNullOrEmpty ( data.boneName ) )		// ボーン名指定されてる場合
								{
									bone = PathUtility.FindPath(form, data.boneName);
								}
								else	// 指定されてない旧データ対応
								{
									// 後は全部武器につける
									bone = PathUtility.FindPath(form, "~BoxBone01");
								}
								
								if(bone == null)
								{
									return;
								}
								
								GameObject ori = jRes.LoadData_FX<GameObject>(prefabPath);
								if( ori == null )
								{
									return;
								}
								
								GameObject copy = NGUITools.AddChild(bone.gameObject, ori);
								copy.name = trailName;
								ac.AddActorTrail ( trailName, copy, data.stopSmoothly );
							}
							ac.OnActorTrail ( trailName, data.position );
						}
					}
					else
					{
						// Without an ActorController, the trail is found by data.name under form
						// or created on a bone. Its position offset is added only at creation, and
						// every XWeaponTrail on it is activated.
						string trailName = data.name;
						
						string prefabPath = string.Format("FX/FX_Prefab/Player/share/trail/{0}", trailName);

						Transform target = FindChildByName ( trailName, form );
						if ( target == null )
						{
							Transform bone = null;
							if ( !string.IsNullOrEmpty ( data.boneName ) )		// ボーン名指定されてる場合
							{
								bone = PathUtility.FindPath(form, data.boneName);
							}
							else	// 指定されてない旧データ対応
							{
								// 後は全部武器につける
								bone = PathUtility.FindPath(form, "~BoxBone01");
							}
							
							if(bone == null)
							{
								return;
							}
							
							GameObject ori = jRes.LoadData_FX<GameObject>(prefabPath);
							if( ori == null )
							{
								return;
							}
							
							GameObject copy = NGUITools.AddChild(bone.gameObject, ori);
							copy.name = trailName;
							copy.transform.localPosition += data.position;
							target = copy.transform;
							Xft.XWeaponTrail xweaponTrail = copy.GetComponent<Xft.XWeaponTrail>();
							xweaponTrail.Init();

						}
						foreach ( Xft.XWeaponTrail xt in target.GetComponents<Xft.XWeaponTrail>() )
						{
							xt.Activate();
						}
						return;
					}
					break;
			}
		}
		
		if(GameUtility.IsFramePass(data.frameEnd, prev, curr))
		{
			// The controller path switches off its trails as a whole. The other path stops the
			// named trail with data.stopSmoothly.
			ActorController ac = form.GetComponent<ActorController>();
			if(ac != null)
			{
				ac.OffActorTrail();
			}
			else
			{
				string trailName = data.name;
				Transform target = FindChildByName ( trailName, form );
				if ( target == null )
				{
					return;
				}
				foreach ( Xft.XWeaponTrail xt in target.GetComponents<Xft.XWeaponTrail>() )
				{
					xt.StopSmoothly(data.stopSmoothly);
				}
			}
		}
	}
	
	/// <summary>
	/// When up.frame is crossed, the projectile prefab is instantiated unparented, given a
	/// Projectile component if it has none, and initialised with the data and form. ac is looked up
	/// on form or its parents. The delay check and the elemental branch read ac.actor, so those
	/// paths need an ActorController above form.
	/// </summary>
	public void OnCreateProjectile(Transform form, ActorProjectile up, int prev, int curr)
	{
		if(!GameUtility.IsFramePass(up.frame, prev, curr))
			return;

		if(up.name.Length == 0)
			return;
		
		ActorController ac = GameUtility.GetComponentInParent<ActorController>(form);
		//ディレイしない弾だったら生成してしまってるかどうかを確認する。
		//※連打でチャージKILLが設定されてる場合、ディレイ中の弾は生成された事になってるので
		//連打した時に生成してしまってるならする必要ない的なコト。
		if ( up.bulletDelayTime > 0.0f && 
			 up.bulletDelayId != 0 &&
			 ac.actor.IsExistDelayedProjectile(up.bulletDelayId) )
		{
			return;
		}

		GameObject ori = null;
		if(up.action == AniIdKind.PROJECTILE_ELEMENTAL)
		{
			ElementalType elementalType = ac.actor.GetElementalType();
			// A non-zero savedChargingElemental makes the prefab use the element saved at charge
			// time instead of the actor's current one.
			if ( 0 != up.savedChargingElemental )		// 過去チャージ属性のサーチ OFF の場合は、現在のをそのまま ⇒ チャージ中に属性変更したもの
			{
				elementalType = ac.actor.statusEffect.GetSavedChargingElementalType();		// updset_chargedelemental 中に属性変更することができず、ちゃんとチャージ時の属性を取れる
			}

			string saveFilePath = StaticFunction.GetPrefabNameByElementalType ( up.name, elementalType );
			ori = jRes.LoadData_FX<GameObject>(saveFilePath);
		}
		else
		{
			ori = jRes.LoadData_FX<GameObject>(up.name);
		}
		
		if(ori == null)
			return;
		
		GameObject copy = MonoBehaviour.Instantiate(ori) as GameObject;
		if(copy == null)
			return;

		if ( copy.GetComponent<Projectile>()==null ) 
		{
			copy.AddComponent<Projectile>();
		}
		copy.GetComponent<Projectile>().InitProjectile ( up, form );

	}
	
	/// <summary>
	/// Depth-first search that tests the node itself before its children and visits children from
	/// last to first. With duplicate names, a match under a later sibling wins over one under an
	/// earlier sibling.
	/// </summary>
	public static Transform FindChildByName(string str, Transform form)
	{
		if(form.name.CompareTo(str) == 0)
		{
			return form;
		}
		for(int i = form.childCount - 1; i >= 0; i--)
		{
			Transform child;
			if((child = FindChildByName(str, form.GetChild(i))) != null)
			{
				return child;
			}
		}

		return null;
	}
	
	
	/// <summary>
	/// Plays the fixed spawn prefab at form's position, with no offset, scaled by datascale.
	/// </summary>
	public void CreateSpawnEffect(Transform form, float datascale)
	{
		string name = "FX/FX_Prefab/Non_Player/share/NPC_Share_SpawnFX_02";
		
		GameObject ori = jRes.LoadData_FX<GameObject>(name);
		if(ori == null)
		{
			return;
		}
		
		CreateEffectDetail(ori,
		                   form,
		                   0, 
		                   0, 
		                   0,
		                   Vector3.zero,
		                   datascale,
		                   0, 
		                   EFFECT_DUMMY.None,
		                   0,
		                   string.Empty,
		                   0,
		                   0,
		                   0,
		                   0,
		                   EFFECT_DESTROY_TYPE.None,
		                   0.0f,
		                   0,
						   0);

	}

	public void SetDropItem(ActorController uc)
	{
		switch(uc.actor.actorType)
		{
			case ActorType.ARMY:
 				break;
			
			case ActorType.MONSTER:
 				break;
		}
	}

	/// <summary>
	/// Affects every actor that has a renderer list. Players other than the attacker have their
	/// renderers and the first child of their shadow hidden on darken and shown again otherwise.
	/// Monsters and treasure boxes have _MainColor multiplied by about one third on darken and by 3
	/// on undarken, so calls must be paired: 0.9 becomes 0.3 and then 0.9 again. Two darkens in a
	/// row compound.
	/// </summary>
	public void ActorToDark(ActorController attacker, bool darken)
	{
		List<Actor> actorList = GameManager.instance.currentGameModeController.teamManager.allActorList;
		if ( actorList != null )
		{
			for ( int i=0; i<actorList.Count; ++i )
			{
				Actor actor = actorList[i];
				if ( actor.actorController.skinnedMeshRendererList == null )
				{
					continue;
				}

				if ( actor.actorType == ActorType.PLAYER )
				{
					if ( actor.actorController == attacker )
					{
						continue;
					}

					for ( int j=0; j<actor.actorController.skinnedMeshRendererList.Count; ++j )
					{
						Renderer smr = actor.actorController.skinnedMeshRendererList[j];

						// The expression equals !darken. The shadow child is toggled once per
						// renderer, which gives the same result each time.
						smr.enabled = ( darken ? 0 : 1 ) != 0;
						actor.actorController.actorShadow.transform.GetChild ( 0 ).gameObject.SetActive ( ( darken ? 0 : 1 ) != 0 );
					}
				}

				if ( actor.actorType == ActorType.MONSTER || 
					 actor.actorType == ActorType.TREASUREBOX)
				{
					for ( int j=0; j<actor.actorController.skinnedMeshRendererList.Count; ++j )
					{
						// Accessing material gives each renderer its own material instance, so
						// only these actors' colours change and shared materials are left alone.
						if ( actor.actorController.skinnedMeshRendererList[j].material.HasProperty ( "_MainColor" ) )
						{
							Color col = actor.actorController.skinnedMeshRendererList[j].material.GetColor ( "_MainColor" );
							actor.actorController.skinnedMeshRendererList[j].material.SetColor ( "_MainColor", darken ? col * 0.33333334f : col * 3f );
						}
					}
				}
			}
		}
	}

}
