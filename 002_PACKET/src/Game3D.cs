/*
 * Registers itself with CameraController on Awake and forwards Awake, Start and LateUpdate to the
 * OnAwake, OnStart and OnUpdate hooks. On destroy it clears that registration only while it is
 * still the registered object, and it skips all cleanup during shutdown.
 */
using UnityEngine;

public class Game3D : Game3DObject
{
    void Awake()
    {
        CameraController.game3d = this;
        OnAwake();
    }
    
    void Start()
    {
		OnStart();
    }
    
    void LateUpdate()
    {
        OnUpdate();
    }    

    protected override void OnDestroy()
    {
        if (GameManager.isShuttingDown)
            return;

        base.OnDestroy();

        // 레퍼런스 해제
        if (CameraController.game3d == this)
            CameraController.game3d = null;
    }
}
