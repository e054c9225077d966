/// <summary>
/// Whether an indicator should show (e.g. "a character can be promoted").
/// </summary>
public delegate bool _conditionChecker();
