/// <summary>
/// Scenario scene kinds, from eNONE at 0 through ePVP at 4.
/// </summary>
public enum eScenarioSceneType
{
	eNONE,
	eTUTORIAL,
	eOUT_GAME,
	eIN_GAME,
	ePVP
}
