/*
 * Portrait colosseum result window with all of WindowResultColosseum's behaviour, bound to its own
 * prefab.
 */
using UnityEngine;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowResult_Pvp_Potrait)]
public class WindowResultColosseumPotrait : WindowResultColosseum
{

}
