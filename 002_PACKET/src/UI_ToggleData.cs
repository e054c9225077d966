/// <summary>
/// Index meanings of toggle boxes.
/// </summary>
public static class UI_ToggleData
{
    /// <summary>The public/private box of a nest waiting room.</summary>
    public enum E_UI_CategoryType
    {
        PUBLIC = 0,
        PRIVATE = 1,
    }
}
