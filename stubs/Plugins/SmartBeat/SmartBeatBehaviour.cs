// Stand-in for the SmartBeat crash-reporting SDK: the component the game adds; it reports nothing anywhere.
using UnityEngine;

namespace SmartBeat
{
    public class SmartBeatBehaviour : MonoBehaviour
    {
    }
}
