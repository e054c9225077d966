using UnityEngine;

/// <summary>
/// The village HUD's bottom button bar; the HUD places it for the orientation.
/// </summary>
public class BottomButtonHud : MonoBehaviour
{
}
