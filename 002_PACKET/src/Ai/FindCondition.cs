/*
 * Rules for picking a target, from None at 0 through PartyPosition at 9.
 */
using System;

namespace Ai
{
	public enum FindCondition
	{
		None,
		Forget,
		Closest,
		Farthest,
		ThreatHigh,
		ThreatLow,
		Random,
		MonsterId,
		CharacterClassType,
		PartyPosition
	}
}
