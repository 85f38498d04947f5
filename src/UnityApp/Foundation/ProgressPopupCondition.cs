/*
 * Stores an inclusive integer range and a completed flag; a caller tests a value with InRange and
 * sets the flag so the condition reports only once until it is cleared.
 */
using UnityEngine.UI;

namespace UnityApp.Foundation
{
	public class ProgressPopupCondition
	{
		private int min;
		private int max;
		private bool completed;

		public ProgressPopupCondition(int minValue, int maxValue, bool completed)
		{
			SetRange(minValue, maxValue);
			Complete(completed);
		}

		public bool InRange(int value)
		{
			return min <= value && value <= max;
		}

		public bool IsCompleted()
		{
			return completed;
		}

		public void SetRange(int minValue, int maxValue)
		{
			min = minValue;
			max = maxValue;
		}

		public void Complete(bool value)
		{
			completed = value;
		}
	}
}
