/*
 * Component on the appearance-camera prefab that keeps a back-reference to the
 * MonsterAppearDirecting that spawned it and ends that cutscene through it.
 */
using UnityEngine;

public class MonsterAppearCam : MonoBehaviour
{
    private MonsterAppearDirecting _monsterAppearDirecting;

    public void Init(MonsterAppearDirecting monsterAppearDirecting)
    {
        this._monsterAppearDirecting = monsterAppearDirecting;
    }

    #region Unity Event

    /// <summary>
    /// Does nothing if Init was never called, so the prefab can run without a directing attached.
    /// </summary>
    public void BackToGame()
    {
        if( this._monsterAppearDirecting != null )
        {
            this._monsterAppearDirecting.Destroy();
        }
    }

    #endregion Unity Event
}
