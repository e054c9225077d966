/// <summary>
/// Gives access to a quest row's two labels and its background sprite.
/// </summary>
public interface IQuestlistItem
{
	UILabel QuestName { get; }

	UILabel QuestType { get; }

	UISprite BackgroundSprite { get; }
}
