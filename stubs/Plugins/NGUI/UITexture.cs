// Stand-in for NGUI: UITexture, a widget showing one texture.
using UnityEngine;

public class UITexture : UIWidget
{
    Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }

    // Takes the texture's own size, when there is a texture.
    public override void MakePixelPerfect()
    {
        if (mTexture != null)
        {
            width = mTexture.width;
            height = mTexture.height;
        }
        base.MakePixelPerfect();
    }
}
