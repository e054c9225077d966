/*
 * Fills a lock-on buff panel with an icon sprite and a name label, finding and caching both child
 * widgets on the first refresh.
 */
using UnityEngine;

public class Game2DBuffLockOn : MonoBehaviour
{
    private UISprite FrameIconSprite;
    private UILabel BuffNameLabel;

    void InitControl()
    {
        if (FrameIconSprite == null)
            FrameIconSprite = transform.Find("Frame_Up/Icon_Buff").GetComponent<UISprite>();

        if (BuffNameLabel == null)
            BuffNameLabel = transform.Find("Label_BuffName").GetComponent<UILabel>();
    }

    public void RefreshBuffInfo(string spriteName, string buffName)
    {
        InitControl();

        FrameIconSprite.spriteName = spriteName;
        BuffNameLabel.text = buffName;
    }
}
