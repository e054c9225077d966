/// <summary>
/// Screens that are not main windows but raise window-enter events for scripts; numbered apart
/// from E_MAIN_WINDOW_ID.
/// </summary>
public enum eWindowType
{
    WT_NONE = 0,
    WT_VILLAGE = 1000,
}
