/// <summary>
/// Publishing-region checks.
/// </summary>
public static class CheckUtil
{
    /// <summary>
    /// The builds are Korean, international or Japanese (LocaleType); none is published in China.
    /// </summary>
    public static bool IsChinaPublish()
    {
        return false;
    }
}
