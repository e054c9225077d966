// Stand-in for FXMaker's NcSpriteAnimation: a sprite-sheet effect; nothing is drawn here, so a reset has no frame to rewind.
using UnityEngine;

public class NcSpriteAnimation : MonoBehaviour
{
    public void ResetAnimation()
    {
    }
}
