using UnityEngine;

/// <summary>
/// The battle and village camera set-ups: one CameraProperty per camera type, plus the limits of
/// the proto (lock-on) camera.
/// </summary>
public class CameraPropertyManager
{
    public enum CameraType
    {
        ARMY_FOCUS = 0,
        ARMY_TARGET,
        TARGET_FOCUS,
        DRAGON_TUTORIAL,
        MISSION_START,
        MISSION_CLEAR,
        VILLAGE,
        VILLAGE_TARGET,
        SCREEN_SHOT
    }

    /// <summary>
    /// Where the camera sits relative to what it follows: distance back, height, side offset, the
    /// look angles (degrees), the field of view and the turn speed.
    /// </summary>
    public class CameraProperty : ActorJsonData
    {
        public CameraType cameraType = CameraType.ARMY_FOCUS;
        public float distance = 11f;
        public float height = 4f;
        public float offset;
        public float lookAtAxisX = 20f;
        public float lookAtAxisY;
        public float screenAxisX;
        public float screenAxisY = 1f;
        public float targetOffsetX;
        public float targetOffsetY;
        public float fov = 45f;
        public float rotateSpeed = 3.2f;
        public float angleLimitTop = -10f;
        public float angleLimitBottom = 60f;
        public Vector2 prefResolution;
        public int cameraRepositionYExtra;
        public string name = string.Empty;

        public CameraProperty()
        {
        }

        public CameraProperty(string name)
        {
            this.name = name;
        }

        public CameraProperty(CameraType type, float distance, float height, float lookAtAxisX, float fov)
        {
            this.cameraType = type;
            this.distance = distance;
            this.height = height;
            this.lookAtAxisX = lookAtAxisX;
            this.fov = fov;
        }

        public void Set(CameraProperty other)
        {
            if (other == null)
                return;

            cameraType = other.cameraType;
            distance = other.distance;
            height = other.height;
            offset = other.offset;
            lookAtAxisX = other.lookAtAxisX;
            lookAtAxisY = other.lookAtAxisY;
            screenAxisX = other.screenAxisX;
            screenAxisY = other.screenAxisY;
            targetOffsetX = other.targetOffsetX;
            targetOffsetY = other.targetOffsetY;
            fov = other.fov;
            rotateSpeed = other.rotateSpeed;
            angleLimitTop = other.angleLimitTop;
            angleLimitBottom = other.angleLimitBottom;
            prefResolution = other.prefResolution;
            cameraRepositionYExtra = other.cameraRepositionYExtra;
        }
    }

    /// <summary>
    /// Pitch limits and weights of the lock-on camera as the target comes closer.
    /// </summary>
    public class ProtoCamera
    {
        public float distance = 11f;
        public float angleWeight = 0.3f;
        public float angleLimitTop = 5f;
        public float angleLimitBottom = 45f;
        public float heightLimit = 8f;
        public float heightByDistWeight = 0.2f;
    }

    // Stick angle (degrees) around straight ahead/back where moving does not turn the camera.
    public int deadAngle = 30;
    // Turn speed of the camera for a drag.
    public float moveRotate = 1f;

    public ProtoCamera protoCamera = new ProtoCamera();
    public CameraProperty armyFocusCamera = new CameraProperty(CameraType.ARMY_FOCUS, 11f, 4f, 20f, 45f);
    public CameraProperty armyTargetCamera = new CameraProperty(CameraType.ARMY_TARGET, 12f, 4.5f, 22f, 45f);
    public CameraProperty dragonTutorialCamera = new CameraProperty(CameraType.DRAGON_TUTORIAL, 16f, 6f, 25f, 50f);
    public CameraProperty villageTargetCamera = new CameraProperty(CameraType.VILLAGE_TARGET, 9f, 3f, 15f, 42f);
    public CameraProperty screenShotCamera = new CameraProperty(CameraType.SCREEN_SHOT, 6f, 2f, 10f, 40f);
}
