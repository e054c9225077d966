namespace Ai
{
	/// <summary>
	/// None is 0; InteractionAIData and SwitchAIData keep their capitalised AI spelling as
	/// declared.
	/// </summary>
	public enum AiDataType
	{
		None,
		RootAiData,
		RoamAiData,
		TargetAiData,
		TrackingAiData,
		SiegeAiData,
		AttackAiData,
		VariableAiData,
		RandomAiData,
		AnimationAiData,
		StackAiData,
		ChangeAiData,
		DisplayAiData,
		TransitionAiData,
		InteractionAIData,
		SwitchAIData,
		ZoneStackAiData,
		ZoneSwitchAiData,

		// Kinds of the zone values shared between nest players (same as the data types).
		ZONE_STACK = ZoneStackAiData,
		ZONE_SWITCH = ZoneSwitchAiData
	}
}
