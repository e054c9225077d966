/*
 * Pairs a swipe's time with its distance in a plain value struct.
 */
namespace Valtevik.GameInput
{
	public struct SwipeInfo
	{
		public SwipeInfo (float time, float distance)
		{
			this.time = time;
			this.distance = distance;
		}

		public float time;
		public float distance;
	}
}
