/// <summary>
/// Called when a window opened with it has closed.
/// </summary>
public delegate void CloseCompleteDelegate();
