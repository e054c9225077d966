/*
 * Top-level categories of AI data; Root is 0 and so the default.
 */
using System;

namespace Ai
{
	public enum AiDataCategory
	{
		Root,
		Action,
		Function,
		Variable,
		Transition,
		Interaction
	}
}
