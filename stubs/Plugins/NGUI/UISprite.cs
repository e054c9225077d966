// Stand-in for NGUI: UISprite, a widget showing a named sprite of an atlas.
using System.Collections.Generic;
using UnityEngine;

public class UISprite : UIWidget
{
    // Sprites whose atlas was set up at run time (loaded from a bundle or the resources), not wired in their prefab.
    static readonly HashSet<UISprite> sSetUp = new HashSet<UISprite>();

    UIAtlas mAtlas;
    string mSpriteName;
    float mFillAmount = 1f;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set
        {
            mAtlas = value;
            if (value != null) sSetUp.Add(this);
            else sSetUp.Remove(this);
        }
    }

    // Forgets the atlases set up at run time (as on logout, before the bundles may change): those sprites hold no
    // atlas until the game sets one up again.
    public static void ClearAtlasBundleSetup()
    {
        foreach (UISprite sprite in new List<UISprite>(sSetUp))
        {
            if (sprite != null) sprite.mAtlas = null;
        }
        sSetUp.Clear();
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}
