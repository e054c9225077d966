/*
 * Keeps a health bar, an optional stun bar and an elemental icon that follow an actor on screen.
 * Init stores the actor and resets the bars. OnUpdateHp refreshes the bar values from that actor.
 * While needToUpdate is set, OnUpdateHpPos projects the actor's position through the 3D camera
 * into UI-root coordinates. Both update methods read the stored actor, so Init must run first.
 */
using System;
using UnityEngine;

public class GameArmyHp : MonoBehaviour
{
    public UISlider hpSlider;
    public UISlider stunSlider;

    private Actor _actor;
    private UISprite _iconElite;
    private Vector3 _hpPos;

    public UISprite iconElite
    {
        // Looks up the child named "ElementalIcon" on first access and caches it; later reads
        // reuse the cached sprite.
        get
        {
            if (_iconElite == null)
                _iconElite = transform.Find("ElementalIcon").GetComponent<UISprite>();
            return _iconElite;
        }
    }

    public bool needToUpdate
    {
        set;
        get;
    }

    public void Init(Actor actor)
    {
        _actor = actor;
        needToUpdate = true;
        hpSlider.value = 1f;
        if (stunSlider != null)
        {
            stunSlider.value = 1f;
        }

        var isActive = true;
        var showElemental = false;
        var elementalType = actor.GetElementalType();
        // NONE and VOID hide the icon, and so do PvP players; any other type shows a sprite named
        // from the lowercased enum name, so FIRE gives "icon_elemental_fire".
        switch(elementalType)
        {
            case ElementalType.NONE :
                break;
            case ElementalType.VOID:
                break;
            default:
                if (actor.IsPvpPlayer())
                    break;
                iconElite.spriteName = string.Format("icon_elemental_{0}", elementalType.ToString().ToLower());
                showElemental = true;
                break;
        }

        iconElite.gameObject.SetActive(showElemental);

        gameObject.SetActive(isActive); 


    }


    public void OnUpdateHp()
    {
        hpSlider.value = _actor.GetHpRatio();

        if (stunSlider != null)
        {
            // The stun bar shows current stun as a fraction of the actor's maximum stun.
            stunSlider.value = _actor.GetStunValue() / _actor.GetMaxStunValue();
        }
    }

    public void OnUpdateHpPos()
    {
        // Returns without moving the bar while the actor has no controller or the controller's
        // object is inactive in the hierarchy, so the bar stays where it was last placed.
        if (_actor.actorController == null)
        {
            return;
        }
        if (_actor.actorController.gameObject.activeInHierarchy == false)
        {
            return;
        }

        if (needToUpdate)
        {
            Camera3D camera3d = CameraController.camera3d;
            if (null != camera3d && camera3d.valtevikCamera != null)
            {
                Vector3 pos = _actor.actorController.transform.position;
                // Viewport coordinates run from 0 to 1 and are scaled to the UI root size; with a
                // 1280 by 720 root, the viewport point (0.5, 0.25) becomes (640, 180).
                _hpPos = camera3d.valtevikCamera.WorldToViewportPoint(pos);
                _hpPos.x *= RotationManager.Instance.uirootWidth;
                _hpPos.y *= RotationManager.Instance.uirootHeight;

                // A negative dot product means the actor lies behind the camera, and the whole
                // scaled position is then negated.
                var dotResult = Vector3.Dot(camera3d.transform.forward, (pos - camera3d.transform.position));
                if (dotResult < 0.0f)
                {
                    _hpPos *= -1f;
                }
            }
            else
            {
                return;
            }

            bool isInsideScreen = true;

            if (isInsideScreen)
            {
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }

                // Viewport z holds the depth from the camera; it is zeroed so only the screen x
                // and y are applied to the bar.
                _hpPos.z = 0f;
                transform.localPosition = _hpPos;
            }
            else
            {
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    bool IsInsideScreen(Vector3 position)
    {
        if (position.x < 0 || position.x > 1)
            return false;

        if (position.y < 0 || position.y > 1)
            return false;

        // behind
        if (position.z < 0)
            return false;

        return true;
    }

    public void ShowStunGaugeHighlight()
    {
        if (stunSlider == null)
        {
            return;
        }
        var stunHighlight = stunSlider.transform.Find("Highlight");
        if (stunHighlight != null)
        {
            stunHighlight.gameObject.SetActive(true);
        }
    }
}
