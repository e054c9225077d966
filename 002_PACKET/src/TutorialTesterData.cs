/*
 * Serializable record naming a test, the script it runs and a start flag.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialTesterData
{
    public string m_TestName;
    public string m_ScriptName;
    public bool m_StartThis;
}
