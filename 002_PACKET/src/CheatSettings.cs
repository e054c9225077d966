/// <summary>
/// Debug flags shared through CheatManager.Settings; Init turns every flag off and sets the battle
/// time scale to 1.
/// </summary>
public struct CheatSettings
{
	public bool bShowDebug;

	public bool bDebugAI;

	public float fDebugBattleTimeScale;

	public bool bPrintPacket;

	public bool bGodMode;

	public void Init()
	{
		this.bShowDebug = false;
		this.bDebugAI = false;
		this.fDebugBattleTimeScale = 1f;
		this.bPrintPacket = false;
		this.bGodMode = false;
	}
}
