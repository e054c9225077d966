using UnityEngine;

/// <summary>
/// Grid helpers of the game.
/// </summary>
public static class UIGridExtensions
{
    /// <summary>Removes every item of the grid at once (detached now, destroyed at frame end).</summary>
    public static void DeleteAllChild(this UIGrid grid)
    {
        if (grid == null)
        {
            return;
        }

        Transform tf = grid.transform;
        for (int i = tf.childCount - 1; i >= 0; --i)
        {
            Transform child = tf.GetChild(i);
            child.gameObject.SetActive(false);
            child.parent = null;
            Object.Destroy(child.gameObject);
        }
    }
}
