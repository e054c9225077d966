/// <summary>
/// Layout constants of the customize screen, in base-resolution units (1280x720 landscape,
/// 720x1280 portrait): LBOX landscape, PBOX portrait.
/// </summary>
public static class DEFINE
{
    /// <summary>
    /// Each element has an X and Y pair for each orientation. In landscape the info box (-440, 320)
    /// and the back button (590, 320) share one height, and portrait moves both to 600.
    /// </summary>
    public const float CUSTOMIZE_LBOX_INFO_POS_X = -440f;
    public const float CUSTOMIZE_LBOX_INFO_POS_Y = 320f;
    public const float CUSTOMIZE_LBOX_BACK_POS_X = 590f;
    public const float CUSTOMIZE_LBOX_BACK_POS_Y = 320f;
    /// <summary>
    /// In landscape the character at (320, 0) and the rect at (-320, 0) mirror each other left and
    /// right. In portrait they become (0, -320) and (0, 320), stacked top and bottom.
    /// </summary>
    public const float CUSTOMIZE_LBOX_CHAR_POS_X = 320f;
    public const float CUSTOMIZE_LBOX_CHAR_POS_Y = 0f;
    public const float CUSTOMIZE_LBOX_ZOOM_POS_X = -560f;
    public const float CUSTOMIZE_LBOX_ZOOM_POS_Y = -300f;
    public const float CUSTOMIZE_LBOX_RECT_POS_X = -320f;
    public const float CUSTOMIZE_LBOX_RECT_POS_Y = 0f;

    public const float CUSTOMIZE_PBOX_INFO_POS_X = -200f;
    public const float CUSTOMIZE_PBOX_INFO_POS_Y = 600f;
    public const float CUSTOMIZE_PBOX_BACK_POS_X = 310f;
    public const float CUSTOMIZE_PBOX_BACK_POS_Y = 600f;
    public const float CUSTOMIZE_PBOX_CHAR_POS_X = 0f;
    public const float CUSTOMIZE_PBOX_CHAR_POS_Y = -320f;
    public const float CUSTOMIZE_PBOX_ZOOM_POS_X = -300f;
    public const float CUSTOMIZE_PBOX_ZOOM_POS_Y = 60f;
    public const float CUSTOMIZE_PBOX_RECT_POS_X = 0f;
    public const float CUSTOMIZE_PBOX_RECT_POS_Y = 320f;
}
