/*
 * Keeps a camera time multiplier equal to the product of a stack of speed entries, and holds
 * static references to the active Camera3D and Game3D. PushSpeed replaces any entry of the same
 * type, appends the new one and multiplies it in. PopSpeed removes the newest entry of a type and
 * rebuilds the product from what remains. A DIE_ARMY push starts a three-second countdown that
 * OnUpdate runs down before popping that entry itself. deltaTime and deltaTime2 scale frame time
 * by the product.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One stacked entry: its type, its multiplier, and the owner key PopSpeed checks before removing
/// it.
/// </summary>
public class CameraSpeed
{
    public CameraSpeedType _cameraSpeedType;
    public float _speed;
    public CharacterKeyType _guid;

    public CameraSpeed()
    {
        _cameraSpeedType = CameraSpeedType.NONE;
        _speed = 0.0f;
        _guid = CharacterKeyType.DefaultValue;
    }

    public CameraSpeed(CameraSpeedType cameraSpeedType, float speed, CharacterKeyType guid)
    {
        _cameraSpeedType = cameraSpeedType;
        _speed = speed;
        _guid = guid;
    }
}

public class Camera3DSpeed : Camera3DGizmos
{
    /// <summary>
    /// Seconds left before the DIE_ARMY entry pops itself; zero means no countdown is running.
    /// </summary>
    private float m_DieArmyTimes;
    /// <summary>
    /// Always the product of every _speed in m_SpeedList, and 1 when the list is empty.
    /// </summary>
    private float m_Speed = 1.0f;

    List<CameraSpeed> m_SpeedList = new List<CameraSpeed>();

    public Camera3DSpeed()
    { }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (m_DieArmyTimes > 0.0f)
        {
            m_DieArmyTimes -= Time.deltaTime;
            if (m_DieArmyTimes <= 0.0f)
            {
                m_DieArmyTimes = 0.0f;
                PopSpeed(CameraSpeedType.DIE_ARMY, CharacterKeyType.DefaultValue);
            }
        }
    }

    public float Speed
    {
        get { return m_Speed; }
    }

    public float deltaTime
    {
        get { return m_Speed * Time.deltaTime; }
    }

    public float deltaTime2
    {
        get
        {
            // When Time.deltaTime is zero and the screenshot window is open, unscaled time is used
            // instead, so the camera keeps moving.
            float timeScale = Time.deltaTime;
            if (timeScale == 0.0f && WindowScreenShot.isActiveScreenShot == true)
            {
                timeScale = TimerManager.instance.GetUnscaledDeltaTime();
            }
            return m_Speed * timeScale;
        }
    }

    /// <summary>
    /// Searches from the end, so it returns the newest entry of that type, or -1 if there is none.
    /// </summary>
    private int FindSpeed(CameraSpeedType id)
    {
        for (int i = m_SpeedList.Count - 1; i >= 0; --i)
        {
            if (m_SpeedList[i]._cameraSpeedType == id)
            {
                return i;
            }
        }
        return -1;
    }

    public void PushSpeed(CameraSpeedType id, float speed, CharacterKeyType guid)
    {
        int findIndex;
        // Example: the stack holds A 0.5 and B 2, so m_Speed is 1; pushing A 0.25 removes A,
        // rebuilds m_Speed to 2, then adds A, giving 0.5.
        if ((findIndex = FindSpeed(id)) >= 0)
        {
            m_SpeedList.RemoveAt(findIndex);
            m_Speed = 1.0f;

            for (int i = m_SpeedList.Count - 1; i >= 0; --i)
            {
                m_Speed *= m_SpeedList[i]._speed;
            }
        }

        m_SpeedList.Add(new CameraSpeed(id, speed, guid));
        // Multiplying in works only because m_Speed already equals the product of the other
        // entries.
        m_Speed *= speed;

        switch (id)
        {
            case CameraSpeedType.DIE_ARMY:
                // Pushing DIE_ARMY again restarts the full three seconds.
                m_DieArmyTimes = 3.0f;
                break;
        }
    }

    public void PopSpeed(CameraSpeedType id, CharacterKeyType guid)
    {
        int findIndex;
        if ((findIndex = FindSpeed(id)) >= 0)
        {
            // A valid key that differs from the entry's owner leaves the stack untouched; a key
            // that is not valid removes the entry whatever its owner.
            if (guid.IsValid() && m_SpeedList[findIndex]._guid != guid)
                return;
            m_SpeedList.RemoveAt(findIndex);
            // The product is rebuilt from 1 rather than divided, so removing a zero-speed entry
            // still restores the others.
            m_Speed = 1.0f;

            for (int i = m_SpeedList.Count - 1; i >= 0; --i)
            {
                m_Speed *= m_SpeedList[i]._speed;
            }
        }
    }
}

/// <summary>
/// Lazily created singleton; camera3d and game3d are static, so they can be read without the
/// instance.
/// </summary>
public class CameraController
{
    // Screen pixels per world unit at distance 1, used to turn a screen-height offset into camera height.
    public const float PIXEL_TO_UNIT_SIZE = 100f;

    static CameraController _instance = null;

    static Camera3D _camera3d = null;
    static Game3D _game3d = null;

	public static CameraController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new CameraController();
			}
			return _instance;
		}
	}

    /// <summary>
    /// Also clears the singleton, so the next access to instance builds a fresh one.
    /// </summary>
    public static void Destroy()
    {
        //리로드 처리
        _camera3d = null;
        _game3d = null;
        _instance = null;
    }

    //레퍼런스를 게임 중간에 값을 셋팅한다고 씬이 정상적으로 바뀌지 않아서..
    public static Camera3D camera3d
    {
        set { _camera3d = value; }
        get { return _camera3d; }
    }

    public static Game3D game3d
    {
        set { _game3d = value; }
        get { return _game3d; }
    }
}
