/*
 * Compares uint counters in a way that survives wraparound.
 */
namespace Solrotix {
	public class Numeric {
		public static bool IsCyclicLessThan(uint lhs, uint rhs) {
			// For example, lhs 5 and rhs 0xFFFFFFF0 give 21, so the result is false.
			return (lhs - rhs) > 0x80000000u;
		}
	}
}
