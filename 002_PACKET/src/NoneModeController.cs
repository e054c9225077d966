/*
 * Mode controller that adds nothing beyond BaseModeController.
 */
using UnityEngine;

public class NoneModeController : BaseModeController
{
}
