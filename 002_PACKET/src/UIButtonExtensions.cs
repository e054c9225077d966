/// <summary>
/// Button helpers of the game.
/// </summary>
public static class UIButtonExtensions
{
    /// <summary>Makes the delegate the button's only click handler.</summary>
    public static void SetButtonClickEvent(this UIButton button, EventDelegate del)
    {
        if (button == null)
        {
            return;
        }

        button.onClick.Clear();
        if (del != null)
        {
            button.onClick.Add(del);
        }
    }
}
