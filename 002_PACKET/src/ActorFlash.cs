/*
 * Times short visual and gameplay reactions on an actor, driven by an external OnUpdate(deltaTime)
 * call rather than Unity's own update. Start backs up the rim-light range, intensity and colour
 * from the first renderer's material, falling back to the stage environment in mission-clear quest
 * mode. NewFlashPlay then runs a 0.3 second rim-light flash that ends by restoring those backups,
 * Warning runs a 0.8 second pulse on _WarningValue, and AttackStop and HitStop slow the actor
 * through its controller's actionStop until their timer ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorFlash : MonoBehaviour
{
	private ActorController	_actorController;
	private float	m_fAttackStop = 0f;
	
	private float _rimLightRangeBaseBackup = 0f;
	private float _rimLightIntensityBackup = 0f;
	private Color _rimLightColorBackup = Color.black;

	private float	m_HitWaitTimes = 0f;
	private float m_NewFlashRimRangeTime = 0f;
	private float m_WarningTime = 0f;

	// Use this for initialization
	void Start ()
	{
		_actorController = GameUtility.GetComponentInParent<ActorController>(transform);

		// Only the first renderer's material is sampled; its values are written back to every
		// material of every skinned mesh when a flash ends.
		List<Renderer> rendererList = GameUtility.GetRendererList(transform);
		if (rendererList.Count > 0) {
			Renderer renderer = rendererList[0];
			if (renderer != null) {
				Material material = renderer.material;
				if (material != null) {
					MissionClearQuestModeController controller = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
					if (material.HasProperty("CreatureRimLightRangeBase") == true) {
						_rimLightRangeBaseBackup = material.GetFloat("CreatureRimLightRangeBase");
					} else if (controller != null) {
						// The backup holds the reciprocal of the environment's
						// CreatureRimLightRange, not the value itself; with neither the property
						// nor such a controller, each backup keeps its field default.
						_rimLightRangeBaseBackup = 1 / controller.environment.m_stageEnvironment.CreatureRimLightRange;
					}

					if (material.HasProperty("CreatureRimLightIntensity") == true) {
						_rimLightIntensityBackup = material.GetFloat("CreatureRimLightIntensity");
					} else if (controller != null) {
						_rimLightIntensityBackup = controller.environment.m_stageEnvironment.CreatureRimLightIntensity;
					}

					if (material.HasProperty("CreatureRimLightColor") == true) {
						_rimLightColorBackup = material.GetColor("CreatureRimLightColor");
					} else if (controller != null) {
						_rimLightColorBackup = controller.environment.m_stageEnvironment.CreatureRimLightColor;
					}
				}
			}
		}
	}

	public void OnUpdate(float deltaTime)
	{
		// 타격에 의한 흔들림 남은 시간
		if( m_fAttackStop > 0 )
		{
			m_fAttackStop -= deltaTime;
			// When the stop expires, actionStop goes back to 1 after AttackStop had lowered it to
			// its stopRatio.
			if( m_fAttackStop < 0 )
			{
				m_fAttackStop = 0f;
				_actorController.actionStop = 1f;
			}
		}

		// This timer is only counted down and clamped at zero here; HitWaitTimes is what sets it.
		if( m_HitWaitTimes > 0 )
		{
			m_HitWaitTimes -= deltaTime;
			if( m_HitWaitTimes < 0 )
			{
				m_HitWaitTimes = 0;
			}
		}

		if (m_NewFlashRimRangeTime > 0) {
			m_NewFlashRimRangeTime -= deltaTime;
			if (m_NewFlashRimRangeTime < 0) {
				m_NewFlashRimRangeTime = 0f;
				// At the end of the flash, every material on every skinned mesh gets the backed-up
				// rim values again.
				for (int i = 0; i < _actorController.skinnedMeshRendererList.Count; i++) {
					Renderer renderer = _actorController.skinnedMeshRendererList[i];
					if (renderer == null) {
						continue;
					}

					for (int j = 0; j < renderer.materials.Length; j++) {
						renderer.materials[j].SetFloat("CreatureRimLightRangeBase", _rimLightRangeBaseBackup);
						renderer.materials[j].SetColor("CreatureRimLightColor", _rimLightColorBackup);
						renderer.materials[j].SetFloat("CreatureRimLightIntensity", _rimLightIntensityBackup);
					}
				}
			} else {
				// After the first step the ratio is below 1. While more than 0.1 second remains,
				// the flash is held at full strength (ratio 1), and over the last 0.1 second it
				// fades; for example, 0.05 left gives ratio 0.5, halfway between the backups and
				// the flash values.
				float ratio = m_NewFlashRimRangeTime / 0.3f;
				if (ratio != 1f) {
					if (m_NewFlashRimRangeTime > 0.1f) {
						ratio = 1f;
					} else {
						ratio = (m_NewFlashRimRangeTime) / 0.1f;
					}
					float lerpRimLightRangeBase = Mathf.Lerp(_rimLightRangeBaseBackup, 0f, ratio);
					// The range base is lerped toward 0, and its reciprocal is what gets written
					// to the materials.
					float lerpRimLight = 1 / lerpRimLightRangeBase;
					Color lerpRimLightColor = Color.Lerp(_rimLightColorBackup, HitActionProperty.HitFlashColor, ratio);
					// Intensity moves toward 1 and colour toward HitActionProperty.HitFlashColor
					// by the same ratio.
					float lerpRimLightIntensity = Mathf.Lerp(_rimLightIntensityBackup, 1.0f, ratio);
					for (int i = 0; i < _actorController.skinnedMeshRendererList.Count; i++) {
						Renderer renderer = _actorController.skinnedMeshRendererList[i];
						if (renderer == null) {
							continue;
						}

						for (int j = 0; j < renderer.materials.Length; j++) {
							renderer.materials[j].SetFloat("CreatureRimLightRangeBase", lerpRimLight);
							renderer.materials[j].SetColor("CreatureRimLightColor", lerpRimLightColor);
							renderer.materials[j].SetFloat("CreatureRimLightIntensity", lerpRimLightIntensity);
						}
					}
				}
			}
		}

		if (m_WarningTime > 0) 
		{
			m_WarningTime -= deltaTime;
			if( m_WarningTime < 0 )
			{
				// On expiry the warning value is reset to 0 on every material.
				m_WarningTime = 0f;

				for( int i = 0; i < _actorController.skinnedMeshRendererList.Count; i++ )
				{
					Renderer renderer = _actorController.skinnedMeshRendererList[i];
					if( renderer == null )
						continue;

					for( int j = 0; j < renderer.materials.Length; ++j )
					{
						renderer.materials[j].SetFloat("_WarningValue", 0.0f );
					}
				}
			}
			else
			{
				float _fWarningFlashRange = 0.0f;
				// beforeValue runs from 1 down to 0 over the 0.8 seconds. The first 10% ramps the
				// value up to 0.8, the middle holds 0.8, and the last 10% ramps it back to 0; for
				// example, 0.76 left gives 0.95 and a value of 0.4.
				float beforeValue = (m_WarningTime / 0.8f);
				if( beforeValue > 0.9f )
				{
					_fWarningFlashRange = ((1.0f - beforeValue) / (1.0f - 0.9f)) * 0.8f;
				}
				else if( beforeValue > 0.1f )
				{
					_fWarningFlashRange = 0.8f;
				}
				else
				{
					_fWarningFlashRange = ( beforeValue / 0.1f ) * 0.8f;
				}

				for( int i = 0; i < _actorController.skinnedMeshRendererList.Count; i++ )
				{
					Renderer renderer = _actorController.skinnedMeshRendererList[i];
					if( renderer == null )
						continue;

					for( int j = 0; j < renderer.materials.Length; ++j )
					{
						renderer.materials[j].SetFloat("_WarningValue", _fWarningFlashRange );
					}
				}
			}
		}
	}

	/// <summary>
	/// Picks the flash-rim-light variant of the shader matching the mesh's current material type;
	/// DIFFUSE_CUTOFF kinds other than 1SIDE and 2SIDE, and any unlisted type, fall through to the
	/// plain diffuse variant.
	/// </summary>
	Shader GetFlashRimLightShader(SkinnedMeshRenderer smr)
	{
		MaterialKind kind = GameResource.GetMaterialKind(smr.material);
		MaterialType type = GameResource.GetMaterialType(kind);
		switch (type) {
		case MaterialType.DIFFUSE_MASK:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.DIFFUSE_MASK_FLASH_RIMLIGHT));
		case MaterialType.DIFFUSE_MASK_NORMAL:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.DIFFUSE_MASK_NORMAL_FLASH_RIMLIGHT));
		case MaterialType.DIFFUSE_CUTOFF:
			switch (kind) {
			case MaterialKind.DIFFUSE_CUTOFF_1SIDE:
				return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.DIFFUSE_CUTOFF_1SIDE_FLASH_RIMLIGHT));
			case MaterialKind.DIFFUSE_CUTOFF_2SIDE:
				return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.DIFFUSE_CUTOFF_2SIDE_FLASH_RIMLIGHT));
			}
			break;
		case MaterialType.SPECULAR:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.SPECULAR_FLASH_RIMLIGHT));
		case MaterialType.SPECULAR_NORMAL:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.SPECULAR_NORMAL_FLASH_RIMLIGHT));
		case MaterialType.SPECULAR_MASK:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.SPECULAR_MASK_FLASH_RIMLIGHT));
		case MaterialType.SPECULAR_MASK_NORMAL:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.SPECULAR_MASK_NORMAL_FLASH_RIMLIGHT));
		case MaterialType.DIFFUSE_NORMAL:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.DIFFUSE_NORMAL_FLASH_RIMLIGHT));
		}

		return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.DIFFUSE_FLASH_RIMLIGHT));
	}

	/// <summary>
	/// Same mapping as GetFlashRimLightShader, but to the plain flash shader variants, with the
	/// same diffuse fallback.
	/// </summary>
	Shader GetFlashShader(SkinnedMeshRenderer smr)
	{
		MaterialKind kind = GameResource.GetMaterialKind(smr.material);
		MaterialType type = GameResource.GetMaterialType(kind);
		switch (type) {
		case MaterialType.DIFFUSE_MASK:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.DIFFUSE_MASK_FLASH));
		case MaterialType.DIFFUSE_MASK_NORMAL:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.DIFFUSE_MASK_NORMAL_FLASH));
		case MaterialType.DIFFUSE_CUTOFF:
			switch (kind) {
			case MaterialKind.DIFFUSE_CUTOFF_1SIDE:
				return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.DIFFUSE_CUTOFF_1SIDE_FLASH));
			case MaterialKind.DIFFUSE_CUTOFF_2SIDE:
				return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.DIFFUSE_CUTOFF_2SIDE_FLASH));
			}
			break;
		case MaterialType.SPECULAR:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.SPECULAR_FLASH));
		case MaterialType.SPECULAR_NORMAL:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.SPECULAR_NORMAL_FLASH));
		case MaterialType.SPECULAR_MASK:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.SPECULAR_MASK_FLASH));
		case MaterialType.SPECULAR_MASK_NORMAL:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.SPECULAR_MASK_NORMAL_FLASH));
		case MaterialType.DIFFUSE_NORMAL:
			return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.DIFFUSE_NORMAL_FLASH));
		}

		return GameResource.GetMaterialShader(GameResource.GetMaterialName(MaterialKind.DIFFUSE_FLASH));
	}

	public void NewFlashPlay() {
		// Calling this mid-flash restarts the flash from the full 0.3 seconds.
		m_NewFlashRimRangeTime = 0.3f;
	}

	public void FlashPlay()
	{
	}

	public void FlashPlay(List<Renderer> renderer)
	{
	}
	
	public void FlashStop()
	{
	}

	// 공격의 알림
	public void HitStop()
	{
		// A hit freezes the actor for 0.1 second with a stop ratio of 0.
		AttackStop(0.1f, 0f );
	}

	public void AttackStop(float times, float stopRatio )
	{
		// Non-positive durations are ignored, leaving actionStop and any running timer untouched.
		if( times > 0 )
		{
			_actorController.actionStop = stopRatio;
			m_fAttackStop = times;
		}
	}

	// HitStop의 특이적 상황으로 만드는 시간변화
	public void HitWaitTimes( float times )
	{
		// Overwrites any remaining wait time rather than adding to it.
		m_HitWaitTimes = times;
	}

	public void Warning()
	{
		// Calling this during a pulse restarts it from the full 0.8 seconds.
		m_WarningTime = 0.8f;
	}
}
