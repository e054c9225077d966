/*
 * Keeps the player's colosseum state as a component created on first use on the GameManager's
 * object: the selected colosseum, PVP player and target data, a key, a score and a tier. Score can
 * be set outright or added to, while tier can only be set.
 */
using UnityEngine;

public class ColosseumManager : MonoBehaviour
{
    static ColosseumManager _instance;
    public int selectedColossumID = 1;
    public ColosseumState currColosseumState;

	public PvpTargetPlayerData selectPlayerData;
    public PvpTargetPlayerData selectTargetPlayerData;

	public string pvpKey;

    /// <summary>
    /// Returns null while GameManager.instance is null, so callers that run very early must handle
    /// a missing instance.
    /// </summary>
    public static ColosseumManager Instance
    {
        get
        {
            if (_instance == null && GameManager.instance != null)
            {
                _instance = GameManager.instance.gameObject.AddComponent<ColosseumManager>();
            }
            return _instance;
        }
    }

    int _myScore;
    public int myScore
    {
        get
        {
            return this._myScore;
        }
    }

    public void UpdateMyScore(int score)
    {
        this._myScore = score;
    }

    public void AddMyScore(int score)
    {
        this._myScore += score;
    }

    int _myTier;
    public int myTier
    {
        get
        {
            return this._myTier;
        }
    }

    public void UpdateMyTier(int tier)
    {
        this._myTier = tier;
    }
}
