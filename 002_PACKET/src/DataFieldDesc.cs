/// <summary>
/// One column of a row for Table.ParseLine: the name of the field it fills.
/// </summary>
public class DataFieldDesc
{
    public string fieldName;

    public DataFieldDesc(string fieldName)
    {
        this.fieldName = fieldName;
    }
}
