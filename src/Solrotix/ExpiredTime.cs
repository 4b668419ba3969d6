/*
 * Tracks a deadline with Environment.TickCount, stored as a wrapping int.
 */
using System;

namespace Solrotix {
	public class ExpiredTime
	{
		public ExpiredTime() : this(0)
		{
		}

		public ExpiredTime(uint durationInMillisecond) {
			int now = Environment.TickCount;
			expireTime = unchecked(now + (int)durationInMillisecond);
		}

		public bool IsExpired()
		{
			int now = Environment.TickCount;
			// The signed difference survives counter wraparound. For example, with expireTime
			// int.MaxValue and now int.MinValue+5, the difference wraps to 6, so the deadline has
			// passed.
			return unchecked(now - expireTime) >= 0;
		}

		public DateTime deadline {
			get {
				var millisecondsLeft = expireTime - Environment.TickCount;
				var ts = TimeSpan.FromMilliseconds(millisecondsLeft);
				return DateTime.Now + ts;
			}
		}

		private int expireTime { get; set; }
	}
}
