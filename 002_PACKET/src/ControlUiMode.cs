/// <summary>
/// Parts of the move stick, as indices into its ButtonList: the base ring, the stick and the
/// direction arrow.
/// </summary>
public enum ControlUiMode
{
    Base,
    Stick,
    Arrow,
}
