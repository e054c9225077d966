// Stand-in for NGUI: UIAtlas. Sprite sheets are not loaded; sprites keep only their names.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
