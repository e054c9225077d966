using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A debug log viewer on the GameManager object: while it is enabled, every message sent through
/// GLog.Debug.LogError is also kept here (the latest MAX_LINES, with the time) for the on-screen
/// view, which this engine does not draw. The previous log hook keeps running.
/// </summary>
public class ExceptionViewer : MonoBehaviour
{
	private const int MAX_LINES = 50;

	private readonly List<string> _lines = new List<string>();
	private GameLogHandler.LogFunction _previousLogError = null;

	void OnEnable()
	{
		_previousLogError = GLog.Debug.LogError;
		GLog.Debug.LogError = Record;
	}

	void OnDisable()
	{
		// Another hook may have been put in after this one; only this viewer's own hook is taken out.
		if (GLog.Debug.LogError == (GameLogHandler.LogFunction)Record)
			GLog.Debug.LogError = _previousLogError;
		_previousLogError = null;
	}

	private void Record(string message)
	{
		_lines.Add(string.Format("[{0:F1}] {1}", Time.realtimeSinceStartup, message));
		if (_lines.Count > MAX_LINES)
			_lines.RemoveAt(0);

		if (null != _previousLogError)
			_previousLogError(message);
	}
}
