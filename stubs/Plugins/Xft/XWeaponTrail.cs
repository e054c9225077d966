// Stand-in for the Xft weapon trail effect: switches the trail object on, fades it out over time and switches it off; draws nothing.
using UnityEngine;

namespace Xft
{
    public class XWeaponTrail : MonoBehaviour
    {
        private bool fading;
        private float fadeTime;
        private float fadeElapsed;

        // Nothing is drawn, so there is nothing to set up.
        public void Init()
        {
        }

        /// <summary>Shows the trail: the object is switched on and any fade is cancelled.</summary>
        public void Activate()
        {
            gameObject.SetActive(true);
            fading = false;
            fadeElapsed = 0f;
        }

        public void Deactivate()
        {
            fading = false;
            gameObject.SetActive(false);
        }

        /// <summary>Fades the trail out over fadeTime seconds, then switches it off.</summary>
        public void StopSmoothly(float fadeTime)
        {
            if (fadeTime <= 0f)
            {
                Deactivate();
                return;
            }
            fading = true;
            this.fadeTime = fadeTime;
            fadeElapsed = 0f;
        }

        void Update()
        {
            if (!fading)
            {
                return;
            }
            fadeElapsed += Time.deltaTime;
            if (fadeElapsed >= fadeTime)
            {
                Deactivate();
            }
        }
    }
}
