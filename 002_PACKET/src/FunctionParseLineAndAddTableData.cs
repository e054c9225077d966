/// <summary>
/// Called by Table.ParseTableNew once per data row with the row's cells.
/// </summary>
public delegate void FunctionParseLineAndAddTableData(string[] data);
