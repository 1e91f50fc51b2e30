// Stand-in for the UnitySteer helpers: steering events and OpenSteer's interval comparison.
namespace UnitySteer
{
	public static class OpenSteerUtility
	{
		public static int intervalComparison(float x, float lowerBound, float upperBound)
		{
			if (x < lowerBound)
			{
				return -1;
			}
			return x > upperBound ? 1 : 0;
		}
	}
}

namespace UnitySteer.Helpers
{
	public delegate void SteeringEventHandler<T>(SteeringEvent<T> e);

	public class SteeringEvent<T>
	{
		public SteeringEvent(T parameter)
		{
			Parameter = parameter;
		}

		public T Parameter { get; private set; }
	}
}
