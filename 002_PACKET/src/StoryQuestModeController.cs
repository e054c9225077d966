using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Controller that marks itself started on its first frame and adds nothing else.
/// </summary>
public class StoryQuestModeController : BaseModeController
{
    void Start()
    {
        _started = true;
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        // Returns before Start has run, and does nothing after it either.
        if (!_started)
            return;
    }
}
