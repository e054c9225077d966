/*
 * Supplies empty Init, Update and Destroy methods, so manager calls do nothing here.
 */
using UnityEngine;

namespace Valtevik.GameInput
{
	public class NetworkGameInput : BaseGameInput
	{
		public override void Init ()
		{
		}

		public override void Update ()
		{
		}

		public override void Destroy ()
		{
		}
	}
}
