using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestManager : MonoBehaviour
{
    public enum EMissionMode
    {
        Quest,
        DarkLair,
        UserPVP,
        Training,
        CutScene,
    }

    public enum MissionCloseType
    {
        NONE,
        SUCCESS,
        FAILED,
    }

    public static QuestManager instance { get; private set; }
}
