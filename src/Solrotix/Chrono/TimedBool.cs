/*
 * Millisecond countdown flag. Start sets a duration and a deadline, and ToBool becomes true once
 * that many ticks have passed. The arithmetic is unsigned, so tick wraparound does not disturb the
 * comparison.
 */
using System;

namespace Solrotix.Chrono
{
	public sealed class TickClock
	{
		static int m_startTick = 0;

		private TickClock()
		{
			m_startTick = Environment.TickCount;
		}

		public static uint now
		{
			get { return unchecked((uint)(Environment.TickCount - m_startTick)); }
		}
	}

	public class TimedBool
	{
		uint m_duration;
		uint m_deadline;

		public static bool operator !(TimedBool t)
		{
			return (!t.ToBool());
		}

		public static bool operator true(TimedBool t)
		{
			return (t.ToBool());
		}

		public static bool operator false(TimedBool t)
		{
			return (!t.ToBool());
		}

		public TimedBool()
		{
			m_duration = uint.MaxValue;
			m_deadline = uint.MaxValue;
		}

		// non-lock
		public uint Duration()
		{
			return m_duration;
		}

		// non-lock
		public uint TicksUntilTrue()
		{
			// Start time is deadline minus duration. For example, with duration 5000 started at
			// tick 1000, at tick 3000 elapsed is 2000 and 3000 ticks remain.
			uint elapsed = TickClock.now - (m_deadline - m_duration);
			return (elapsed < m_duration) ? m_duration - elapsed : 0;
		}

		public void Restart()
		{
			// Adding to now can wrap past uint.MaxValue; ToBool compares the elapsed ticks, so the
			// wrap does no harm.
			m_deadline = TickClock.now + m_duration;
		}

		public void Continue()
		{
			// Moves the deadline forward by one duration from the previous deadline rather than
			// from now, so repeated periods do not drift.
			m_deadline += m_duration;
		}

		public void Clear()
		{
			m_duration = uint.MaxValue;
			m_deadline = uint.MaxValue;
		}

		public void Start(uint value)
		{
			m_duration = value;
			m_deadline = TickClock.now + value;
		}

		public void Start(TimeSpan value)
		{
			Start((uint)(value.TotalMilliseconds));
		}

		public bool ToBool()
		{
			return (TickClock.now - (m_deadline - m_duration) >= m_duration);
		}
	}
}
