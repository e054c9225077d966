/*
 * Target selection modes: None at 0, then UseRange and Random.
 */
using System;

public enum TargetSelectType
{
	None,
	UseRange,
	Random
}
