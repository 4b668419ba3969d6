/*
 * Gives each constructed object a number from a counter kept for each closed generic type,
 * starting at 1 because the counter is incremented before it is assigned.
 */
namespace Solrotix
{
    public class AutoNumbered<Derived>
    {
        public const uint INITIAL_NEXT_NUMBER = 0;

        public uint ObjectNumber()
        {
            return m_objectNumber;
        }
        public uint GetObjectNumber()
        {
            return m_objectNumber;
        }

        protected AutoNumbered()
        {
            m_nextNumber++;
            m_objectNumber = m_nextNumber;
        }
        protected AutoNumbered(AutoNumbered<Derived> n)
        {
            // A copy takes a new number instead of the source's number.
            m_nextNumber++;
            m_objectNumber = m_nextNumber;
        }

        private uint m_objectNumber;
        private static uint m_nextNumber;
    }
}
