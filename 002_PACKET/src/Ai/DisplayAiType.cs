/*
 * Kind of ID a display AI entry uses: StringID at 0, SpeechBubbleID at 1.
 */
namespace Ai
{
	public enum DisplayAiType
	{
		StringID,
		SpeechBubbleID
	}
}
