/*
 * Keeps particle sizes matched to the UI root height. Awake records each system's startSize, and
 * every orientation change sets it to that base times 720 / uirootHeight, so a height of 1280
 * gives a factor of 0.5625. If reactiveOnOrientationChanged is set, the object is switched off and
 * on again after resizing so its components run their enable logic again.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_ParticleScaleForOrientation : MonoBehaviour
{
	public class ParticleObject
	{
		public ParticleSystem particle;
		public float startSize;

		public ParticleObject(ParticleSystem particle)
		{
			this.particle = particle;
			this.startSize = particle.startSize;
		}
	}

	public bool reactiveOnOrientationChanged = false;
	public bool includeParent = true;

	private List<ParticleObject> listParticle = new List<ParticleObject>();
	
	void Awake ()
	{
		if (includeParent)
		{
			ParticleSystem particle = transform.GetComponent<ParticleSystem>();
			if (particle != null)
			{
				listParticle.Add(new ParticleObject(particle));
			}
		}
		
		// GetComponentsInChildren also returns this object's own system and skips inactive
		// children, so with includeParent the root system is listed twice with the same base size.
		ParticleSystem[] particleChildren = transform.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particleChildren.Length; i++)
		{
			listParticle.Add(new ParticleObject(particleChildren[i]));
		}
	}

	void Start ()
	{
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;

		OnOrientationChanged();
	}

	void OnDestroy ()
	{
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}

	void OnOrientationChanged()
	{
		float standardResolution = 2 / 720.0f;

		float currentResolution = 2 / (float)(RotationManager.Instance.uirootHeight);

		float scaleRatio = currentResolution / standardResolution;
		
		for (int i = 0; i < listParticle.Count; i++)
		{
			listParticle[i].particle.startSize = listParticle[i].startSize * scaleRatio;
		}

		if (reactiveOnOrientationChanged)
		{
			if (gameObject.activeSelf == true)
			{
				gameObject.SetActive(false);
				gameObject.SetActive(true);
			}
		}
	}
}
