/// <summary>
/// Carries the recover popup type and the chosen party slot, which defaults to -1.
/// </summary>
public class RecoverPopupParam
{

	public RECOVER_POPUP_TYPE popupType;

	public int choicedActor;

	public RecoverPopupParam(RECOVER_POPUP_TYPE eType, int choiceIndex = -1)
	{
		this.popupType = eType;
		this.choicedActor = choiceIndex;
	}
}
