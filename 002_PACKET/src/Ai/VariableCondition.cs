/*
 * AI variable conditions, numbered by declaration order from None at 0 through ZoneSwitch at 17.
 */
using System;

namespace Ai
{
	public enum VariableCondition
	{
		None,
		Range,
		HpRate,
		Stack,
		CountInRange,
		StatusEffect,
		UseCount,
		HardLevel,
		CheckBossPartBreak,
		AutoMode,
		AiType,
		Switch,
		SummonerIsLearnSkill,
		TargetActionType,
		CheckMonsterExist,
		TargetedCount,
		ZoneStack,
		ZoneSwitch
	}
}
